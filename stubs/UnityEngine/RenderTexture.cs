// Stand-in for the Unity engine: RenderTexture and RenderTextureDescriptor. No pixels are kept: a render
// texture keeps its size and whether it has been created.
using System;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class RenderTexture : Texture
    {
        [NonSerialized] bool m_Created;

        public int width { get; set; } = 256;
        public int height { get; set; } = 256;

        public bool Create() => m_Created = true;
        public void Release() => m_Created = false;
    }

    public struct RenderTextureDescriptor
    {
        public int width { get; set; }
        public int height { get; set; }
        public RenderTextureFormat colorFormat { get; set; }
    }
}
