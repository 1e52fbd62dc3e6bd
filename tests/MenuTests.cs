/*
 * Builds each menu the game shows out of bare GameObjects and drives it with fake input actions.
 * Private fields are set with Set, read with Get, and every engine field still left empty gets a
 * default from Fill. Most builders keep the root inactive while they wire it and activate it last,
 * so the scripts' enable-time code sees a complete object. Tests press actions through InputHost,
 * advance time with Host.Frames, and then check selections, saved files, the mixer, the screen and
 * the scene. Any exception a script logs fails the test in Dispose, even when every assert passed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

// The menus: the title screen's buttons, the settings, the pause menu, the extras, the difficulty choice, accessibility.
public class MenuTests : GameTest
{
    /// <summary>
    /// Filled once in the constructor; Press, Release or Tap with a name not listed there throws
    /// KeyNotFoundException.
    /// </summary>
    readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
    /// <summary>
    /// Read from the singleton on every use, so each assert sees whatever mixer is current at that
    /// moment.
    /// </summary>
    AudioMixer mixer => AudioMixerReferenceScript.Instance.GetMainMixer;
    /// <summary>
    /// Holds every exception logged during a test, each with its stack trace; Dispose fails the
    /// test if this list is not empty.
    /// </summary>
    readonly List<string> exceptions = new List<string>();

    void OnLog(string message, string stackTrace, LogType type)
    {
        // Only LogType.Exception counts; errors, warnings and plain logs do not fail a test.
        if (type == LogType.Exception) exceptions.Add(message + "\n" + stackTrace);
    }

    // A job runs through without an exception in any script.
    public override void Dispose()
    {
        // The handler is unhooked before base.Dispose, so anything logged during the base teardown
        // is not counted. The assert comes last, so teardown still runs when it fails.
        Application.logMessageReceived -= OnLog;
        base.Dispose();
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    /// <summary>
    /// Puts every action the menus read into one "Player" map, with buttons for presses and Value
    /// actions for the two directional inputs. GameInput is added after the PlayerInput that owns
    /// that asset.
    /// </summary>
    public MenuTests()
    {
        Application.logMessageReceived += OnLog;

        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = asset.AddActionMap("Player");
        foreach (var name in new[] { "Select", "Cancel", "Pause", "Reset", "TabNext", "TabPrevious", "ViewInventory" })
            actions[name] = map.AddAction(name, InputActionType.Button);
        foreach (var name in new[] { "Move", "UINavigation" })
            actions[name] = map.AddAction(name, InputActionType.Value);
        var go = new GameObject("GameInput");
        go.AddComponent<PlayerInput>().actions = asset;
        go.AddComponent<GameInput>();
    }

    /// <summary>
    /// value carries the Vector2 direction for Move and UINavigation; button actions pass null.
    /// </summary>
    void Press(string action, object value = null) => InputHost.Press(actions[action], value);
    void Release(string action) => InputHost.Release(actions[action]);
    /// <summary>
    /// Press and release happen with no Host frame between them.
    /// </summary>
    void Tap(string action, object value = null) { Press(action, value); Release(action); }

    /// <summary>
    /// The RectTransform is added at creation, so UI components that require one find it already
    /// there. The child keeps its local placement under the parent.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    // Gives each engine part that a component's scene fills in (a slider, a text, a child object, an event…) and that
    // isn't set yet its own child object or empty value; references to the game's own scripts are wired by hand.
    static T Fill<T>(T c) where T : Component
    {
        // Walks from the concrete type up its base classes and stops at the first type from the
        // engine's assembly. Only the game's own classes have their fields filled, and each field
        // is visited once because only declared fields are read at each level.
        for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Skips fields Unity would not serialize (not public and without SerializeField).
                // Also skips fields that already hold a value, except a destroyed engine object:
                // it compares false and is refilled.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) is object v && !(v is Object o && !o)) continue;
                // TMP_Text is abstract, so a field of that type gets a TextMeshProUGUI instead;
                // otherwise the abstract check below would skip it.
                Type type = f.FieldType == typeof(TMPro.TMP_Text) ? typeof(TMPro.TextMeshProUGUI) : f.FieldType;
                // Only types from the same assembly as UnityEngine.Object are created. References
                // to the game's own scripts, abstract types and arrays stay as they are for the
                // caller to wire.
                if (type.Assembly != typeof(Object).Assembly || type.IsAbstract || type.IsArray) continue;
                object value;
                // A GameObject or component field gets its own child named after the field. A
                // RectTransform field takes the child's existing transform, because a second
                // transform cannot be added.
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    var go = new GameObject(f.Name, typeof(RectTransform));
                    go.transform.SetParent(c.transform, false);
                    value = type == typeof(GameObject) ? go : type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(type)) value = ScriptableObject.CreateInstance(type);
                else if (typeof(Object).IsAssignableFrom(type)) continue;
                else value = Activator.CreateInstance(type);
                f.SetValue(c, value);
            }
        return c;
    }

    /// <summary>
    /// Links the items into a vertical ring that wraps at both ends. With four items, item 0 gets
    /// up = items[(0 + 4 − 1) % 4] = items[3] and down = items[1], and item 3 gets down = items[0].
    /// Left and right stay unset.
    /// </summary>
    static void Chain(params Selectable[] items)
    {
        for (int i = 0; i < items.Length; i++)
            items[i].navigation = new Navigation
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = items[(i + items.Length - 1) % items.Length],
                selectOnDown = items[(i + 1) % items.Length],
            };
    }

    // The title scene: the menu's buttons wired to the TitleScreen's actions, as the scene's onClick lists are.
    sealed class Title
    {
        public TitleScreen screen;
        public SelectionManager selection;
        public Button newGame, continueGame, credits, exit;
    }

    /// <summary>
    /// The canvas stays inactive until every TitleScreen field and listener is wired.
    /// </summary>
    Title BuildTitle()
    {
        var t = new Title();
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.SetActive(false);
        var menu = new GameObject("Menu", typeof(RectTransform));
        menu.transform.SetParent(canvas.transform, false);
        t.newGame = Child<Button>(menu, "NewGame");
        t.continueGame = Child<Button>(menu, "Continue");
        t.credits = Child<Button>(menu, "Credits");
        t.exit = Child<Button>(menu, "Exit");
        // Ring order NewGame, Continue, Credits, Exit: up from NewGame reaches Exit.
        Chain(t.newGame, t.continueGame, t.credits, t.exit);

        t.selection = canvas.AddComponent<SelectionManager>();
        // NewGame is the first selection; the new-game test expects it once the title is ready.
        t.selection.Selected = t.newGame;
        t.selection.OnSelectionChanged = new UnityEngine.Events.UnityEvent<Selectable>();
        t.screen = canvas.AddComponent<TitleScreen>();
        Set(t.screen, "selectionManager", t.selection);
        Set(t.screen, "HighlightImage", Child<Image>(canvas, "HighlightImage").rectTransform);
        Set(t.screen, "OnContinueEvent", new UnityEngine.Events.UnityEvent());
        // Ties the highlight to selection changes; the navigation test expects the highlight to
        // take the selected button's position.
        t.selection.OnSelectionChanged.AddListener(t.screen.OnSelectableChanged);
        t.newGame.onClick.AddListener(t.screen.OnNewGame);
        t.continueGame.onClick.AddListener(t.screen.OnContinue);
        t.credits.onClick.AddListener(t.screen.OnCredit);
        t.exit.onClick.AddListener(t.screen.OnExit);
        canvas.SetActive(true);
        return t;
    }

    // The speedrun timer that the first scene keeps across scenes.
    static SpeedrunTimerMB SpeedrunTimer()
    {
        var go = new GameObject("SpeedrunTimer", typeof(RectTransform));
        go.SetActive(false);
        // Made through Host.Prefab and handed to the timer as checkpointPrefab, with its level and
        // time texts set on the prefab itself.
        var checkpoint = Host.Prefab("Checkpoint", typeof(RectTransform), typeof(SpeedrunChekpoint));
        Set(checkpoint.GetComponent<SpeedrunChekpoint>(), "levelText", Child<TMPro.TextMeshProUGUI>(checkpoint, "Level"));
        Set(checkpoint.GetComponent<SpeedrunChekpoint>(), "timeText", Child<TMPro.TextMeshProUGUI>(checkpoint, "Time"));
        var timer = go.AddComponent<SpeedrunTimerMB>();
        Set(timer, "display", new GameObject("Display"));
        Set(timer, "totalText", Child<TMPro.TextMeshProUGUI>(go, "Total"));
        Set(timer, "checkpointPrefab", checkpoint.GetComponent<SpeedrunChekpoint>());
        Set(timer, "checkpointParent", Child<RectTransform>(go, "Checkpoints"));
        go.SetActive(true);
        return timer;
    }

    // The settings panel as its prefab holds it: a content per tab, a row per setting. The rows outside the menus'
    // own settings (font, contrast, sprite size, hints, QTE, speaker mode) sit in the accessibility tab.
    sealed class Settings
    {
        public GameObject root, prompt, resetPrompt;
        public SelectionManager selection;
        public ResolutionHandler resolution;
        public ScreenModeHandler screenMode;
        public ScreenBrightnessExtender brightness;
        public AudioHandler audio;
        public LanguageHandler language;
        public AccessibilityHandler accessibility;
        public Selectable resolutionRow, languageRow;
        /// <summary>
        /// The first volume profile in the global settings; the confirm test reads the w component
        /// of its LiftGammaGain gamma to check brightness.
        /// </summary>
        public VolumeProfile brightnessVolume;
    }

    /// <summary>
    /// The row itself is a bare Selectable, and its ExplicitHorizontalNavigation sends left and
    /// right moves to the two calls. For the resolution row, for example, right calls
    /// ChangeResolutionUp.
    /// </summary>
    static Selectable Row(GameObject parent, string name, UnityEngine.Events.UnityAction left, UnityEngine.Events.UnityAction right)
    {
        var row = Child<Selectable>(parent, name);
        var arrows = Fill(row.gameObject.AddComponent<ExplicitHorizontalNavigation>());
        arrows.OnLeftEvent.AddListener(left);
        arrows.OnRightEvent.AddListener(right);
        return row;
    }

    /// <summary>
    /// tab is the panel's starting tab index. The tests use 0, which opens on the resolution row,
    /// and 3, which opens on the language row.
    /// </summary>
    Settings BuildSettings(int tab = 0)
    {
        var s = new Settings();
        // Reads the private profile array of the global settings and keeps its first entry.
        s.brightnessVolume = ((VolumeProfile[])Get(GlobalSettingsScriptable.Instance, "AffectedVolumes"))[0];
        new GameObject("AudioManager").AddComponent<AudioManager>(); // the managers that the first scene keeps
        new GameObject("FontLoader").AddComponent<FontLoader>();
        new GameObject("SpriteSizeLoader").AddComponent<SpriteSizeLoader>();
        // Kept inactive until its settings asset is set, so its enable-time code finds it.
        var qte = new GameObject("QTEModeLoader");
        qte.SetActive(false);
        Set(qte.AddComponent<QTEModeLoader>(), "qteModeSettings", ScriptableObject.CreateInstance<QTEModeSettings>());
        qte.SetActive(true);

        // Stays inactive until Open, so nothing in the panel runs while it is being built.
        s.root = new GameObject("Settings", typeof(RectTransform));
        s.root.SetActive(false);
        var graphics = Child<RectTransform>(s.root, "Graphics").gameObject;
        var audio = Child<RectTransform>(s.root, "Audio").gameObject;
        var access = Child<RectTransform>(s.root, "Accessibility").gameObject;
        s.prompt = new GameObject("SavePrompt");
        s.resetPrompt = new GameObject("ResetPrompt");
        s.prompt.transform.SetParent(s.root.transform);
        s.resetPrompt.transform.SetParent(s.root.transform);
        // Both prompts start hidden; the tests read their activeSelf to tell whether a prompt is
        // showing.
        s.prompt.SetActive(false);
        s.resetPrompt.SetActive(false);

        s.resolution = Fill(Child<ResolutionHandler>(graphics, "Resolution"));
        s.screenMode = Fill(Child<ScreenModeHandler>(graphics, "ScreenMode"));
        s.brightness = Fill(Child<ScreenBrightnessExtender>(graphics, "Brightness"));
        s.resolutionRow = Row(graphics, "ResolutionRow", s.resolution.ChangeResolutionDown, s.resolution.ChangeResolutionUp);
        // The graphics ring goes resolution, screen mode, brightness slider: one step down from
        // resolution reaches screen mode, and two reach brightness.
        Chain(s.resolutionRow, Row(graphics, "ScreenModeRow", s.screenMode.Previous, s.screenMode.Next), s.brightness.brightnessSlider);
        s.audio = Fill(Child<AudioHandler>(audio, "AudioHandler"));
        // The audio ring goes master, music, SFX.
        Chain(s.audio.MasterSlider, s.audio.MusicSlider, s.audio.SFXSlider);

        var fonts = Fill(Child<FontManager>(access, "Fonts"));
        s.accessibility = Fill(Child<AccessibilityHandler>(s.root, "AccessibilityHandler")); // kept loaded whatever the tab
        s.language = Fill(Child<LanguageHandler>(access, "Language"));
        // The language handler gets the accessibility handler through its public field, and the
        // accessibility handler gets the language handler back through a private one set just
        // below.
        s.language.AccessibilityHandler = s.accessibility;
        s.languageRow = Row(access, "LanguageRow", s.language.Previous, s.language.Next);
        Set(s.accessibility, "fontManager", fonts);
        Set(s.accessibility, "languageHandler", s.language);
        Set(s.accessibility, "navigationFix", Child<AutoUINavigationFix>(access, "Rows"));

        s.selection = s.root.AddComponent<SelectionManager>();
        // The selection starts on the resolution row. The tab-3 tests expect the language row once
        // the panel is open, so the panel moves the selection to its tab's default.
        Fill(s.selection).Selected = s.resolutionRow;
        var confirm = Fill(Child<SettingsConfirmEvent>(s.root, "Confirm"));
        // The confirm step gets every handler, so saving, reverting and resetting reach each row
        // the panel shows.
        confirm.confirmationPrompt = s.prompt;
        confirm.resolutionHandler = s.resolution;
        confirm.screenModeHandler = s.screenMode;
        confirm.brightnessHandler = s.brightness;
        confirm.languageHandler = s.language;
        confirm.audioHandler = s.audio;
        confirm.accessibilityHandler = s.accessibility;
        confirm.fontHandler = fonts;
        confirm.contrastHandler = Fill(Child<ContrastHandler>(access, "Contrast"));
        confirm.spriteSizeManager = Fill(Child<SpriteSizeManager>(access, "SpriteSize"));
        confirm.hintRate = Fill(Child<HintRate>(access, "Hints"));
        confirm.qteMode = Fill(Child<QTEMode>(access, "QTE"));
        confirm.audioModeToggle = Fill(Child<AudioModeToggle>(access, "SpeakerMode"));
        var rebinds = Child<RebindSaveLoad>(s.root, "Rebinds");
        // Uses the same action asset the constructor gave GameInput.
        rebinds.actions = GameInput.GetPlayerInput.actions;
        confirm.rebindHandlers = new[] { rebinds };

        var panel = s.root.AddComponent<SettingsPanel>();
        Set(panel, "selectionManager", s.selection);
        Set(panel, "settingConfirmEvent", confirm);
        Set(panel, "resetToDefaultPanel", s.resetPrompt);
        Set(panel, "saveToDefaultPanel", s.prompt);
        Set(panel, "graphicsContent", graphics);
        Set(panel, "audioContent", audio);
        Set(panel, "acessibilityContent", access);
        Set(panel, "graphicsDefaultSelect", s.resolutionRow);
        Set(panel, "audioDefaultSelect", s.audio.MasterSlider);
        Set(panel, "accessibilityDefaultSelect", s.languageRow);
        Set(panel, "audioHandler", s.audio);
        Set(panel, "accessibilityHandler", s.accessibility);
        Set(panel, "screenBrightness", s.brightness);
        Set(panel, "screenMode", s.screenMode);
        Set(panel, "screenResolution", s.resolution);
        Set(panel, "tabCount", 4);
        Set(panel, "tabIndex", tab);
        // Each left or right move changes an audio slider by 0.1. Master at 1 drops to 0.9 after
        // one step and to 0.8 after two, as the tests expect.
        Set(panel, "audioSliderSpeed", 0.1f);
        // Runs after the Set calls, so only fields still empty, such as the canvas group and the
        // ray cast blocker, get defaults.
        Fill(panel);
        var init = Fill(s.root.AddComponent<SettingsInitializer>()); // the rows show the saved settings once they're applied
        var initialized = (UnityEngine.Events.UnityEvent)Get(init, "OnSettingsInitialized");
        // Only the resolution, screen mode and language handlers are hooked to the initialized
        // event.
        initialized.AddListener(s.resolution.Initialize);
        initialized.AddListener(s.screenMode.Initialize);
        initialized.AddListener(s.language.Initialize);
        // Hands confirm the very canvas group and blocker that Fill just made for the panel, so
        // both scripts work on the same pair.
        Set(confirm, "settingsCanvasGroup", Get(panel, "settingsCanvasGroup"));
        Set(confirm, "settingsRayCastBlocker", Get(panel, "settingsRayCastBlocker"));
        return s;
    }

    // Opens the panel, as the menu's Settings button does, and waits until it takes input.
    static void Open(Settings s)
    {
        s.root.SetActive(true);
        // Twenty frames of 0.02 seconds, 0.4 seconds in all.
        Host.Frames(20, 0.02f);
    }

    static void Run(System.Collections.IEnumerator routine)
    {
        // Drains the routine at once and ignores what it yields, so yielded waits take no time. A
        // nested routine it yields is not itself run.
        while (routine.MoveNext()) { }
    }

    /// <summary>
    /// Gives NaN when the mixer has no parameter by that name, so a numeric assert fails instead of
    /// passing on a default.
    /// </summary>
    static float Decibels(AudioMixer mixer, string name) => mixer.GetFloat(name, out float value) ? value : float.NaN;

    [Fact]
    public void SettingsChangedAreSavedAndAppliedWhenConfirmed()
    {
        var s = BuildSettings();
        Open(s);
        Assert.Same(s.resolutionRow, s.selection.Selected);
        Assert.Equal("1920x1080", s.resolution.Text.text);

        // From 1920x1080, one step up reaches the 2560x1440 that is checked after saving.
        Tap("Move", new Vector2(1, 0)); // resolution one step up
        // Down to the screen mode row.
        Tap("Move", new Vector2(0, -1));
        Tap("Move", new Vector2(1, 0)); // borderless to windowed
        // Down to the brightness slider.
        Tap("Move", new Vector2(0, -1));
        // A default of 0.1 plus one step gives the 0.2 checked after saving.
        Tap("Move", new Vector2(1, 0)); // brightness up
        // The audio tab opens on its default selection, the master slider.
        Tap("TabNext");
        Assert.Same(s.audio.MasterSlider, s.selection.Selected);
        // Two steps of 0.1 from 1 give the 0.8 saved below.
        Tap("Move", new Vector2(-1, 0)); // master volume down
        Tap("Move", new Vector2(-1, 0));

        Tap("Cancel"); // leaving with changes asks to save them
        Host.Frame(0.02f);
        Assert.True(s.prompt.activeSelf);
        Assert.True(s.root.activeSelf);
        // Select answers yes on the prompt: the settings are saved and applied, and the panel
        // closes.
        Tap("Select");
        Host.Frame(0.02f);

        Assert.False(s.prompt.activeSelf);
        Assert.False(s.root.activeSelf);
        // Reads the file back from disk, so the check covers what was written and not only the
        // in-memory save.
        var saved = GameLoader.FromJson<SettingsSave>(System.IO.File.ReadAllText(SettingsSave.FilePath));
        Assert.Equal("2560x1440", saved.GetString(FNAFSettings.GRAPHICS_KEY + "ScreenResolution", null));
        Assert.Equal("Windowed", saved.GetString(FNAFSettings.GRAPHICS_KEY + "ScreenMode", null));
        Assert.Equal(0.2f, saved.GetFloat(FNAFSettings.GRAPHICS_KEY + "ScreenBrightness", 0), 3);
        Assert.Equal(0.8f, saved.GetFloat(FNAFSettings.AUDIO_KEY + "Master", 0), 3);
        Assert.Equal((2560, 1440), (Screen.width, Screen.height));
        // The mixer holds decibels, so the saved linear 0.8 is converted before comparing.
        Assert.Equal(VolumeConversion.LinearToDecibel(0.8f), Decibels(mixer, "MasterVolume"), 3);
        s.brightnessVolume.TryGet(out LiftGammaGain gamma);
        // Brightness ends up in the w component of the gamma.
        Assert.Equal(0.2f, gamma.gamma.value.w, 3);
    }

    [Fact]
    public void SettingsChangesAreRevertedWhenNotSaved()
    {
        var s = BuildSettings();
        Open(s);
        // From 1920x1080, one step down gives 1600x900.
        Tap("Move", new Vector2(-1, 0)); // resolution one step down
        Tap("TabNext");
        // Master moves from 1 to 0.9 in one slider step.
        Tap("Move", new Vector2(-1, 0));
        Assert.Equal("1600x900", s.resolution.Text.text);
        Assert.Equal(0.9f, s.audio.MasterSlider.value, 3);

        // The first Cancel only opens the save prompt, because there are unsaved changes.
        Tap("Cancel");
        Host.Frame(0.02f);
        Tap("Cancel"); // the prompt's "no": back to the saved settings, the panel stays open
        Host.Frame(0.02f);
        Assert.False(s.prompt.activeSelf);
        Assert.True(s.root.activeSelf);
        Assert.Equal("1920x1080", s.resolution.Text.text);
        Assert.Equal(1f, s.audio.MasterSlider.value, 3);
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));

        Tap("Cancel"); // nothing changed now: the panel closes at once
        Host.Frame(0.02f);
        Assert.False(s.prompt.activeSelf);
        Assert.False(s.root.activeSelf);
    }

    [Fact]
    public void SavedSettingsApplyAtStartAndResetToTheDefaults()
    {
        // Written to the settings save before the panel exists, so opening the panel must apply
        // them and show them.
        SettingsSave.Current.SetString(FNAFSettings.GRAPHICS_KEY + "ScreenResolution", "1280x720");
        SettingsSave.Current.SetString(FNAFSettings.GRAPHICS_KEY + "ScreenMode", "Fullscreen");
        SettingsSave.Current.SetFloat(FNAFSettings.GRAPHICS_KEY + "ScreenBrightness", 0.5f);
        SettingsSave.Current.SetFloat(FNAFSettings.AUDIO_KEY + "Music", 0.5f);
        var s = BuildSettings();
        Open(s);
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
        Assert.Equal(VolumeConversion.LinearToDecibel(0.5f), Decibels(mixer, "MusicVolume"), 3);
        Assert.Equal("1280x720", s.resolution.Text.text);
        Assert.Equal((int)FNAFSettings.ScreenModeEnum.Fullscreen, s.screenMode.index);
        Assert.Equal(0.5f, s.brightness.brightnessSlider.value, 3);

        // Reset only opens its prompt; the Select after it confirms the reset.
        Tap("Reset");
        Assert.True(s.resetPrompt.activeSelf);
        Tap("Select");
        Host.Frame(0.02f);
        Assert.False(s.root.activeSelf);
        // The defaults are 1920x1080, Borderless and brightness 0.1.
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        Assert.Equal("Borderless", SettingsSave.Current.GetString(FNAFSettings.GRAPHICS_KEY + "ScreenMode", null));
        Assert.Equal(0.1f, SettingsSave.Current.GetFloat(FNAFSettings.GRAPHICS_KEY + "ScreenBrightness", 0), 3);
        Assert.Equal(0.5f, SettingsSave.Current.GetFloat(FNAFSettings.AUDIO_KEY + "Music", 0), 3); // another tab's settings stay
    }

    [Fact]
    public void LanguageSwitchesAtOnceAndIsRevertedWhenNotSaved()
    {
        // Sets English first, so the test starts from a known language.
        Run(RenveDor.Localization.LocalizationManager.SetLanguage("English"));
        var s = BuildSettings(tab: 3);
        Open(s);
        Assert.Same(s.languageRow, s.selection.Selected);
        Assert.Equal("English", s.language.Text.text);

        Tap("Move", new Vector2(-1, 0)); // from the first language round to the last
        Assert.Equal("한국어", RenveDor.Localization.LocalizationManager.Language);
        Assert.Equal("한국어", s.language.Text.text);

        // Cancel opens the save prompt, and the second Cancel answers no, which reverts the
        // language.
        Tap("Cancel");
        Host.Frame(0.02f);
        Tap("Cancel");
        Host.Frame(0.02f);
        Assert.Equal("English", RenveDor.Localization.LocalizationManager.Language);
        Assert.Equal("English", s.language.Text.text);
    }

    // A level's essentials that the pause menu works with: the game, its save, the scene fader, the text box, the timer.
    static void Level()
    {
        // Slot 0 gets a fresh save, so GameSave.Current is set for the pause menu.
        GameLoader.CurrentSaveSlot = 0;
        GameLoader.GameSaves[0] = new GameSave("1.0");
        var oswald = new GameObject("Oswald");
        oswald.SetActive(false);
        // The GameManager gets an inactive Oswald as its player.
        var game = new GameObject("GameManager").AddComponent<GameManager>();
        Set(game, "m_oswald", oswald.AddComponent<Oswald>());
        game.enabled = false; // its level isn't built: it holds the player and the pause tag only
        // The text box sits under a Canvas and stays inactive while its animated text child and
        // its own fields are made.
        var textBox = Child<RectTransform>(new GameObject("DialogueCanvas", typeof(Canvas)), "TextBox").gameObject;
        textBox.SetActive(false);
        Child<Febucci.UI.TextAnimatorPlayer>(textBox, "Text");
        Fill(textBox.AddComponent<TextBox>());
        textBox.SetActive(true);
        SpeedrunTimer();
    }

    /// <summary>
    /// Builds a tab's button with an animator, an image, selection and pointer scripts, a Label and
    /// a Lock with an Icon. The tab's panel stays hidden until the tab is opened.
    /// </summary>
    static PauseMenu.PausePanelData Tab(GameObject menu, string name)
    {
        var button = Child<Animator>(menu, name + "Tab");
        button.gameObject.AddComponent<Image>();
        button.gameObject.AddComponent<PauseMenuButtonSelected>();
        button.gameObject.AddComponent<ButtonPointerEvent>();
        Child<RectTransform>(button.gameObject, "Label");
        Child<RectTransform>(Child<RectTransform>(button.gameObject, "Lock").gameObject, "Icon");
        var panel = Child<RectTransform>(menu, name).gameObject;
        panel.SetActive(false);
        return new PauseMenu.PausePanelData { panel = panel, panelButton = button };
    }

    // The pause menu of a level: its tabs, and the system tab's options (settings, achievements, main menu, exit).
    PauseMenu BuildPauseMenu(GameObject settings)
    {
        var go = new GameObject("PauseMenu", typeof(RectTransform));
        go.SetActive(false);
        go.AddComponent<Animator>().enabled = false;
        var menu = go.AddComponent<PauseMenu>();
        var pausePanel = Child<RectTransform>(go, "Panel").gameObject;
        pausePanel.SetActive(false);
        Set(menu, "_PausePanel", new PauseMenu.PausePanelData { panel = pausePanel });
        // Object names drop the underscores, so "_MapPanel" gives a "MapPanel" panel and a
        // "MapPanelTab" button.
        foreach (var tab in new[] { "_InventoryPanel", "_MapPanel", "_SketchPanel", "_SettingsPanel", "_LogBook", "_Questlog" })
            Set(menu, tab, Tab(pausePanel, tab.Trim('_')));
        var inventory = Child<Button>(go, "InventoryButton");
        inventory.gameObject.AddComponent<ButtonPointerEvent>();
        Set(menu, "inventoryTabButton", inventory);
        // The settings panel moves under the pause panel and keeps its local placement.
        settings.transform.SetParent(pausePanel.transform, false);
        Set(menu, "_Settings", settings.transform);
        var options = new List<RectTransform>();
        var simulators = new List<SelectUISimulator>();
        // The option order gives the indexes _SelectedAlternatePanel uses: 0 is Settings and 3 is
        // Exit.
        foreach (var option in new[] { "Settings", "Achievements", "MainMenu", "Exit" })
        {
            options.Add(Child<RectTransform>(pausePanel, option));
            simulators.Add(options[^1].gameObject.AddComponent<SelectUISimulator>());
        }
        Set(menu, "_AlternativePanels", options);
        Set(menu, "_AlternativePanelsSelectSimulator", simulators);
        // Fill makes the prompts and any other engine fields still missing, all active.
        Fill(menu);
        // Fill-made objects start active, so the three prompts are hidden here.
        foreach (var prompt in new[] { "_Achievements", "_ExitToMainMenuPrompt", "_ExitGamePrompt" })
            ((RectTransform)Get(menu, prompt)).gameObject.SetActive(false);
        go.SetActive(true);

        // The fader sits under a SceneEssentials parent, as the level's essentials do.
        var fader = new GameObject("SceneFader", typeof(RectTransform));
        fader.transform.SetParent(new GameObject("SceneEssentials").transform);
        fader.SetActive(false);
        Set(fader.AddComponent<SceneFader>(), "maskTransform", Child<Image>(fader, "Mask").rectTransform);
        fader.SetActive(true);
        return menu;
    }

    [Fact]
    public void PauseFreezesTheGameOpensTheSettingsResumesAndQuits()
    {
        Level();
        var s = BuildSettings();
        var menu = BuildPauseMenu(s.root);
        int pauses = 0, unpauses = 0;
        menu.OnPause += () => pauses++;
        menu.OnUnPause += () => unpauses++;
        Host.Frames(130, 0.02f); // the menu takes input two seconds into the level
        Assert.False(menu.PausePanelActive);

        Tap("Pause");
        Host.Frame(0.02f);
        Assert.True(menu.PausePanelActive);
        // Pausing sets the time scale to 0.
        Assert.Equal(0f, Time.timeScale);
        // Gameplay sound effects are muted: the mixer holds the decibel value of a linear 0.
        Assert.Equal(VolumeConversion.LinearToDecibel(0), Decibels(mixer, "GameplaySFXVolume"));
        Assert.True(pauses > 0);
        // The _SettingsPanel data holds the system tab, which is the tab shown on pausing.
        var systemTab = ((PauseMenu.PausePanelData)Get(menu, "_SettingsPanel")).panel;
        Assert.True(systemTab.activeSelf);
        Assert.Equal(0, Get(menu, "_SelectedAlternatePanel"));

        Host.Frames(10, 0.02f);
        // Up from option 0 wraps to 3, Exit.
        Tap("Move", new Vector2(0, 1)); // round from the first option to the last, and back
        Assert.Equal(3, Get(menu, "_SelectedAlternatePanel"));
        Host.Frames(10, 0.02f);
        // Down from Exit wraps back to 0, Settings.
        Tap("Move", new Vector2(0, -1));
        Host.Frames(10, 0.02f);
        // Selecting Settings opens the settings panel in place of the system tab.
        Tap("Select");
        Assert.True(s.root.activeSelf);
        Assert.False(systemTab.activeSelf);

        Host.Frames(25, 0.02f);
        Tap("Cancel"); // nothing changed: the settings close back to the system tab
        Host.Frame(0.02f);
        Assert.False(s.root.activeSelf);
        Assert.True(menu.PausePanelActive);

        Host.Frames(10, 0.02f);
        // A second Pause sets the time scale back to 1 at once, while the panel itself closes only
        // after its animation.
        Tap("Pause");
        Assert.Equal(1f, Time.timeScale);
        Host.Frames(25, 0.02f); // the panel's closing animation
        Assert.False(menu.PausePanelActive);
        Assert.Equal(1, unpauses);

        Tap("Pause");
        Host.Frames(10, 0.02f);
        // Up from option 0 wraps to 3, Exit, and Select then opens the exit prompt.
        Tap("Move", new Vector2(0, 1));
        Host.Frames(10, 0.02f);
        Tap("Select");
        Assert.True(((RectTransform)Get(menu, "_ExitGamePrompt")).gameObject.activeSelf);
        menu.ExitGameCall(); // the prompt's "yes"
        Host.Frame(0.02f);
        Assert.True(Application.isQuitting);
    }

    // The inventory key opens the pause menu on its inventory tab, whose loader brings in the inventory from the game's
    // prefab collection.
    [Fact]
    public void TheInventoryKeyOpensTheInventoryTabWithTheInventory()
    {
        Level();
        var menu = BuildPauseMenu(new GameObject("Settings", typeof(RectTransform)));
        // Registers the prefab under the resource path "Prefabs/Inventory".
        Host.AddResource("Prefabs/Inventory", Host.Prefab("Inventory"));
        var tab = ((PauseMenu.PausePanelData)Get(menu, "_InventoryPanel")).panel;
        // The loader is added to the inventory tab's panel.
        tab.AddComponent<InventoryLoader>();
        Host.Frames(130, 0.02f);

        Tap("ViewInventory");
        Host.Frame(0.02f);
        Assert.True(tab.activeInHierarchy);
        // Instantiated copies get "(Clone)" appended to their name, so finding this child shows
        // the prefab was instantiated under the tab.
        Assert.NotNull(tab.transform.Find("Inventory(Clone)"));
    }

    // A cutout image draws with one material, its mask's stencil test inverted, however often the UI rebuilds, and with
    // a new one once its own material changes.
    [Fact]
    public void ACutoutImageKeepsOneMaterialThatInvertsItsMasksStencil()
    {
        var cutout = new GameObject("Hole", typeof(RectTransform)).AddComponent<CutoutEffect>();
        var material = cutout.materialForRendering;
        // The repeated read must return the same instance, not a new one.
        Assert.Same(material, cutout.materialForRendering);
        // The stencil comparison is stored as a float property and must be NotEqual.
        Assert.Equal((int)CompareFunction.NotEqual, material.GetFloat("_StencilComp"));

        // Assigns a copy named "Masked"; the material used for rendering must then follow it.
        cutout.material = new Material(material) { name = "Masked" };
        Assert.Equal("Masked", cutout.materialForRendering.name);
    }

    [Fact]
    public void FinishingTheGameUnlocksWhatWasSeenInTheExtras()
    {
        GameLoader.CurrentSaveSlot = 0;
        GameLoader.GameSaves[0] = new GameSave("1.0");
        var extrasButton = new GameObject("ExtrasButton").AddComponent<ExtraMenuDataTransfer>();
        // With no game finished yet, the extras button hides itself.
        extrasButton.CheckIfGameIsCompletedBefore(); // the title shows the extras once the game has been finished
        Assert.False(extrasButton.gameObject.activeSelf);

        // Two minigames and two jumpscares can be unlocked.
        var unlocks = ScriptableObject.CreateInstance<ExtraMenuScriptableObject>();
        unlocks.minigamesEvents.AddRange(new[] { "HatMinigame", "SkeeBall" });
        unlocks.jumpscaresEvents.AddRange(new[] { "Bonnie", "Chica" });
        new GameObject("ExtraMenuManager").AddComponent<ExtraMenuManager>().EMSO = unlocks;
        // Only Bonnie's jumpscare is recorded and only HatMinigame is completed, so one of each is
        // seen.
        new GameObject("Jumpscare").AddComponent<ExtraMenuJumpScareRecord>().RecordJumpscare("Bonnie");
        GameSave.Current.EventsCompleted.Add("HatMinigame");
        // The ending passes on what was seen.
        new GameObject("Ending").AddComponent<ExtraMenuDataTransfer>().CallTransferExtraDataToPlayerPrefs();
        // A fresh button checks again, and it now shows.
        extrasButton = new GameObject("ExtrasButton").AddComponent<ExtraMenuDataTransfer>();
        extrasButton.CheckIfGameIsCompletedBefore();
        Assert.True(extrasButton.gameObject.activeSelf);

        var shown = new List<string>();
        var extras = new GameObject("Extras");
        extras.SetActive(false);
        var minigames = new List<MiniGameEvent>();
        var jumpscares = new List<JumpscareEvent>();
        foreach (var name in new[] { "HatMinigame", "SkeeBall", "Bonnie", "Chica" })
        {
            var success = new UnityEngine.Events.UnityEvent();
            var fail = new UnityEngine.Events.UnityEvent();
            // Each entry logs its name when it shows and "locked " plus its name when it does not.
            success.AddListener(() => shown.Add(name));
            fail.AddListener(() => shown.Add("locked " + name));
            // Names ending in "Minigame", and SkeeBall, go to the minigame checker; Bonnie and
            // Chica go to the jumpscare checker.
            if (name.EndsWith("Minigame") || name == "SkeeBall")
                minigames.Add(new MiniGameEvent { identifier = name, onEventSuccess = success, onEventFail = fail });
            else
                jumpscares.Add(new JumpscareEvent { identifier = name, title = name + "!", spriteSheet = name.ToLower() + "_jumpscare", onEventSuccess = success, onEventFail = fail });
        }
        Set(extras.AddComponent<ExtrasMiniGameChecker>(), "miniGameEvents", minigames);
        var checker = Fill(extras.AddComponent<ExtrasJumpscareChecker>());
        Set(checker, "jumpscareEvents", jumpscares);
        var player = Child<VFXPlayer>(extras, "Player");
        Set(checker, "VFXPlayer", player);
        extras.SetActive(true);
        Host.Frame(0.02f);

        // Seen entries show and unseen ones are locked.
        Assert.Equal(new[] { "HatMinigame", "locked SkeeBall", "Bonnie", "locked Chica" }, shown);
        // The viewer plays the sprite sheet and title of Bonnie, the one jumpscare seen.
        Assert.Equal("bonnie_jumpscare", player.Action);
        Assert.Equal("Bonnie!", ((TMPro.TextMeshProUGUI)Get(checker, "jumpscareTitle")).text);
    }

    // The extras' item gallery: a slot for each item of the item database, those met in a finished game showing
    // their icon and the others locked; picking a slot shows that item's name.
    [Fact]
    public void TheExtrasItemGalleryShowsTheItemsMetInAFinishedGame()
    {
        GameLoader.CurrentSaveSlot = 0;
        GameLoader.GameSaves[0] = new GameSave("1.0");
        // Only the Flashlight is owned, with a count of 1.
        GameSave.Current.SetOwnedItem("Flashlight", 1);
        new GameObject("ExtraMenuManager").AddComponent<ExtraMenuManager>().EMSO = ScriptableObject.CreateInstance<ExtraMenuScriptableObject>();
        // The transfer passes the owned items on to the extras.
        new GameObject("Ending").AddComponent<ExtraMenuDataTransfer>().CallTransferExtraDataToPlayerPrefs();

        // Needed so the selection below can be set and read back.
        var events = new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        var gallery = new GameObject("Items");
        gallery.SetActive(false);
        var template = new GameObject("Slot");
        template.SetActive(false);
        // Child 0 of each slot is the Icon and child 1 is the Locked marker; the asserts index
        // them in that order.
        new GameObject("Icon").AddComponent<Image>().transform.SetParent(template.transform);
        new GameObject("Locked").transform.SetParent(template.transform);
        var picture = new GameObject("Picture").AddComponent<Image>();
        new GameObject("Unknown").transform.SetParent(picture.transform);
        var section = gallery.AddComponent<ExtrasInventorySection>();
        Set(section, "database", ItemIconDatabase.Instance);
        Set(section, "slotTemplate", template);
        Set(section, "slotParent", gallery);
        Set(section, "defaultIconImage", new Sprite());
        Set(section, "itemName", new GameObject("Name").AddComponent<TMPro.TextMeshProUGUI>());
        Set(section, "itemDescription", new GameObject("Description").AddComponent<TMPro.TextMeshProUGUI>());
        Set(section, "itemImage", picture);
        gallery.SetActive(true);
        Host.Frame(0.02f);

        var slots = new List<Transform>();
        foreach (Transform slot in gallery.transform) slots.Add(slot);
        // One slot per database name, in the database's order, each named after its item.
        Assert.Equal(ItemIconDatabase.Instance.GetSpriteNames, slots.ConvertAll(slot => slot.name));
        Transform flashlight = slots.Find(slot => slot.name == "Flashlight"), battery = slots.Find(slot => slot.name == "Battery");
        Assert.True(flashlight.GetChild(0).gameObject.activeSelf);
        // The battery was never owned, so its Locked marker shows.
        Assert.True(battery.GetChild(1).gameObject.activeSelf);
        // Selects the slot through the event system; UpdateItemViewer then shows its name.
        events.SetSelectedGameObject(flashlight.gameObject);
        section.UpdateItemViewer();
        Assert.Equal("Flashlight", ((TMPro.TextMeshProUGUI)Get(section, "itemName")).text);
    }

    /// <summary>
    /// Nests the item in a Box under a button named name + "Row", so springBonnieAggression ends up
    /// at springBonnieAggressionRow/Box/springBonnieAggression.
    /// </summary>
    static T RowItem<T>(GameObject panel, string name) where T : Component
    {
        var row = Child<Button>(panel, name + "Row").gameObject;
        return Child<T>(Child<RectTransform>(row, "Box").gameObject, name);
    }

    // The difficulty screen of a new game, before the post-game difficulties are unlocked.
    CustomDifficultyUI BuildDifficultyScreen(out GameObject prompt)
    {
        var root = new GameObject("Difficulty", typeof(RectTransform));
        root.SetActive(false);
        var selection = Fill(root.AddComponent<SelectionManager>());
        var ui = root.AddComponent<CustomDifficultyUI>();
        var simple = Child<RectTransform>(root, "DifficultyPanel").gameObject;
        var advanced = Child<RectTransform>(root, "AdvancedPanel").gameObject;
        advanced.SetActive(false);
        var names = new[] { "Creepy", "Frightening", "Terrifying", "Nightmare" };
        var buttons = new List<Button>();
        var presets = new List<CustomDifficultySettingScriptableObject>();
        for (int i = 0; i < 4; i++)
        {
            // A copy per iteration, because a for loop shares one i; each listener would otherwise
            // read 4.
            int index = i;
            buttons.Add(Child<Button>(simple, names[i]));
            Fill(buttons[i].gameObject.AddComponent<ExplicitSelectEvents>());
            ((UnityEngine.Events.UnityEvent)Get(buttons[i].GetComponent<ExplicitSelectEvents>(), "onSelected")).AddListener(() => ui.ChangePickedDifficulty(index));
            presets.Add(ScriptableObject.CreateInstance<CustomDifficultySettingScriptableObject>());
            presets[i].customDifficulty = (GameSave.CustomDifficulties)i;
            // Aggression is 2, 5, 8, 11 for presets 0 to 3.
            presets[i].springBonnieAggression = 2 + 3 * i;
            // Minigame difficulty is 1, 2, 3, 3.
            presets[i].minigameDifficulty = Math.Min(3, 1 + i);
            // Hiding spots are the first 4 − i: four for Creepy, three for Frightening.
            presets[i].availableHidingSpots = new[] { "Lockers_1", "Lockers_2", "Vents_1", "Vents_2" }[..(4 - i)];
            // Noise makers are the first 3 − i, so Nightmare has none.
            presets[i].availableNoiseMakers = new[] { "Office_1", "Office_2", "Fuse_1" }[..(3 - i)];
        }
        // The screen starts on Creepy.
        selection.Selected = buttons[0];
        Set(ui, "selectionManager", selection);
        Set(ui, "difficultyPanel", simple);
        Set(ui, "advancedPanel", advanced);
        Set(ui, "difficultyButtons", buttons);
        Set(ui, "customDifficultySettings", presets.ToArray());
        foreach (var slider in new[] { "springBonnieAggression", "chicaAggression", "purpleBonnieChance", "freddyChance" })
        {
            var item = RowItem<Slider>(advanced, slider);
            // Each slider runs from 0 to 10 in whole steps.
            item.maxValue = 10;
            item.wholeNumbers = true;
            Set(ui, slider, item);
        }
        foreach (var text in new[] { "hidingMinigameDifficultyText", "frequentCheckpointsText", "batteryQualityText", "permaDeathText", "noiseMakerBreakableText", "hidingSpotsText", "noiseMakersText" })
            Set(ui, text, RowItem<TMPro.TextMeshProUGUI>(advanced, text));
        var header = Child<RectTransform>(root, "Header").gameObject;
        Set(ui, "difficultyButton", Child<Button>(header, "DifficultyTab"));
        Set(ui, "advancedButton", Child<Button>(header, "AdvancedTab"));
        Set(ui, "startButton", Child<Button>(root, "Start"));
        // true includes buttons under the inactive advanced panel, so every button gets an
        // Animator.
        foreach (var button in root.GetComponentsInChildren<Button>(true)) button.gameObject.AddComponent<Animator>();
        Set(ui, "hideAndNoisePanels", new List<GameObject>());
        Set(ui, "customDifficultyTexts", new List<CustomDifficultyUI.CustomDifficultyText>());
        Fill(ui);
        // The prompt is one of the objects Fill made; it starts hidden.
        prompt = (GameObject)Get(ui, "confirmationPrompt");
        prompt.SetActive(false);
        root.SetActive(true);
        return ui;
    }

    [Fact]
    public void PickedDifficultyIsConfirmedIntoTheNewGamesSave()
    {
        Host.SetScenes(null, "ScreenTitle");
        // Slot 3 gets a fresh save; the confirmed difficulty is written into slot 3's file.
        GameLoader.CurrentSaveSlot = 3;
        GameLoader.GameSaves[3] = new GameSave("1.0");
        var ui = BuildDifficultyScreen(out var prompt);
        Host.Frames(20, 0.02f);

        Tap("TabNext"); // the advanced settings are a post-game unlock
        Assert.False(((GameObject)Get(ui, "advancedPanel")).activeSelf);
        Host.Frames(10, 0.02f);
        // One step down moves from Creepy to Frightening, preset 1.
        Tap("Move", new Vector2(0, -1));
        Host.Frames(10, 0.02f);
        // Select opens the prompt, Cancel closes it without confirming, and the next two Selects
        // open it again and confirm it.
        Tap("Select");
        Assert.True(prompt.activeSelf);
        Host.Frames(10, 0.02f);
        Tap("Cancel");
        Assert.False(prompt.activeSelf);
        Host.Frames(10, 0.02f);
        Tap("Select");
        Host.Frames(10, 0.02f);
        Tap("Select");

        var saved = GameLoader.FromJson<GameSave>(System.IO.File.ReadAllText(System.IO.Path.Combine(DataPath, "GameSave_3.json")));
        // Preset 1 gives an aggression of 2 + 3·1 = 5.
        Assert.Equal(5, saved.Difficulty_SpringBonnieAggression); // the Frightening preset
        // min(3, 1 + 1) = 2.
        Assert.Equal(2, saved.Difficulty_HidingMinigames);
        Assert.False(saved.Difficulty_GoodBattery);
        Assert.Equal(new[] { "Lockers_1", "Lockers_2", "Vents_1" }, saved.Difficulty_AvailableHidingSpots); // "High": as many as Frightening has
        Assert.Equal(GameSave.CustomDifficulties.Frightening, saved.Difficulty_Level); // 5·3 + 2·5 + 15 + 13·2 + 19 − 3·2 − 2 = 77

        Host.Frames(10, 0.02f);
        Tap("Cancel"); // done: the screen takes no more input
        Host.Frame(0.02f);
        // Cancel after confirming loads no scene, so the active scene stays "Untitled".
        Assert.Equal("Untitled", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AccessibilityOptionsAreSavedAndResetToTheDefaults()
    {
        var s = BuildSettings(tab: 3);
        // The accessibility content is the language row's parent.
        var access = s.languageRow.transform.parent.gameObject;
        var a = s.accessibility;
        // Speech toggles on either arrow, volume goes down on left and up on right, and world
        // noise toggles on either arrow.
        var speech = Row(access, "SpeakDialogue", a.ToggleTTSDialogue, a.ToggleTTSDialogue);
        var volume = Row(access, "SpeechVolume", a.DecreaseTTSVolume, a.IncreaseTTSVolume);
        var noise = Row(access, "WorldNoise", a.ToggleWorldNoise, a.ToggleWorldNoise);
        Chain(s.languageRow, speech, volume, noise);
        int saves = 0;
        Action saved = () => saves++;
        AccessibilityHandler.OnSettingsSaved += saved;
        Open(s);

        // Steps down the ring language, speech, volume, noise, pressing right, left, right in
        // turn. Speech turns On, volume drops by one 0.0435 step from 1, and world noise turns on.
        foreach (float x in new[] { 1f, -1f, 1f })
        {
            Tap("Move", new Vector2(0, -1));
            Tap("Move", new Vector2(x, 0));
        }
        Assert.Equal("On", ((TMPro.TextMeshProUGUI)Get(a, "_TTSDialogueText")).text);
        Assert.Equal(VolumeConversion.LinearToDecibel(1 - 0.0435f), Decibels(mixer, "SGSVolume"), 3);
        // Cancel brings up the save prompt, and Select answers yes.
        Tap("Cancel");
        Host.Frame(0.02f);
        Tap("Select");
        Assert.Equal(1, SettingsSave.Current.GetInt(AccessibilityHandler.TTS_DIALOGUE_KEY, 0));
        Assert.Equal(1 - 0.0435f, SettingsSave.Current.GetFloat(AccessibilityHandler.TTS_VOLUME_KEY, 0), 3);
        Assert.Equal(1, SettingsSave.Current.GetInt("WorldNoiseIndicator", 0));
        Assert.False(s.root.activeSelf);

        // Reopens the panel; Reset and Select put back the defaults: speech off, volume 1, world
        // noise 0.
        Open(s);
        Tap("Reset");
        Tap("Select");
        AccessibilityHandler.OnSettingsSaved -= saved;
        Assert.Equal(0, SettingsSave.Current.GetInt(AccessibilityHandler.TTS_DIALOGUE_KEY, 1));
        Assert.Equal(1f, SettingsSave.Current.GetFloat(AccessibilityHandler.TTS_VOLUME_KEY, 0), 3);
        Assert.Equal(0, SettingsSave.Current.GetInt("WorldNoiseIndicator", 1));
        Assert.Equal("Off", ((TMPro.TextMeshProUGUI)Get(a, "_TTSDialogueText")).text);
        // Both the confirm and the reset save fire the event, so it fires at least twice.
        Assert.True(saves >= 2);
    }

    [Fact]
    public void TheQTEModeChosenIsSavedAndRestoredAndThePanelCloses()
    {
        var s = BuildSettings(tab: 3);
        Open(s);
        // true finds the QTE row even when it is inactive.
        var qte = s.root.GetComponentInChildren<QTEMode>(true);
        // Changes the QTE mode, leaving an unsaved change for the Cancel to prompt about.
        qte.QTEModeChange();
        Assert.True(qte.gameObject.activeSelf);
        Tap("Cancel");
        Host.Frame(0.02f);
        Assert.True(s.prompt.activeSelf);
        Tap("Select");
        Host.Frame(0.02f);
        Assert.False(s.prompt.activeSelf);
        Assert.False(s.root.activeSelf);
        Assert.Equal(1, SettingsSave.Current.GetInt(QTEModeLoader.QTEMode, 0));
        // Clears the mode in memory and then loads it back from the save, which must restore
        // single-press mode.
        QTEModeLoader.Instance.SetSinglePressMode(false);
        QTEModeLoader.Instance.LoadQTEMode();
        Assert.True(QTEModeLoader.Instance.IsSinglePressMode());
    }

    [Fact]
    public void CancelBacksOutOfTheJumpscareViewerThenLeavesTheExtras()
    {
        var root = new GameObject("Extras", typeof(RectTransform));
        root.SetActive(false);
        var selection = Fill(Child<SelectionManager>(root, "Selection"));
        var extras = root.AddComponent<ExtrasPanel>();
        Set(extras, "selectionManager", selection);
        // Fill makes the jumpscare panel, the jumpscare tab button, the pointer blocker and the
        // back event.
        Fill(extras);
        var viewer = Child<Button>((GameObject)Get(extras, "jumpscarePanel"), "Arrows");
        var jumpscareTab = (Button)Get(extras, "jumpscareButton");
        // Two items chained link up and down to each other. A selection that stays on the viewer
        // after a vertical move is therefore held there by the panel, not by missing links.
        Chain(viewer, jumpscareTab);
        selection.Selected = viewer;
        ((GameObject)Get(extras, "pointerBlocker")).SetActive(false); // the player is in the jumpscare viewer
        int backs = 0;
        ((UnityEngine.Events.UnityEvent)Get(extras, "OnBackEvent")).AddListener(() => backs++);
        root.SetActive(true);
        Host.Frames(20, 0.02f);

        Tap("Move", new Vector2(0, 1)); // no way up or down out of the viewer
        Assert.Same(viewer, selection.Selected);
        // The first Cancel leaves the viewer for its tab and turns the pointer blocker back on;
        // the second closes the extras.
        Tap("Cancel");
        Assert.Same(jumpscareTab, selection.Selected);
        Assert.True(((GameObject)Get(extras, "pointerBlocker")).activeSelf);
        Assert.True(root.activeSelf);
        Tap("Cancel");
        Assert.False(root.activeSelf);
        Assert.False(((GameObject)Get(extras, "jumpscarePanel")).activeSelf);
        // Each Cancel raises the back event once.
        Assert.Equal(2, backs);
    }

    [Fact]
    public void SettingRowsWrapAroundAndBadValuesFallBack()
    {
        var s = BuildSettings();
        Open(s);
        // 1280x720 is the first entry, so stepping down wraps to the last, 3840x2160.
        s.resolution.Text.text = "1280x720";
        s.resolution.ChangeResolutionDown();
        Assert.Equal("3840x2160", s.resolution.Text.text);
        s.resolution.Text.text = "800x600"; // not in the list: up goes to the first
        s.resolution.ChangeResolutionUp();
        Assert.Equal("1280x720", s.resolution.Text.text);
        // Left from Fullscreen gives Windowed, the mode before it.
        s.screenMode.index = (int)FNAFSettings.ScreenModeEnum.Fullscreen;
        s.screenMode.Previous();
        Assert.Equal("Windowed", s.screenMode.Text.text);

        var table = Resources.Load<RenveDor.Localization.LocalizationTable>("Localization"); // a translation for the shipped language
        // Adds the key to the table's second language, the one the switch below selects.
        table.languages[1].entries.Add(new RenveDor.Localization.LocalizationTable.Entry { key = "Fullscreen", value = "フルスクリーン" });
        Run(RenveDor.Localization.LocalizationManager.SetLanguage("日本語"));
        SettingsSave.Current.SetString(FNAFSettings.GRAPHICS_KEY + "ScreenMode", "Fullscreen");
        s.screenMode.Initialize(); // the saved mode, shown in the player's language
        Assert.Equal("フルスクリーン", s.screenMode.Text.text);
        Assert.Equal((int)FNAFSettings.ScreenModeEnum.Fullscreen, s.screenMode.index);
        // Switching back updates the shown text without calling Initialize again.
        Run(RenveDor.Localization.LocalizationManager.SetLanguage("English"));
        Assert.Equal("Fullscreen", s.screenMode.Text.text);

        // Starts from 1280x720 windowed. The unreadable saved value "big" must make
        // FNAFSettings.Run fall back to 1920x1080.
        Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
        SettingsSave.Current.SetString(FNAFSettings.GRAPHICS_KEY + "ScreenResolution", "big");
        FNAFSettings.Run();
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));

        var difficulty = Fill(new GameObject("Difficulty", typeof(RectTransform)).AddComponent<DifficultyHandler>());
        difficulty.Initialize();
        // Down from the starting difficulty wraps to Nightmare, which saves as Hard.
        difficulty.ChangeDifficultyDown();
        Assert.Equal("Nightmare", ((TMPro.TMP_Text)Get(difficulty, "Text")).text);
        difficulty.SaveSettings();
        Assert.Equal(AdventureDifficulty.Hard, FNAFSettings.CurrentDifficulty());
        // Up from there wraps to Normal.
        difficulty.ChangeDifficultyUp();
        Assert.Equal("Normal", ((TMPro.TMP_Text)Get(difficulty, "Text")).text);
        // 7 is outside the enum, so it is rejected and the stored Hard stays.
        Assert.False(FNAFSettings.TrySetDifficulty((AdventureDifficulty)7));
        Assert.Equal(AdventureDifficulty.Hard, FNAFSettings.CurrentDifficulty());
    }

    [Fact]
    public void NewGameStartsAFreshGameInTheFirstLevel()
    {
        Host.SetScenes(null, "ScreenTitle", "PIZ_Episode1_MainScene");
        var title = BuildTitle();
        Host.Frames(3, 0.02f);
        Tap("Select"); // nothing before the title is ready, past its press-any-key splash
        // No save exists yet, so the early Select did nothing.
        Assert.Null(GameSave.Current);
        title.screen.SetReady();
        Assert.Same(title.newGame, title.selection.Selected);

        // Select on NewGame creates a save on Creepy.
        Tap("Select");
        Assert.NotNull(GameSave.Current);
        Assert.Equal(GameSave.GameDifficulties.Creepy, GameSave.Current.DifficultyLevel);
        // 110 frames, 2.2 seconds, for the fade and the scene load.
        Host.Frames(110, 0.02f);
        Assert.Equal("PIZ_Episode1_MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // The extras' minigame button starts the pizzeria's extra night, the last level of the shipped list, on a save
    // slot of its own.
    [Fact]
    public void TheExtrasMinigameStartsItsNightOnItsOwnSaveSlot()
    {
        Host.SetScenes(null, "ScreenTitle", "PIZ_Night99_MainScene");
        new GameObject("MinigameButton").AddComponent<GameManagerCommands>();
        GameManagerCommands.GoToMinigame();
        Host.Frames(60, 0.02f);
        Assert.Equal("PIZ_Night99_MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Slot 99, level 12 and Creepy difficulty.
        Assert.Equal((99, 12, GameSave.GameDifficulties.Creepy), ((int)GameLoader.CurrentSaveSlot, GameSave.Current.LevelID, GameSave.Current.DifficultyLevel));
    }

    // The logbook heads its page with the saved level's night: the prologue's two episodes count as the first night,
    // later levels by their own number (level 5 of the shipped list is PIZ_Night2).
    [Fact]
    public void TheLogbookShowsTheNightOfTheSavedLevel()
    {
        GameLoader.CurrentSaveSlot = 0;
        // Level 1 is one of the prologue's episodes, so the night shown is "1".
        GameLoader.GameSaves[0] = new GameSave("1.0") { LevelID = 1 };
        var page = new GameObject("Logbook", typeof(RectTransform));
        page.SetActive(false);
        var logbook = Fill(page.AddComponent<Logbook>());
        Set(logbook, "templateBox", Fill(Child<LogbookBox>(page, "Box")));
        Set(logbook, "selectionManager", page.AddComponent<SelectionManager>());
        Set(logbook, "dayNightDivider", Child<RectTransform>(page, "Divider"));
        var night = (TMPro.TMP_Text)Get(logbook, "dayNumberText");
        page.SetActive(true);
        Assert.Equal("1", night.text);

        // Deactivating and reactivating reruns the page's enable-time code with the new level.
        page.SetActive(false);
        GameSave.Current.LevelID = 5;
        page.SetActive(true);
        Assert.Equal("2", night.text);
    }

    [Fact]
    public void NavigationMovesTheSelectionAndRepeatsWhileHeld()
    {
        var title = BuildTitle();
        Host.Frames(20, 0.02f); // past the first confirmation prompt's lock on navigation
        var highlight = (RectTransform)Get(title.screen, "HighlightImage");
        // Exit is moved, so the highlight can be seen to follow it.
        title.exit.transform.position = new Vector3(0, -300, 0);

        // Up from NewGame wraps to Exit right on the press.
        Press("UINavigation", new Vector2(0, 1));
        Assert.Same(title.exit, title.selection.Selected);
        Assert.Equal(new Vector3(0, -300, 0), highlight.position);
        // 30 frames are 0.6 seconds: the first repeat at 0.5 seconds moves the selection up to
        // Credits.
        Host.Frames(30, 0.02f); // held past half a second: one more step each tenth
        Assert.Same(title.credits, title.selection.Selected);
        // Five more frames, 0.1 seconds, give the next repeat: Continue.
        Host.Frames(5, 0.02f);
        Assert.Same(title.continueGame, title.selection.Selected);
        Release("UINavigation");
        // Once released, the selection stops moving.
        Host.Frames(20, 0.02f);
        Assert.Same(title.continueGame, title.selection.Selected);

        // Down from Continue would reach Credits; with Credits disabled, the selection stays put
        // and does not skip ahead to Exit.
        title.credits.interactable = false; // a button that can't be used isn't selected
        Tap("UINavigation", new Vector2(0, -1));
        Assert.Same(title.continueGame, title.selection.Selected);
        title.selection.Selected.transform.parent.gameObject.SetActive(false); // the menu is hidden: input is eaten
        title.credits.interactable = true;
        Tap("UINavigation", new Vector2(0, -1));
        Assert.Same(title.continueGame, title.selection.Selected);
    }

    [Fact]
    public void ContinueLoadsTheSavedGameOnlyWhenThereIsOne()
    {
        Host.SetScenes(null, "ScreenTitle", "PIZ_Episode2_MainScene");
        SpeedrunTimer();
        // Slot 1 has no save yet.
        GameLoader.CurrentSaveSlot = 1;
        var title = BuildTitle();
        Host.Frames(3, 0.02f);
        title.screen.SetReady();
        title.selection.Select(title.continueGame);

        Tap("Select"); // no save yet: nothing happens, and the button can be pressed again
        Host.Frames(110, 0.02f);
        Assert.Equal("Untitled", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        GameLoader.GameSaves[1] = new GameSave("1.0") { LevelID = 1 };
        // Writes slot 1's save, so the second Select finds it.
        GameLoader.SaveGame(true);
        Tap("Select");
        Host.Frames(110, 0.02f);
        Assert.Equal("PIZ_Episode2_MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Continuing sets the flag GameSaveHandler reads.
        Assert.True(GameSaveHandler.ConsumeGameSaveHandler);
    }

    [Fact]
    public void CreditsFadeOutToTheCreditsSceneOnce()
    {
        Host.SetScenes(null, "ScreenTitle", "CreditsScene");
        var title = BuildTitle();
        // The title's canvas group starts at alpha 0, and the fade is read from it.
        var fade = title.screen.gameObject.AddComponent<CanvasGroup>();
        fade.alpha = 0;
        Set(title.screen, "CanvasGroup", fade);
        Host.Frames(3, 0.02f);
        title.screen.SetReady();
        title.selection.Select(title.credits);

        int loads = 0;
        UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> loaded = (s, m) => loads++;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += loaded;
        Tap("Select");
        Host.Frames(25, 0.02f);
        // After 25 frames, 0.5 seconds, the fade is near its midpoint.
        Assert.InRange(fade.alpha, 0.4f, 0.6f);
        Tap("Select"); // a second press while leaving does nothing
        Host.Frames(60, 0.02f);
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= loaded;
        Assert.Equal("CreditsScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // The credits scene is loaded once.
        Assert.Equal(1, loads);
    }

    [Fact]
    public void ExitQuitsTheGameAfterClearingTheCinematicFlag()
    {
        var title = BuildTitle();
        // The flag is set, so Exit's clearing of it can be checked.
        GlobalSave.Current.SetInt("Cinematic", 1);
        Host.Frames(3, 0.02f);
        title.screen.SetReady();
        title.selection.Select(title.exit);

        Tap("Select");
        Assert.False(GlobalSave.Current.HasKey("Cinematic"));
        Host.Frames(15, 0.02f);
        // After 15 frames, 0.3 seconds, GameInput is gone but the game has not quit yet.
        Assert.Null(GameInput.Instance);
        Assert.False(Application.isQuitting);
        // By 55 frames, 1.1 seconds in all, the game has quit.
        Host.Frames(40, 0.02f);
        Assert.True(Application.isQuitting);
    }
}
