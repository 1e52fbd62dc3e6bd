/*
 * Two URP render passes for the light painter. The light pass draws LIGHT-layer tiles into its own
 * cleared buffer, then composites that buffer over the camera image with a blend shader. The
 * shadow pass draws SHADOW-layer tiles straight into the renderer's current target. Both take
 * their injection point from the PassSettings given to the constructor. Each records into a pooled
 * command buffer that is executed and released within the same Execute call. The light pass needs
 * Configure to run before Execute, so that its temporary textures exist and the light buffer is
 * bound and cleared.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace LanreRex.LightPainter2D
{
    public class LightPainterLightPass : ScriptableRenderPass
    {
        private const string ProfilerTag                               = "Light Painter Light Pass";

        /// <summary>
        /// Shader property IDs are resolved once in the static constructor and shared by every
        /// instance; they serve as the names of the two temporary render textures.
        /// </summary>
        private static readonly int msLightBufferId;
        private static readonly int msTmpBufferId;
        
        /// <summary>
        /// Because this is static, the first constructed instance creates it and every later
        /// instance reuses it.
        /// </summary>
        private static Material     msBlendMaterial;

        static LightPainterLightPass()
        {
            msLightBufferId = Shader.PropertyToID("_LightPainter_LightBuffer");
            msTmpBufferId   = Shader.PropertyToID("_LightPainter_TmpBuffer");
        }

        public LightPainterLightPass(LightPainter.PassSettings settings)
        {
            this.renderPassEvent = settings.RenderPassEvent;
            if (null == msBlendMaterial)
            {
                msBlendMaterial = CoreUtils.CreateEngineMaterial("Hidden/LanreRex/LightPainter2D/Blend");
            }
        }
        
        public override void Configure(CommandBuffer cmd, RenderTextureDescriptor cameraTextureDescriptor)
        {
            // Both temporaries match the camera's width, height and color format, with no depth
            // buffer and point filtering, so texels line up one to one with the camera image.
            cmd.GetTemporaryRT(msLightBufferId, cameraTextureDescriptor.width, cameraTextureDescriptor.height, 0, FilterMode.Point, cameraTextureDescriptor.colorFormat);
            cmd.GetTemporaryRT(msTmpBufferId, cameraTextureDescriptor.width, cameraTextureDescriptor.height, 0, FilterMode.Point, cameraTextureDescriptor.colorFormat);
            ConfigureTarget(msLightBufferId);
            // Clearing to transparent black means pixels with no light tile add nothing when the
            // buffer is blended.
            ConfigureClear(ClearFlag.All, new Color(0f, 0f, 0f, 0f));
        }

        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
            Camera                camera      = renderingData.cameraData.camera;
            RenderTargetIdentifier colorTarget = renderingData.cameraData.renderer.cameraColorTarget;

            var commandBuffer = CommandBufferPool.Get();
            // The blend mode is read once, before any drawing, so a change during this call has no
            // effect until the next frame.
            var blendMode     = LightTilesDrawer.BlendMode;
            using (new ProfilingScope(commandBuffer, new ProfilingSampler(ProfilerTag)))
            {
                // This draws into the light buffer, which Configure made the active target.
                LightTilesDrawer.DrawAll(context, commandBuffer, camera, LightTilesLayer.LIGHT);

                // The camera color is copied to the temporary buffer first because the blend blit
                // below writes the camera color and cannot read from the same target it writes.
                Blit(commandBuffer, colorTarget, msTmpBufferId, null, 0);

                // The shader pass index comes from the blend mode: DODGE uses 1, ADD uses 2, and
                // any other mode keeps pass 0.
                var pass = 0;
                if (blendMode == LightTilesBlendMode.DODGE)
                {
                    pass = 1;
                }
                else if (blendMode == LightTilesBlendMode.ADD)
                {
                    pass = 2;
                }

                Blit(commandBuffer, msTmpBufferId, colorTarget, msBlendMaterial, pass);
            }

            context.ExecuteCommandBuffer(commandBuffer);
            CommandBufferPool.Release(commandBuffer);
        }
    }

    public class LightPainterShadowPass : ScriptableRenderPass
    {
        private const string ProfilerTag                               = "Light Painter Shadow Pass";

        public LightPainterShadowPass(LightPainter.PassSettings settings)
        {
            this.renderPassEvent = settings.RenderPassEvent;
        }

        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
            Camera                camera      = renderingData.cameraData.camera;

            var commandBuffer = CommandBufferPool.Get();
            using (new ProfilingScope(commandBuffer, new ProfilingSampler(ProfilerTag)))
            {
                // This pass has no Configure override, so it draws SHADOW-layer tiles into
                // whatever target the renderer has bound at its event.
                LightTilesDrawer.DrawAll(context, commandBuffer, camera, LightTilesLayer.SHADOW);
            }

            context.ExecuteCommandBuffer(commandBuffer);
            CommandBufferPool.Release(commandBuffer);
        }
    }
}
