/*
 * Moves this transform along one local axis from a stick or key value, easing speed up and down
 * over time and clamping the result to Bounds. Move is the input callback: it stores the new
 * target and records the current speed as the start of a ramp. Update then lerps from that start
 * toward the target, shapes the result with a curve and turns it into a position step.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class OneDimensionalMovementMinigame : MonoBehaviour
{
    [TooltipAttribute("How many seconds to go from 0 to fastest possible")]
    public float accelerationDuration = 1;
    [TooltipAttribute("How many seconds to go from fastest speed to 0")]
    public float decelerationDuration = 1; 
    [SerializeField] AnimationCurve accelerationCurve;
    [SerializeField] AnimationCurve decelerationCurve;
    [SerializeField] bool keepSpeedAtTurn; 
    [SerializeField] bool isHorizontal = true;
    /// <summary>
    /// The _unitScale velocities are in the same scale as the input value and are multiplied by
    /// maxSpeed only when the position is computed.
    /// </summary>
    private float targetVelocity_unitScale;
    private float currentVelocity_unitScale;
    private float velocityAtInput;
    private bool isAccelerating;
    [SerializeField] FloatRange Bounds = new FloatRange(-422.24f, 422.24f);
    public float maxSpeed = 10;
    private float timeOfInput = -10;

    public void Move(InputAction.CallbackContext ctx){
        float newVelocity_unitScale;

        newVelocity_unitScale = isHorizontal ? ctx.ReadValue<Vector2>().x : ctx.ReadValue<Vector2>().y;

        if(currentVelocity_unitScale != newVelocity_unitScale){
            timeOfInput = Time.time;            
        }
        // Reversing direction drops the speed to zero, so the new ramp starts from standstill: 0.8
        // followed by input -1 gives velocityAtInput 0 and a ramp from 0 to -1.
        if(newVelocity_unitScale != 0 && Mathf.Sign(currentVelocity_unitScale) != Mathf.Sign(newVelocity_unitScale)){
            currentVelocity_unitScale = 0;
        }

        targetVelocity_unitScale = newVelocity_unitScale; 
        velocityAtInput = currentVelocity_unitScale;

        isAccelerating = newVelocity_unitScale != 0;

        
    }

    private void Update() {
        
        if(velocityAtInput != targetVelocity_unitScale){
            //Factor in the acceleration percentage
            float duration = isAccelerating ? accelerationDuration : decelerationDuration;

            // Ramp length scales with the distance to cover. From 0 to 1 with accelerationDuration
            // 1 takes 1 s, so 0.5 s after the input the speed is 0.5. Releasing at 0.6 with
            // decelerationDuration 1 reaches 0 after 0.6 s.
            float fullTravelTime = Mathf.Abs(velocityAtInput - targetVelocity_unitScale) * duration;
            float progress = Mathf.Clamp01((Time.time - timeOfInput) / fullTravelTime); 

            if(isAccelerating){
                //Goes from current velocity to the target
                currentVelocity_unitScale = Mathf.Lerp(velocityAtInput, targetVelocity_unitScale, progress);

            }else{
                //Goes from current velocity back to 0
                currentVelocity_unitScale = Mathf.Lerp(velocityAtInput, 0, progress);
            }
        }else{
            currentVelocity_unitScale = targetVelocity_unitScale;
        }

        float flippedVelocity = currentVelocity_unitScale;
        if(flippedVelocity != 0){
            // The curve is sampled on the speed magnitude and the sign is put back, so one curve
            // serves both directions. Zero skips the curve, so the hand stays still whatever the
            // curve returns at zero.
            flippedVelocity = (
                (isAccelerating ? accelerationCurve : decelerationCurve)
                                .Evaluate(Mathf.Abs(currentVelocity_unitScale))) * Mathf.Sign(flippedVelocity); 
        }

        // With a curve output of 0.5, maxSpeed 10 and a 60 fps frame, the position moves by about
        // 0.083 units.
        float targetPosition = (isHorizontal ? transform.localPosition.x : transform.localPosition.y) + flippedVelocity * (maxSpeed) * Time.deltaTime;

        targetPosition = Mathf.Clamp(targetPosition, Bounds.Min, Bounds.Max);

        // The other axis is kept and z is forced to 0.
        if(isHorizontal){
            transform.localPosition = new Vector3(targetPosition, transform.localPosition.y, 0);
        }else{
            transform.localPosition = new Vector3(transform.localPosition.x, targetPosition, 0);
        }
    }
}
