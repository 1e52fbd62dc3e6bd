// Stand-in for the Unity engine: Shader.
namespace UnityEngine
{
    public class Shader : Object
    {
    }
}
