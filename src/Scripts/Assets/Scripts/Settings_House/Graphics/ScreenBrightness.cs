/*
 * Runs a brightness calibration screen as an input listener with the largest int priority. While
 * doEditBrightness is set, move, held navigation and scroll input nudge BrightnessSlider by one
 * step, and the preview images are reshaded from the slider value. Tab input adds a fixed delta.
 * Start loads the saved brightness as both the slider value and the restore point for cancel.
 * Interact or select confirms and clears the first-time flag, and cancel restores the old value
 * and loads the title scene. View-cams input resets to the default and can lock the slider.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class ScreenBrightness : SingletonInputListener<ScreenBrightness>
{
    /// <summary>
    /// Settings key that EditDone sets to 0 once the player confirms.
    /// </summary>
    public const string FIRST_TIME_FLAG = "FNAF" + "/Flags/" + "FirstTimeBrightness";
    private float oldBrightnessValue = DEFAULT_BRIGHTNESS_VALUE;
    /// <summary>
    /// Once this is set, view-cams resets and cancel input are ignored.
    /// </summary>
    private bool _confirmed = false;
    /// <summary>
    /// Cleared while the view-cams action is performed. It gates move, scroll, hold, interact and
    /// select handling.
    /// </summary>
    private bool canInteractWithSlider = true;

    /// <summary>
    /// One brightness step: from 0.1, a single nudge gives 0.125.
    /// </summary>
    private const float SLIDER_SPEED = 0.025f;
    private const float DEFAULT_BRIGHTNESS_VALUE = 0.1f;

    public bool doEditBrightness = false;
    public UnityEvent OnBrightnessEditDone;
    public Image[] Oswalds;
    public Slider BrightnessSlider;
    public UnityEvent OnSliderNavigate;

    public override int Priority => int.MaxValue;
    public override bool DefaultInputConsumption => doEditBrightness;

    public void SetEditBrightness(bool flag)
    {
        doEditBrightness = flag;
    }

    private void Start()
    {
        // This is the same key that ScreenBrightnessExtender saves, and it falls back to 0.1 when
        // nothing is stored.
        oldBrightnessValue = SettingsSave.Current.GetFloat(FNAFSettings.GRAPHICS_KEY + "ScreenBrightness", DEFAULT_BRIGHTNESS_VALUE);
        BrightnessSlider.value = oldBrightnessValue;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateImages();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected void UpdateImages()
    {
        if (Oswalds.Length == 0)
            return;

        for (int i = 0; i < Oswalds.Length; i++)
        {
            var color = Oswalds[i].color;

            // Each image is shaded 0.25 per index step away from the slider value. With the slider
            // at 0.1, image 0 gets -0.15, image 1 gets 0.1 and image 2 gets 0.35. Alpha is kept.
            color.r = BrightnessSlider.value + (i - 1) * 0.25f;
            color.g = BrightnessSlider.value + (i - 1) * 0.25f;
            color.b = BrightnessSlider.value + (i - 1) * 0.25f;
            Oswalds[i].color = color;
        }
    }

    protected void ApplyBrightness()
    {
        UpdateImages();
        SingletonSO<GlobalSettingsScriptable>.Instance?.SetBrightness(BrightnessSlider.value);
        // The saved setting is applied after the slider value, so the stored brightness is the one
        // that stays set.
        SingletonSO<GlobalSettingsScriptable>.Instance?.SetBrightness(
            SettingsSave.Current.GetFloat(FNAFSettings.GRAPHICS_KEY + "ScreenBrightness", DEFAULT_BRIGHTNESS_VALUE)
        );
    }

    private void MoveSlider(float direction)
    {
        // Only the sign of direction matters, so an input of 0.3 and an input of 1 each move one
        // 0.025 step.
        BrightnessSlider.value += Mathf.Sign(direction) * SLIDER_SPEED;
        UpdateImages();
    }

    IEnumerator OnHoldMove(InputAction.CallbackContext ctx)
    {
        // Waits half a second before the first repeat, then steps every half second until the read
        // value returns to zero.
        yield return new WaitForSeconds(0.5f);
        while (true)
        {
            Vector2 value = ctx.ReadValue<Vector2>();

            if (value == Vector2.zero)
                break;
            // Vertical-dominant input skips the move, but it still fires OnSliderNavigate and
            // keeps the loop running.
            if (Mathf.Abs(value.x) > Mathf.Abs(value.y))
                MoveSlider(value.x);
            OnSliderNavigate?.Invoke();
            Debug.LogError("HERE2");

            yield return new WaitForSeconds(0.5f);
        }
    }

    public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
    {
        // Acts on the started phase only. Unlike move input, it does not check doEditBrightness or
        // the slider lock.
        if (ctx.started)
            ChangeSliderValue(-SLIDER_SPEED);
        return DefaultInputConsumption;
    }

    public override bool OnTabNextInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
            ChangeSliderValue(SLIDER_SPEED);
        return DefaultInputConsumption;
    }

    public void ChangeSliderValue(float value)
    {
        BrightnessSlider.value += value;
        OnSliderNavigate?.Invoke();
    }

    public override bool OnViewCamsInput(InputAction.CallbackContext ctx)
    {
        if (BrightnessSlider && !_confirmed)
        {
            StopAllCoroutines();
            BrightnessSlider.value = DEFAULT_BRIGHTNESS_VALUE;
            UpdateImages();
            // Every phase resets the value. Only the performed phase locks the slider, and any
            // other phase unlocks it.
            canInteractWithSlider = !ctx.performed;
            BrightnessSlider.interactable = canInteractWithSlider;
        }

        return DefaultInputConsumption;
    }

    public override bool OnUINavigationInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && doEditBrightness && BrightnessSlider)
        {
            if (canInteractWithSlider && ctx.interaction is HoldInteraction)
            {
                // Stopping first keeps just one repeat loop running per hold.
                StopAllCoroutines();
                StartCoroutine(OnHoldMove(ctx));
            }
        }
        return DefaultInputConsumption;
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && doEditBrightness && BrightnessSlider && canInteractWithSlider)
        {
            Vector2 value = ctx.ReadValue<Vector2>();
            if (value.x != 0)
            {
                // The navigate event fires for any nonzero x, even when vertical input dominates
                // and the slider does not move.
                if (Mathf.Abs(value.x) > Mathf.Abs(value.y))
                    MoveSlider(value.x);

                OnSliderNavigate?.Invoke();
            }
        }

        return DefaultInputConsumption;
    }

    public override bool OnMouseScrollInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && doEditBrightness && canInteractWithSlider)
        {
            var value = ctx.ReadValue<float>();
            // MoveSlider ignores the scroll magnitude, and the navigate event fires even when
            // there is no slider.
            if (BrightnessSlider)
                MoveSlider(value);

            OnSliderNavigate?.Invoke();
        }
        return DefaultInputConsumption;
    }

    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && doEditBrightness && canInteractWithSlider)
        {
            HandleConfirmationInput();
            return true;
        }
        return false;
    }

    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && doEditBrightness && canInteractWithSlider)
        {
            HandleConfirmationInput();
            return true;
        }
        return false;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        // Cancel uses the performed phase and is checked regardless of doEditBrightness.
        if (ctx.performed && !_confirmed)
        {
            HandleCancelInput();
            return true;
        }
        return false;
    }

    public void EditDone()
    {
        _confirmed = true;
        OnBrightnessEditDone?.Invoke();

        SettingsSave.Current.SetInt(FIRST_TIME_FLAG, 0);
    }

    public void HandleConfirmationInput()
    {
        EditDone();

        // Editing is cleared only after the OnBrightnessEditDone listeners run, so they still see
        // doEditBrightness as true.
        doEditBrightness = false;
    }

    public void HandleCancelInput()
    {
        BrightnessSlider.value = oldBrightnessValue;

        // Restores the slider to the value loaded in Start before the title scene loads.
        SceneManager.LoadScene("ScreenTitle");
    }

    public void UpdateImagesPublic()
    {
        UpdateImages();
    }
}
