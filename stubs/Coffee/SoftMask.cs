// Stand-in for the SoftMaskForUGUI asset (Coffee): SoftMask, a UI mask with soft edges; its settings are kept,
// nothing is drawn.
using UnityEngine;

namespace Coffee.UISoftMask
{
    public class SoftMask : MonoBehaviour
    {
        [SerializeField, Range(0f, 1f)] float m_Softness = 1f;

        public float softness { get => m_Softness; set => m_Softness = Mathf.Clamp01(value); }
    }
}
