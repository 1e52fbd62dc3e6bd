// Stand-in for the Unity UI Extensions package: UILineRenderer and UIParticleSystem, UI graphics that only
// draw, so they keep what is set (the line's points and, as a Graphic, its color) and show nothing.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] Vector2[] m_points = new Vector2[0];

        public Vector2[] Points { get => m_points; set => m_points = value; }
    }

    public class UIParticleSystem : MonoBehaviour
    {
        public void StartParticleEmission() { }
    }
}
