// The game's own missing type: the game's debug switches (ZALRIVAN.Debug.Flags); inside the ZALRIVAN namespace Debug names this class, so its Log writes to the engine's log.
namespace ZALRIVAN
{
    public static class Debug
    {
        public static class Flags
        {
            /// <summary>Draws the proximity triggers' boxes as gizmos.</summary>
            public static bool DrawTriggerBox;
        }

        public static void Log(object message) => UnityEngine.Debug.Log(message);
    }
}
