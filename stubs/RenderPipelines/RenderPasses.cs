// Stand-in for Unity's scriptable render pipeline: render passes, command buffers and render targets. Passes
// are plain: nothing is rendered, so their commands are recorded and dropped.
using System;

namespace UnityEngine.Rendering
{
    public enum ClearFlag
    {
        All = 7
    }

    public struct RenderTargetIdentifier
    {
        readonly int m_NameID;

        public RenderTargetIdentifier(int nameID) => m_NameID = nameID;

        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
    }

    public class CommandBuffer
    {
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, RenderTextureFormat format) { }
    }

    public static class CoreUtils
    {
        // A material for the named shader; no shader is loaded, so it keeps only the name and its properties.
        public static Material CreateEngineMaterial(string shaderPath) => new Material { name = shaderPath };
    }

    public static class CommandBufferPool
    {
        public static CommandBuffer Get() => new CommandBuffer();

        public static void Release(CommandBuffer buffer) { }
    }

    public struct ScriptableRenderContext
    {
        public void ExecuteCommandBuffer(CommandBuffer commandBuffer) { }
    }

    public class ProfilingSampler
    {
        public ProfilingSampler(string name) { }
    }

    public struct ProfilingScope : IDisposable
    {
        public ProfilingScope(CommandBuffer cmd, ProfilingSampler sampler) { }

        public void Dispose() { }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum RenderPassEvent
    {
    }

    public class ScriptableRenderer
    {
        public RenderTargetIdentifier cameraColorTarget { get; internal set; }
    }

    public struct CameraData
    {
        public Camera camera;
        public ScriptableRenderer renderer;
    }

    public struct RenderingData
    {
        public CameraData cameraData;
    }

    public abstract class ScriptableRenderPass
    {
        public RenderPassEvent renderPassEvent { get; set; }

        public virtual void Configure(CommandBuffer cmd, RenderTextureDescriptor cameraTextureDescriptor) { }

        public abstract void Execute(ScriptableRenderContext context, ref RenderingData renderingData);

        public void ConfigureTarget(RenderTargetIdentifier colorAttachment) { }

        public void ConfigureClear(ClearFlag clearFlag, Color clearColor) { }

        /// <summary>
        /// Blit does nothing here. In the pipeline it adds to cmd a draw that copies source into
        /// destination, through the material's pass when one is given, so a pass built on it leaves
        /// its target unchanged in this stub.
        /// </summary>
        public void Blit(CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, Material material = null, int passIndex = 0) { }
    }
}
