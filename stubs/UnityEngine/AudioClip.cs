// Stand-in for the Unity engine: AudioClip.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
