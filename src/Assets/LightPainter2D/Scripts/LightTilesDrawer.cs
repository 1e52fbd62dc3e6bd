// Stand-in for the LightPainter2D asset's tile drawer: the layers, the blend mode, and the draw call of its passes.
using UnityEngine;
using UnityEngine.Rendering;

namespace LanreRex.LightPainter2D
{
    public enum LightTilesLayer
    {
        LIGHT,
        SHADOW,
    }

    // The light pass blends with shader pass 0, 1 or 2, in this order.
    public enum LightTilesBlendMode
    {
        MULTIPLY,
        DODGE,
        ADD,
    }

    public static class LightTilesDrawer
    {
        public static LightTilesBlendMode BlendMode { get; set; }

        // No light tiles are registered by the game's scripts and nothing is drawn in the stand-in.
        public static void DrawAll(ScriptableRenderContext context, CommandBuffer commandBuffer, Camera camera, LightTilesLayer layer)
        {
        }
    }
}
