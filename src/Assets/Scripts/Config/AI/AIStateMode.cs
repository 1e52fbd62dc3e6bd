// The game's own missing type: whether a controller's current state is ready to start or is being processed.
namespace ZALRIVAN
{
    public enum AIStateMode
    {
        Ready,
        Process
    }
}
