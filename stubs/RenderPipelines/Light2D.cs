// Stand-in for Unity's Universal Render Pipeline package: Light2D, a 2D light whose settings the code sets and
// reads back; nothing is lit.
namespace UnityEngine.Rendering.Universal
{
    public sealed class Light2D : Behaviour
    {
        /// <summary>
        /// Only Point and Global; URP also has Freeform, Sprite.
        /// </summary>
        public enum LightType { Point = 3, Global = 4 }

        [SerializeField] LightType m_LightType = LightType.Point;
        [SerializeField] float m_Intensity = 1f;
        [SerializeField] float m_PointLightOuterRadius = 1f;
        [SerializeField] float m_FalloffIntensity = 0.5f;
        [SerializeField] int[] m_ApplyToSortingLayers = new int[0];

        public LightType lightType { get => m_LightType; set => m_LightType = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float pointLightOuterRadius { get => m_PointLightOuterRadius; set => m_PointLightOuterRadius = Mathf.Max(0f, value); }
        public float falloffIntensity { get => m_FalloffIntensity; set => m_FalloffIntensity = Mathf.Clamp01(value); }
    }
}
