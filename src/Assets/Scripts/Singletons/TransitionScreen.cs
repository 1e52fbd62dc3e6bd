/*
 * Shows an interstitial screen between scenes, then fades to the scene named in the static
 * SceneToTransition. Callers set that name, and optionally TransitionFromTitle and TransitionSkip,
 * before this scene loads. Start resets several per-level managers, blanks text when skipping,
 * copies captured attempts into the save and starts LoadNextLevel, which clears all three statics
 * after requesting the fade.
 */
using TMPro;
using UnityEngine;

public class TransitionScreen : SingletonMB<TransitionScreen>
{
    #region Fields N Properties
    [SerializeField] private TMP_Text TextLocation;
    [SerializeField] private TMP_Text TextNightNumber;
    [SerializeField] private TMP_Text TextSaveLabel;
    [SerializeField] private TMP_Text TextLocationGlitchT;
    [SerializeField] private TMP_Text TextNightNumberGlitchT;
    [SerializeField] private TMP_Text TextLocationGlitchB;
    [SerializeField] private TMP_Text TextNightNumberGlitchB;
    public static string SceneToTransition = string.Empty;
    public static bool TransitionFromTitle = false;
    public static bool TransitionSkip = false;
    public bool enableTransitionSkip = false;
    private string m_sceneToTransition => SceneToTransition;
    #endregion
    #region Methods
    protected void OnEnable()
    {
        TextSaveLabel.gameObject.SetActive(false);
    }

    protected void Start()
    {
        GameManager.Instance?.Oswald?.Reset();
        HidingLocationManager.Instance?.Reset();
        DoorPersistenceManager.Instance?.Reset();
        FlashlightUseListener.Reset();

        // The inspector skip flag is ignored when coming from the title; TransitionSkip is not
        // affected by this.
        enableTransitionSkip = enableTransitionSkip && !TransitionFromTitle;

        if (enableTransitionSkip)
        {
            TextLocation.text = string.Empty;
            TextNightNumber.text = string.Empty;
            TextSaveLabel.text = string.Empty;
        }
        else
        {
            TextLocation.text = TextLocation.text;
            TextNightNumber.text = TextNightNumber.text;
            TextSaveLabel.text = TextSaveLabel.text;
        }



        if (TransitionSkip || enableTransitionSkip)
        {
            TextLocationGlitchT.text = string.Empty;
            TextNightNumberGlitchT.text = string.Empty;
            TextLocationGlitchB.text = string.Empty;
            TextNightNumberGlitchB.text = string.Empty;
        }
        else
        {
            TextLocationGlitchT.text = TextLocation.text;
            TextNightNumberGlitchT.text = TextNightNumber.text;
            TextLocationGlitchB.text = TextLocation.text;
            TextNightNumberGlitchB.text = TextNightNumber.text;
        }

        // Only a positive capture count overwrites the saved count.
        if (BonnieController.Captured > 0)
        {
            GameSave.Current.CapturedAttempts = BonnieController.Captured;
        }

        StartCoroutine(LoadNextLevel(TransitionSkip || enableTransitionSkip));
    }

    private System.Collections.IEnumerator LoadNextLevel(bool fast)
    {
        int fastTransition = GlobalSave.Current.GetInt("FAST_TRANSITION_KEY", 0);
        // Each wait step is 0.25 s when the global fast-transition setting is 1 or a skip is
        // active, else 2 s. When not from the title, the screen waits for any running save and
        // then two steps (4 s normally); from the title, one step (2 s).
        float transitionTime = fastTransition == 1 || fast ? 0.25f : 2f;

        if (!TransitionFromTitle)
        {
            yield return new WaitUntil(() => !GameLoader.SaveRunning);
            yield return new WaitForSeconds(transitionTime);
            TextSaveLabel.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(transitionTime);
        // An empty name logs an error and leaves this screen showing; the statics are reset either
        // way.
        if (SceneToTransition != string.Empty)
        {
            SceneFader.Instance?.FadeToScene(SceneToTransition);
        }
        else
        {
            Log.Error("Failed to transition scene. No scene to transition to");
        }

        SceneToTransition = string.Empty;
        TransitionFromTitle = false;
        TransitionSkip = false;
    }

    /// <summary>
    /// Takes effect only if called before Start, which reads the flag once.
    /// </summary>
    public void SkipTransition(bool flag)
    {
        enableTransitionSkip = flag;
    }
    #endregion        
}
