// Stand-in for the Unity engine: CanvasGroup.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
    }
}
