// The game's own missing type: the game's debug switches, ZALRIVAN.Debug.Flags (a namespace, so that files importing both ZALRIVAN and UnityEngine still find one Debug).
namespace ZALRIVAN.Debug
{
    public static class Flags
    {
        /// <summary>Draws the proximity triggers' boxes as gizmos.</summary>
        public static bool DrawTriggerBox;
    }
}
