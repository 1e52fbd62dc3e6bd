/*
 * Switches between a list of camera GameObjects when the interact input starts, turning off the
 * current camera and turning on the next, wrapping back to the first. A 0.2-second timer, advanced
 * in Update and reset on each switch, ignores presses until it expires. The listener reports a
 * high Priority and consumes input by default.
 */
using LazyMagic.LazyClasses;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

/// <summary>
/// Use to switch between CCTV cinematic cameras 
/// </summary>
public class CinematicCCTVSystem : SingletonInputListener<CinematicCCTVSystem>
{
    #region Fields
    public List<GameObject> cameras;
   
    [SerializeField] protected UnityEvent onSwitchCamera;

    int currentCamera = 0;
    Timer pressCooldown;
    #endregion

    public override int Priority => 700000;
    public override bool DefaultInputConsumption => true;

    #region Unity Callbacks
    protected override void OnEnable()
    {
        base.OnEnable();

        pressCooldown = new Timer(0.2f);
    }
    protected override void OnDisable()
    {
        base.OnDisable();
    }
    void Update()
    {
        pressCooldown.Run();
    }
    #endregion

    #region MagicInput

    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && pressCooldown.isExpired)
        {
            pressCooldown.Reset();
            onSwitchCamera?.Invoke();
            CycleCamera();
        }
        return DefaultInputConsumption;
    }
	#endregion

	#region Methods
	void CycleCamera()
    {
        cameras[currentCamera].SetActive(false);
        // Adding Count before the modulo keeps the index non-negative. With 3 cameras, index 2
        // becomes 3, then (3+3) % 3 = 0.
        currentCamera = (++currentCamera + cameras.Count) % cameras.Count;
        cameras[currentCamera].SetActive(true);
    }
    #endregion
}
