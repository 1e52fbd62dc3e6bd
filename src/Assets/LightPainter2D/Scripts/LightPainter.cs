// Stand-in for the LightPainter2D asset's renderer feature: the settings that its light and shadow passes take.
using System;
using UnityEngine.Rendering.Universal;

namespace LanreRex.LightPainter2D
{
    public class LightPainter
    {
        [Serializable]
        public class PassSettings
        {
            public RenderPassEvent RenderPassEvent;
        }
    }
}
