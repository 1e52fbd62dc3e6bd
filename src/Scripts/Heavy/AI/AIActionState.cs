// The game's own missing type: the step an AIAction is at (AINavMeshManager starts, executes, then ends and removes it).
namespace ZALRIVAN.AI
{
    public enum AIActionState
    {
        Start,
        Execute,
        End
    }
}
