/*
 * Owns the full-screen black mask used to fade between scenes and runs scene changes behind it.
 * FadeToScene saves the player position, freezes time and fades the mask to black. After the
 * fade-out time, counted in unscaled time, it loads the new scene and starts fading back in.
 * Static flags and fade multipliers shape only the next transition and are reset once it loads.
 * LoadLastPos carries over to the next scene's Start, which moves the player to the saved
 * position, and only an instance under SceneEssentials is kept as the singleton.
 */
using System;
using MoreMountains.Feedbacks;
using NoxLibrary;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneFader : SingletonInputListener<SceneFader>
{
    /// <summary>
    /// Static fields outlive the scene load, which lets a caller configure the next transition
    /// before it starts.
    /// </summary>
    public static  LoadSceneMode LoadSceneMode = LoadSceneMode.Additive;
    public static bool FastTransition;
    public static bool FastTransitionIn;
    public static bool FastTransitionOut;
    public static bool Unpause;
    public static Action onSceneLoad;
    
    protected virtual void RemoveComponent()
    {
        DestroyImmediate(this);
    }
    protected virtual void RemoveObject()
    {
        DestroyImmediate(gameObject);
    }

    protected bool IsNotSceneEssential => !IsSceneEssential;

    protected bool IsSceneEssential => transform.name == "SceneFader" && transform.parent && transform.parent.name == "SceneEssentials";

    public bool UsePreviousSceneAsReturn => usePreviousSceneAsReturn;

    [Tooltip("When saving the last position on current scene, this field can override the scene named used")]
    [FormerlySerializedAs("sceneNameOverride")]
    [SerializeField] protected string scenePositionNameOverride;

    [Tooltip("When saving the current scene to disk, make it so the player is returned to this other scene instead")]
    [SerializeField] protected string sceneReturnNameOverride;
    
    [Tooltip("Automatically sets the Scene Return Name Override to whatever the previous scene was upon entering this scene.")]
    [SerializeField] protected bool usePreviousSceneAsReturn;

    [Tooltip("Reference to the Mask's transform")]
    [SerializeField] protected RectTransform maskTransform;
    
    [SerializeField] protected InputBlocker inputBlocker;

    [Tooltip("How long the fading takes by default (seconds)")]
    [SerializeField] protected float animationTime = 1f;
    
    [Tooltip("Controls whether fade in will be automatically invoked when this starts")]
    [SerializeField] protected bool autoFadeIn = true;

    protected RectTransform _rectTransform;

    protected RectTransform GetRectTransform
    {
        get
        {
            if (!_rectTransform) return _rectTransform = GetComponent<RectTransform>();
            return _rectTransform;
        }
    }

    public bool LoadingScene { get; protected set; }

    public static bool LoadLastPos { get; set; }

    public static string CurrentSceneName;

    public const float QuickFadeDefaultValue = 0.4f;

    public static float QuickFadeValue = QuickFadeDefaultValue, QuickFadeValueIn = QuickFadeDefaultValue, QuickFadeValueOut = QuickFadeDefaultValue;

    public float FadeTime => animationTime;
    public static string GetUsedSceneName => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Uses the override when set and the active scene name otherwise, also falling back to the
    /// active scene when there is no instance; the Return variant below works the same way.
    /// </summary>
    public static string GetUsedSceneNameForPosition => !Instance || string.IsNullOrEmpty(Instance.scenePositionNameOverride) ? SceneManager.GetActiveScene().name : Instance.scenePositionNameOverride;

    public static string GetUsedSceneNameForReturn => !Instance || string.IsNullOrEmpty(Instance.sceneReturnNameOverride) ? SceneManager.GetActiveScene().name : Instance.sceneReturnNameOverride;

    public static string PreviousSceneName
    {
        get => GameSave.Current.PreviousSceneName;
        protected set
        {
            if (GameSave.Current != null) GameSave.Current.PreviousSceneName = value;
        }
    }
    
    public override int Priority => 900000;
    public override bool DefaultInputConsumption => false;


    public static void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public static void LoadScene(string sceneName, LoadSceneMode mode)
    {
        SceneManager.LoadScene(sceneName, mode);
    }
    
    public static void LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
        SceneManager.LoadSceneAsync(sceneName, mode);
    }
    public static void UnloadSceneAsync(string sceneName)
    {
        SceneManager.UnloadSceneAsync(sceneName);
    }    
    
    public static void UnloadSceneAsync(Scene scene)
    {
        SceneManager.UnloadSceneAsync(scene);
    }

    protected override void Awake()
    {
        // A SceneFader anywhere else logs an error and removes only this component, leaving its
        // GameObject in place.
        if (transform.IsChildOf("SceneEssentials"))
        {
            Log.QuickDebug("[SceneFader] Awake() in " + SceneManager.GetActiveScene().name);
            Instance = this;
            if (!gameObject.activeSelf) gameObject.SetActive(true);
        }
        else
        {
            Log.Error("[SceneFader] Initialized from outside SceneEssentials. FullName: " + gameObject.GetFullName());
            Destroy(this);
        }
    }

    protected override void OnEnable()
    {
        Instance = this;
        base.OnEnable();
        // Subscribed here and removed in OnDisable, so a disabled fader does not react to pausing.
        PauseMenu.Instance.OnPause += FadeOutV2;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        PauseMenu.Instance.OnPause -= FadeOutV2;
    }

    protected void Start()
    {
        maskTransform.GetComponent<Image>().color = Color.black;
        if (usePreviousSceneAsReturn) sceneReturnNameOverride = PreviousSceneName;
        // Waits for AdventurePC.Instance to exist before applying the saved position, then sets it
        // once.
        if (LoadLastPos && GameSave.Current.TryGetPositionInScene(GetUsedSceneNameForPosition, out Vector3 pos))
            this.InvokeDelayed(new WaitUntil(() => AdventurePC.Instance), () => AdventurePC.Instance.Position = pos);
        if (autoFadeIn)
        {
            this.InvokeDelayed(new WaitForSeconds(.1f), FadeIn);
            // Passes three quarters of the fade-in time, e.g. 0.75 s for a 1 s fade.
            PauseMenu.Instance.ReadyDelayCall(GetFadeInAnimationTime * 0.75f);
        }
    }

    public void ReloadScene()
    {
        FadeToScene(SceneManager.GetActiveScene().name);
    }
    
    public void ReloadSceneKeepPos()
    {
        FadeToSceneLastPos(SceneManager.GetActiveScene().name);
    }

    public void FadeToScene(string sceneName)
    {
        FadeToScene(sceneName, null);
    }
    
    public void FadeToScene(string sceneName, Transform savePos = null)
    {
        if (!Application.CanStreamedLevelBeLoaded(sceneName)) 
        { 
            Log.Error($"[SceneFader] FadeToScene({sceneName}) could not load scene by the name provided!"); 
            return; 
        }
        
        // While GameManager.IsOswaldCaptured is set, only the game-over and title screens can be
        // loaded; other requests return without logging.
        if (GameManager.IsOswaldCaptured && sceneName is not ("ScreenGameOver" or "ScreenTitle"))
        {
            return;
        }

        Log.Message($"[SceneFader] Loading scene {sceneName}");
        
        LoadingScene = true;

        // Time stays frozen during the fade unless Unpause is set, the pause panel is cleared and
        // no reward is ongoing. The tweens and the delayed call use unscaled time, so they still
        // run at timeScale 0.
        Time.timeScale = Unpause && PauseMenu.Instance.IsPausePanelCleared && !AlternativeMusicManager.isRewardOngoing ? 1 : 0;

        // Reset here because FadeToSceneLastPos sets it to true only after this call returns.
        LoadLastPos = false;
        
        // The position is saved under the position scene name, taken from savePos when given and
        // from the player otherwise, and only when a player exists.
        if (savePos == null)
        {
            if (AdventurePC.Instance)
            {
                GameSave.Current.SetPositionInScene(GetUsedSceneNameForPosition, AdventurePC.Instance.Position);
            }
        }
        else
        {
            if (AdventurePC.Instance)
            {
                GameSave.Current.SetPositionInScene(GetUsedSceneNameForPosition, savePos.position);
            }
        }

        FadeOut();

        // Runs after the fade-out time in unscaled seconds, so the scene loads once the screen is
        // black.
        this.InvokeDelayedUnscaled(GetFadeOutAnimationTime, () =>
        {
            FadeIn();
            LoadingScene = false;
            try
            {
                GameManager.ClearLogData();
                
                Debug.Log("[SceneFader] Loaded scene successfully " + sceneName);
                CurrentSceneName = sceneName;
                
                // Read before LoadScene, so PreviousSceneName records the scene being left; in
                // Additive mode that scene is unloaded by name before the new one loads.
                var oldScene = SceneManager.GetActiveScene();
                PreviousSceneName = oldScene.name;

                if (LoadSceneMode is LoadSceneMode.Additive)
                {
                    SceneManager.UnloadSceneAsync(PreviousSceneName);
                }
                
                if (SpeedrunTimerMB.Instance) SpeedrunTimerMB.Instance.PauseForSceneLoad();

                SceneManager.LoadScene(sceneName, LoadSceneMode);
            }
            catch (Exception e)
            {
                // On failure the mask fades back in, the input blocker is disabled and
                // LoadingScene is cleared.
                Log.Exception(e);
                FadeIn();
                inputBlocker.enabled = LoadingScene = false;
            }

            // One-shot transition settings go back to their defaults after every load attempt,
            // whether it succeeded or threw.
            FastTransition      = false;
            FastTransitionIn    = false;
            FastTransitionOut   = false;
            QuickFadeValue      = QuickFadeDefaultValue;
            QuickFadeValueIn    = QuickFadeDefaultValue;
            QuickFadeValueOut   = QuickFadeDefaultValue;
            
            onSceneLoad?.Invoke();

            // Without a PauseMenu, time always resumes.
            if (PauseMenu.Instance)
                Time.timeScale = PauseMenu.Instance.IsPausePanelCleared && !AlternativeMusicManager.isRewardOngoing ? 1 : 0;
            else
                Time.timeScale = 1;
        });
    }
    
    /// <summary>
    /// Takes a multiplier of animationTime, not seconds, and it applies to the next transition
    /// only.
    /// </summary>
    public void SetFastFadeIn(float fadeTimeMultiplier)
    {
        FastTransitionIn = true;
        QuickFadeValueIn = fadeTimeMultiplier;
    }

    public void SetFastFadeOut(float fadeTimeMultiplier)
    {
        FastTransitionOut = true;
        QuickFadeValueOut = fadeTimeMultiplier;
    }

    /// <summary>
    /// A per-direction fast flag wins over FastTransition. With animationTime 1,
    /// SetFastFadeIn(0.25) gives 0.25 s, FastTransition alone gives 0.4 s, and neither gives 1 s.
    /// </summary>
    public float GetFadeInAnimationTime => animationTime * (FastTransitionIn ? QuickFadeValueIn : (FastTransition ? QuickFadeValue : 1));

    public float GetFadeOutAnimationTime => animationTime * (FastTransitionOut ? QuickFadeValueOut : (FastTransition ? QuickFadeValue : 1));

    

    public void FadeToSceneLastPos(string sceneName)
    {
        FadeToScene(sceneName);
        // Must follow FadeToScene, which clears LoadLastPos; the flag is read by the next scene's
        // Start.
        LoadLastPos = true;
    }
    
    [Obsolete("Use FadeToSceneLastPos instead")]
    public void FadeToSceneToPos(string sceneName)
    {
        FadeToScene(sceneName);
        LoadLastPos = true;
    }

    public void FadeToPreviousScene()
    {
        FadeToScene(PreviousSceneName);
    }

    public void FadeToPreviousSceneLastPos()
    {
        FadeToSceneLastPos(PreviousSceneName);
    }

    public void FadeOut()
    {
        MenuController.Instance?.CloseMenu();
        LeanTween.cancel(maskTransform);
        LeanTween.color(maskTransform, Color.black, GetFadeOutAnimationTime).setIgnoreTimeScale(true);
    }

    public void FadeIn()
    {
        LeanTween.cancel(maskTransform);
        LeanTween.color(maskTransform, Color.clear, GetFadeInAnimationTime).setIgnoreTimeScale(true);
    }
    
    public void FadeOutV2()
    {
        LeanTween.cancel(maskTransform);
        Image image = maskTransform.GetComponent<Image>();
        // Snaps the mask to black, then fades it to clear over the fade-out time, revealing the
        // screen.
        if (!(image is null)) image.color = Color.black;

        LeanTween.color(maskTransform, Color.clear, GetFadeOutAnimationTime).setIgnoreTimeScale(true);
    }
    
    public void FadeOut(float animationTime)
    {
        LeanTween.cancel(maskTransform);
        LeanTween.color(maskTransform, Color.black, animationTime).setIgnoreTimeScale(true);
    }

    public void FadeIn(float animationTime)
    {
        LeanTween.cancel(maskTransform);
        LeanTween.color(maskTransform, Color.clear, animationTime).setIgnoreTimeScale(true);
    }

    /// <summary>
    /// The fade-in cancels the fade-out tween, so a delay shorter than fadeOutAnimationTime cuts
    /// the fade-out short.
    /// </summary>
    public void FadeIn(float fadeOutAnimationTime, float fadeInDelay, float fadeInAnimationTime)
    {
        FadeOut(fadeOutAnimationTime);

        LeanTween.delayedCall(maskTransform.gameObject, fadeInDelay, () =>
        {
            FadeIn(fadeInAnimationTime);
        }).setIgnoreTimeScale(true);
    }
}
