/*
 * Runs a timed search in which the player steers a flashlight light inside a fixed box and presses
 * an input to trigger the nearest item within range. Start runs as a coroutine: it hides the main
 * game's characters and HUD, fades the light up, and then advances the timer once per frame until
 * the timer expires. Items report themselves through ObjectWithinClickableRange and
 * ObjectOutsideClickableRange. Calling SetGoalAchieved expires the timer early, so the coroutine
 * ends on the success path. Otherwise the failure event fires, and TryLose uses a static counter
 * to reload the scene a few times before the game is lost.
 */
using LazyMagic.LazyClasses;
using LazyMagic.LazyHelpers;
using RenveDor.Localization;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Light = UnityEngine.Rendering.Universal.Light2D;

/// <summary>
/// <para>In short, the player must find a number of items before the time runs out.</para>
/// </summary>
public class HiddenItemMinigame : BaseMinigame
{
    /// <summary>
    /// Its properties write through to the referenced Transform and Light, so copying the struct
    /// still changes the scene objects.
    /// </summary>
    [System.Serializable]
    struct FlashlightInfo
    {
        [SerializeField]
        Transform transform;
        [SerializeField]
        Light light;
        [SerializeField]
        FloatRange brightnessRange;

        public Vector3 GlobalPos { get => transform.position; set => transform.position = value; }
        public Vector3 LocalPos { get => transform.localPosition; set => transform.localPosition = value; }
        public float LightIntensity { get => light.intensity; set => light.intensity = value; }
        public float MaxIntensity { get => brightnessRange.Max; }
        public float MinIntensity { get => brightnessRange.Min; }

        public void SetActive()
        {
            transform.SetActive(true);
        }
    }
    [SerializeField]
    FlashlightInfo Flashlight;

    [SerializeField]
    private float MinigameDuration = 60f;
    [SerializeField]
    GameObject ToDisable;
    [SerializeField]
    GameObject FlickeringAnimation;

    [SerializeField]
    CanvasGroup gameOverScreenCG;
    [SerializeField]
    TMP_Text gameOverDesc;
    [SerializeField]
    UnityEngine.UI.Image TimerImage;

    [SerializeField]
    Transform BoundPivot;
    [SerializeField]
    Bounds FlashlightBound;
    /// <summary>
    /// Holds a localization key in the Inspector; Start replaces it with the translated text.
    /// </summary>
    [SerializeField, TextArea]
    private string StrTimeRanOut_text;
    [SerializeField, TextArea]
    private string StrGoalAchieved_text;

    private bool PlayerInputReady = false;
    private bool MovementDisabled = false;


    /// <summary>
    /// Set from move input as a Vector2 and applied in Update as units per second, scaled by
    /// Time.deltaTime.
    /// </summary>
    private Vector3 Velocity;
    private List<GameObject> ObjectsWithinClickRange;

    LazyMagic.LazyClasses.Timer Timer;

    bool GoalAchieved = false;

    /// <summary>
    /// Static, so the count of retries survives the scene reloads that TryLose triggers.
    /// </summary>
    protected static int Counter = 0;
    protected static int CounterMax = 3;

    public UnityEvent OnMinigameSuccess;
    public UnityEvent OnMinigameFailed;

    protected IEnumerator Start()
    {
        StrTimeRanOut_text = LocalizationManager.Get(StrTimeRanOut_text);
        StrGoalAchieved_text = LocalizationManager.Get(StrGoalAchieved_text);

        ToDisable?.SetActive(false);
        if (SingletonMB<LocationManager>.Instance)
            EVENT_IDENTIFIER = StringHelperMethods.Combine(SingletonMB<LocationManager>.Instance.LocationPrefix, "Event_HiddenItemMinigame", '_');
        if (SingletonMB<GameManager>.Instance)
        {
            if (SingletonMB<BonnieController>.Instance)
                SingletonMB<BonnieController>.Instance.enabled = false;
            SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.DisableHUD();
        }
        Timer = new Timer(MinigameDuration, 1, false);
        PlayerInputReady = false;
        Velocity = Vector3.zero;
        ObjectsWithinClickRange = new List<GameObject>();
        FlashlightBound.center = BoundPivot.position;
        Flashlight.SetActive();
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Confined;
        // Mathf.Lerp clamps its factor to 0..1, so 0 sets the minimum intensity.
        SetBrightness(0);
        yield return new WaitForSeconds(1f);
        do
        {
            // Each step adds the frame time to the ratio of current to maximum intensity, and the
            // loop stops once the maximum is reached. Lerp clamps the factor at 1, so the light
            // never overshoots.
            SetBrightness((Flashlight.LightIntensity / Flashlight.MaxIntensity) + Time.deltaTime);
            yield return new WaitForSeconds(Time.deltaTime);
        } while (Flashlight.LightIntensity < Flashlight.MaxIntensity);

        // Item presses are ignored until the fade-in finishes.
        PlayerInputReady = true;
        yield return new WaitForSeconds(0.5f);
        while (Timer.elapsedSeconds < Timer.maxSeconds)
        {
            yield return new WaitForEndOfFrame();
            Timer.Run();
        }
        // Read after the loop, so a SetGoalAchieved call that expired the timer early counts as
        // success.
        ActiveMinigameSuccess = GoalAchieved;

        if (GoalAchieved)
        {
            MinigameSuccess();
            // Without a GameManager, the minigame is running on its own, so the current scene is
            // queued to load in Single mode.
            if (!SingletonMB<GameManager>.Instance)
            {
                SceneFader.LoadSceneMode = LoadSceneMode.Single;
                QueuedCinematics = gameObject.scene.name;
            }
            EndMinigame();
        }
        else
        {
            MinigameFailure();
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

    }
    protected virtual void MinigameSuccess()
    {
        GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);
        OnMinigameSuccess?.Invoke();
    }
    protected virtual void MinigameFailure()
    {
        OnMinigameFailed?.Invoke();
    }
    public virtual void TryLose()
    {
        // The check uses the value before the increment. With CounterMax 3, the calls that see 0,
        // 1 and 2 reload this scene, and the fourth call resets the counter and loses the game.
        if (Counter++ < CounterMax)
        {
            SingletonMB<SceneFader>.Instance.FadeToScene(gameObject.scene.name);
        }
        else
        {
            Counter = 0;
            GameManagerCommands.LoseGame();
        }
    }
    /// <summary>
    /// Fades the canvas in over 0.77 s, then fills in the message for the outcome and fades the
    /// text in. The total time is about 0.77 + fade + 0.77 + 2 seconds.
    /// </summary>
    IEnumerator ShowGameOverScreen()
    {
        LeanTween.alphaCanvas(gameOverScreenCG, 1f, 0.77f);
        yield return new WaitForSeconds(0.77f);

        if (GoalAchieved)
            gameOverDesc.text = StrGoalAchieved_text;
        else
            gameOverDesc.text = StrTimeRanOut_text;

        yield return MoveTextAlphaTo(gameOverDesc, 1f, 0.77f);
        yield return new WaitForSeconds(0.77f);

        yield return new WaitForSeconds(2f);
    }
    IEnumerator MoveTextAlphaTo(TMP_Text text, float target, float duration)
    {
        do
        {
            // Each step moves by the frame time divided by duration, so a full 0-to-1 change takes
            // about duration seconds. MoveTowards lands exactly on target, which lets the exact
            // comparison end the loop.
            text.alpha = Mathf.MoveTowards(text.alpha, target, Time.deltaTime / duration);
            yield return new WaitForSeconds(Time.deltaTime / duration);
        } while (text.alpha != target);
    }
    protected void Update()
    {
        if (TimerImage)
            TimerImage.fillAmount = (Timer.maxSeconds - Timer.elapsedSeconds) / Timer.maxSeconds;
        if (MovementDisabled)
            return;
        // The light moves in local space and is then clamped in world space to the box that Start
        // centred on BoundPivot.
        Flashlight.LocalPos += (Velocity * Time.deltaTime);
        Flashlight.GlobalPos = FlashlightBound.ClosestPoint(Flashlight.GlobalPos);
    }
    public void SetTimerPaused()
    {
        Timer.SetSpeed(0);
    }
    public void SetGoalAchieved()
    {
        GoalAchieved = true;
        // Ends the wait loop in Start on its next check instead of waiting for the full duration.
        Timer.Expire();
    }
    public void SetBrightness(float normalizedValue)
    {
        Flashlight.LightIntensity = Mathf.Lerp(Flashlight.MinIntensity, Flashlight.MaxIntensity, normalizedValue);
    }
    public void SetSpeed(Vector3 delta)
    {
        this.Velocity = delta;
    }
    public void MoveFlashlightViaContext(InputAction.CallbackContext ctx)
    {


        if (ctx.canceled)
        {
            SetSpeed(Vector3.zero);
            return;
        }
        // While the action is held, its value is stored as the velocity; release resets it to zero
        // so the light stops.
        SetSpeed((Vector3)ctx.ReadValue<Vector2>());
    }
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.canceled)
        {
            SetSpeed(Vector3.zero);
        }
        else
        {
            SetSpeed((Vector3)ctx.ReadValue<Vector2>());
        }
        return DefaultInputConsumption;
    }

    /// <inheritdoc/>
    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        CheckItem(ctx);
        return DefaultInputConsumption;
    }

    /// <inheritdoc/>
    public override bool OnRunInput(InputAction.CallbackContext ctx)
    {
        CheckItem(ctx);
        return DefaultInputConsumption;
    }

    /// <inheritdoc/>
    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        CheckItem(ctx);
        return DefaultInputConsumption;
    }
    public void CheckItem(InputAction.CallbackContext ctx)
    {
        // Only the started phase is accepted, so each press triggers at most once. Presses before
        // the fade-in completes are dropped.
        if (!ctx.started || !PlayerInputReady)
            return;

        if (ObjectsWithinClickRange.Count > 0)
        {
            GameObject go = ObjectsWithinClickRange[0];
            // Linear search for the entry closest to the light. Ties keep the earlier entry.
            for (int i = 1; i < ObjectsWithinClickRange.Count; i++)
            {
                if (Vector3.Distance(Flashlight.GlobalPos, ObjectsWithinClickRange[i].transform.position) <
                    Vector3.Distance(Flashlight.GlobalPos, go.transform.position))
                {
                    go = ObjectsWithinClickRange[i];
                }
            }

            // Enabling the item's AutoSingleEvent is how the item reacts to being found.
            if (go.GetComponent<AutoSingleEvent>() is AutoSingleEvent ase)
                ase.enabled = true;
            // Removes the item from the candidates so later presses cannot trigger it again.
            ObjectOutsideClickableRange(go);
        }
    }

    public void DisablePlayerInput()
    {
        PlayerInputReady = false;
    }
    public void DisableMovement()
    {
        MovementDisabled = true;
    }
    public void EnablePlayerInput()
    {
        PlayerInputReady = true;
    }
    public void EnableMovement()
    {
        MovementDisabled = false;
    }
    public void DoFlashlightFlickering()
    {
        FlickeringAnimation?.SetActive(true);
    }
    public void ObjectWithinClickableRange(GameObject go)
    {
        ObjectsWithinClickRange.Add(go);
    }
    public void ObjectOutsideClickableRange(GameObject go)
    {
        // List.Remove drops only the first matching entry and does nothing if the item is absent.
        ObjectsWithinClickRange.Remove(go);
    }
    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Draws the box at BoundPivot so it matches where Start centres FlashlightBound at
        // runtime.
        Gizmos.DrawWireCube(BoundPivot.position, FlashlightBound.size);
    }
}
