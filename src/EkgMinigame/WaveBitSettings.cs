/*
 * Shapes one segment of the EKG wave drawn by a UILineRenderer. Customize derives its points from
 * DefaultPoints by squeezing x with frequency and stretching y with amplitude, records the
 * resulting width and pushes the points to the renderer. The component also links the segment's
 * transform, trigger zone and mover.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace EkgMinigame
{
    public class WaveBitSettings : MonoBehaviour
    {

        [SerializeField]
        private float frequency = 1;

        [SerializeField]
        public float amplitude = 1;

        [SerializeField]
        private Vector2[] DefaultPoints;

        [SerializeField]
        private Vector2[] CustomizedPoints;

        [SerializeField]
        private int righthandPoint = 0;

        public float width;

        public UILineRenderer LineRenderer;

        public RectTransform MyTransform;

        public CurrentWaveType BendType;

        public WaveMover Movement;

        public void BecomeTarget() { }

        public void Untarget() { }

        public void ApplyWidthFactor(float factor)
        {
            // Only the x scale changes, so the segment stretches while the wave's height stays the
            // same.
            transform.localScale = new Vector3(factor, 1f, 1f);
        }

        public void Customize(float frequency, float amplitude)
        {
            this.amplitude = amplitude;
            this.frequency = frequency;
            // A fresh array is built each time, so DefaultPoints stay untouched and repeated calls
            // never compound.
            CustomizedPoints = new Vector2[DefaultPoints.Length];
            for (int i = 0; i < CustomizedPoints.Length; i++)
            {
                CustomizedPoints[i] = new Vector2(DefaultPoints[i].x/this.frequency, DefaultPoints[i].y * amplitude);
            }
            // Width is the span from the first point to the last: default x from 0 to 100 with
            // frequency 2 gives 50.
            width = CustomizedPoints[CustomizedPoints.Length - 1].x - CustomizedPoints[0].x;
            Refresh();
        }

        public void CustomizeAmplitude(float amplitude)
        {
            this.amplitude = amplitude;
            CustomizedPoints = new Vector2[DefaultPoints.Length];
            for (int i = 0; i < CustomizedPoints.Length; i++)
            {
                // Only y is rescaled; x stays at the default spacing and width keeps its last
                // value.
                CustomizedPoints[i] = new Vector2(DefaultPoints[i].x, DefaultPoints[i].y * amplitude);
            }
            Refresh();
        }


        /// <summary>
        /// Width times the horizontal local scale
        /// </summary>
        /// <returns></returns>
        public float GetTrueWidth()
        {
            return width * MyTransform.localScale.x;
        }

        public void Refresh()
        {
            
            LineRenderer.Points = CustomizedPoints;
        }
    }
}
