// Stand-in for Unity's UI package: Graphic, MaskableGraphic and the CanvasRenderer that shows them. Nothing is drawn;
// a graphic keeps its color and material, and CrossFadeColor/CrossFadeAlpha fade the renderer's color over frames.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Unity's CanvasRenderer also draws the meshes and materials it is given; this stub only keeps
    /// a color, which starts white, and does nothing else.
    /// </summary>
    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;

        public Color GetColor() => m_Color;
        public void SetColor(Color color) => m_Color = color;
        public float GetAlpha() => m_Color.a;
        public void SetAlpha(float alpha) => m_Color.a = alpha;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        [NonSerialized] Color m_FadeFrom, m_FadeTo;
        [NonSerialized] float m_FadeDuration, m_FadeElapsed;
        [NonSerialized] bool m_Fading, m_FadeUnscaled, m_FadeAlpha, m_FadeRGB;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
        public virtual Material defaultMaterial => s_DefaultUIMaterial;
        static readonly Material s_DefaultUIMaterial = new Material { name = "Default UI Material" };
        /// <summary>
        /// Returns the material unchanged; Unity's Graphic first passes it through each
        /// IMaterialModifier component on the object, masks among them, and this stub skips that.
        /// </summary>
        public virtual Material materialForRendering => material;
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
            => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer cr = canvasRenderer;
            if (cr == null || (!useRGB && !useAlpha)) return;
            Color current = cr.GetColor();
            if (current.Equals(targetColor)) { m_Fading = false; return; }
            m_FadeFrom = current;
            m_FadeTo = targetColor;
            m_FadeDuration = duration;
            m_FadeElapsed = 0f;
            m_FadeUnscaled = ignoreTimeScale;
            m_FadeAlpha = useAlpha;
            m_FadeRGB = useRGB;
            m_Fading = true;
            if (duration <= 0f || !gameObject.activeInHierarchy) StepFade(duration);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
            => CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);

        internal override bool Ticks => true;

        internal override void EngineUpdate()
        {
            if (!m_Fading) return;
            if (!isActiveAndEnabled) m_Fading = false;
            else StepFade(m_FadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        void StepFade(float dt)
        {
            m_FadeElapsed += dt;
            float t = m_FadeDuration > 0f ? Mathf.Clamp01(m_FadeElapsed / m_FadeDuration) : 1f;
            Color c = Color.Lerp(m_FadeFrom, m_FadeTo, t);
            CanvasRenderer cr = canvasRenderer;
            if (cr == null) { m_Fading = false; return; }
            Color now = cr.GetColor();
            cr.SetColor(new Color(m_FadeRGB ? c.r : now.r, m_FadeRGB ? c.g : now.g, m_FadeRGB ? c.b : now.b, m_FadeAlpha ? c.a : now.a));
            if (t >= 1f) m_Fading = false;
        }
    }

    /// <summary>
    /// Empty here, while Unity's MaskableGraphic adds masking and culling and swaps in a stencil
    /// material.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
