/*
 * Moves a UI heart vertically from input: Move stores the vertical input value, and Update turns
 * it into a frame-rate-independent step clamped between minY and maxY.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace EkgMinigame
{
    public class VentGameHeart : MonoBehaviour
    {
        [SerializeField] private float speed = 200f;
        [SerializeField] private float maxY = 200f;
        [SerializeField] private float minY = -200f;
        [SerializeField] private float input;
        [SerializeField] private RectTransform MyTransform;

        public void Move(InputAction.CallbackContext ctx)
        {
            if(ctx.canceled)
            {
                // A canceled action resets input so the heart stops instead of drifting with the
                // last value.
                input = 0;
                return;
            }
            input = ctx.ReadValue<Vector2>().y;
        }

        private void Update()
        {
            float movement = input * speed * Time.deltaTime;
            // For example, input 1, speed 200 and a 0.016 s frame move the heart 3.2 units, never
            // past maxY or below minY; x and z are kept.
            float newY = Mathf.Clamp(MyTransform.localPosition.y + movement, minY, maxY);
            MyTransform.localPosition = new Vector3(MyTransform.localPosition.x, newY, MyTransform.localPosition.z);
        }
    }

}
