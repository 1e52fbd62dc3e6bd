// Stand-in for Unity's render pipeline settings: GraphicsSettings.renderPipelineAsset and the Universal
// pipeline's asset, kept as set.
namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject
    {
    }

    public static class GraphicsSettings
    {
        public static RenderPipelineAsset renderPipelineAsset { get; set; }
    }

    public enum CompareFunction
    {
        /// <summary>
        /// Only NotEqual here; Unity defines the other comparisons too.
        /// </summary>
        NotEqual = 6
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
    }
}
