/*
 * GetPatrolPathData returns default(PatrolPath) whatever name is passed.
 */
namespace ZALRIVAN.AI
{
    public class PatrolPathContainer
    {
        public static PatrolPath GetPatrolPathData(string path_name)
        {
            return default(PatrolPath);
        }
    }
}
