// The start of the game. In Unity the engine loads the first scene (the splash), builds its objects from the scene
// file and runs the frame loop. Scenes are not written here, so this program does the host's part and no more: it
// builds each scene's objects with the game's real classes when the scene loads, sets their fields as the scene
// would, runs the stand-in's frame loop, and presses one key when the title screen waits for any key.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public const string SplashScene = "ScreenSplash";
    public const string TitleScene = "ScreenTitle";
    const float FrameTime = 1f / 60f;

    static InputActionAsset inputActions;

    // Runs the game from the splash until the title menu is ready; false if it isn't within a minute.
    public static bool Run(Action<string> log)
    {
        Host.SetScenes(BuildScene, SplashScene, TitleScene);
        SceneManager.sceneLoaded += (scene, mode) => log($"[host] scene {scene.name} loaded");
        MakeAssets();
        SceneManager.LoadScene(SplashScene);

        bool pressed = false;
        float titleLoadedAt = -1f;
        for (int frame = 0; frame < 60 * 60; frame++)
        {
            Host.Frame(FrameTime);
            var title = TitleScreen.Instance;
            if (!title) continue;
            if (titleLoadedAt < 0f) titleLoadedAt = Time.time;

            // The title shows its "press any key" splash: a player presses Enter once it has come up.
            if (!pressed && title.OnSplash && Time.time - titleLoadedAt > 3f)
            {
                log("[host] the player presses Enter");
                var select = inputActions.FindAction(GameInput.KeyMap.Select.ToString());
                InputHost.Press(select);
                Host.Frame(FrameTime);
                InputHost.Release(select);
                pressed = true;
            }
            if (title.IsReady && SelectionManager.Instance && SelectionManager.Instance.FirstFrameHasPassed)
            {
                log($"[host] title menu ready, \"{SelectionManager.Instance.Selected.name}\" selected");
                return true;
            }
        }
        return false;
    }

    public static int Main()
    {
        Host.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "game-example"));
        return Run(Console.WriteLine) ? 0 : 1;
    }

    // Assets that the scenes reference: the input actions and the audio mixer's music source.
    // Art and sound are blank placeholders.
    static void MakeAssets()
    {
        inputActions = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = inputActions.AddActionMap("Player");
        foreach (GameInput.KeyMap key in Enum.GetValues(typeof(GameInput.KeyMap)))
        {
            bool button = key != GameInput.KeyMap.Move && key != GameInput.KeyMap.UINavigation && key != GameInput.KeyMap.MousePosition;
            map.AddAction(key.ToString(), button ? InputActionType.Button : InputActionType.Value);
        }
        map.FindAction("Select").AddBinding("<Keyboard>/enter", groups: "KeyboardMouse");
        map.FindAction("Cancel").AddBinding("<Keyboard>/escape", groups: "KeyboardMouse");
        map.FindAction("Pause").AddBinding("<Keyboard>/escape", groups: "KeyboardMouse");
        map.FindAction("Console").AddBinding("<Keyboard>/backquote", groups: "KeyboardMouse");
        map.FindAction("UINavigation").AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow")
            .With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");

        // The mixer and its groups, and the sound database, ship with the game's data; the music source is a prefab of the scene's.
        Wire.Set(AudioMixerReferenceScript.Instance, "MusicPrefab", Host.Prefab("Music", typeof(AudioSource)));
    }

    static AudioClip Clip(string name, float length)
    {
        var clip = new AudioClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }

    // What SceneManager loads: every scene holds the game's essentials (the input, the event system, the audio manager
    // and the developer console's window), then its own objects.
    static void BuildScene(Scene scene)
    {
        var essentials = new GameObject("SceneEssentials");
        var input = new GameObject("GameInput");
        input.SetActive(false);
        input.transform.SetParent(essentials.transform);
        input.AddComponent<PlayerInput>().actions = inputActions;
        input.AddComponent<GameInput>();
        input.SetActive(true);
        new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(essentials.transform);
        new GameObject("AudioManager", typeof(AudioManager)).transform.SetParent(essentials.transform);

        // The developer console's window: its input field shows on the Console key.
        var console = new GameObject("NoxConsole", typeof(RectTransform), typeof(Canvas));
        console.SetActive(false);
        console.transform.SetParent(essentials.transform);
        var field = new GameObject("Input", typeof(RectTransform)).AddComponent<TMPro.TMP_InputField>();
        field.transform.SetParent(console.transform);
        field.gameObject.SetActive(false);
        Wire.Set(console.AddComponent<NoxConsoleWindow>(), "inputField", field);
        console.SetActive(true);

        if (scene.name == SplashScene) BuildSplash();
        else if (scene.name == TitleScene) BuildTitle();
    }

    // The splash: the studio's logo animation, whose events play the logo's sound and end the splash, which then
    // goes to the title screen.
    static void BuildSplash()
    {
        const string logo = "BRANELOR Logo";
        var clip = new AnimationClip();
        clip.name = logo;
        clip.length = 3f;
        clip.AddEvent(new AnimationEvent { functionName = nameof(SplashScreen.PlayBRANELORLogoAudio), time = 0.5f });
        clip.AddEvent(new AnimationEvent { functionName = nameof(SplashScreen.Ending), time = 3f });
        var controller = new RuntimeAnimatorController();
        controller.animationClips = new[] { clip };

        var go = new GameObject("Splash");
        go.SetActive(false);
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        var logoAudio = go.AddComponent<MixedAudioPlayer>();
        logoAudio.mixedAudio = new MixedAudioClip { Clip = Clip("Logo Reveal", 2f) };
        var splash = go.AddComponent<SplashScreen>();
        splash.Animator = animator;
        splash.Animations = new System.Collections.Generic.List<string> { logo };
        Wire.Set(splash, "BRANELORLogoReveal", logoAudio);
        var gotoScene = go.AddComponent<GotoScene>();
        splash.OnEnd.AddListener(() => gotoScene.LoadScene(TitleScene));
        go.SetActive(true);
    }

    // The title screen: its "press any key" splash over the menu (New Game, Continue, Credits, Exit), the
    // selection manager that moves between the buttons, and the highlight that follows the selection. Any key
    // plays the menu's appearing animation, whose last event makes the title ready for the menu's input.
    static void BuildTitle()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
        canvas.SetActive(false);
        var idle = new AnimationClip { name = "Title Idle", length = 1f };
        var appear = new AnimationClip { name = "Title Menu Appear", length = 1f };
        appear.AddEvent(new AnimationEvent { functionName = nameof(TitleScreen.SetReady), time = 1f });
        var animator = canvas.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { idle, appear } };
        var pressAnyKey = new GameObject("Press Any Key", typeof(RectTransform));
        pressAnyKey.transform.SetParent(canvas.transform);
        var menu = new GameObject("Menu", typeof(RectTransform));
        menu.transform.SetParent(canvas.transform);
        menu.SetActive(false);
        var highlight = new GameObject("Highlight", typeof(RectTransform));
        highlight.transform.SetParent(menu.transform);

        var title = canvas.AddComponent<TitleScreen>();
        var selection = menu.AddComponent<SelectionManager>();
        var buttons = new[] { "New Game", "Continue", "Credits", "Exit" };
        var actions = new UnityEngine.Events.UnityAction[] { title.OnNewGame, title.OnContinue, title.OnCredit, title.OnExit };
        Button previous = null;
        for (int i = 0; i < buttons.Length; i++)
        {
            var button = new GameObject(buttons[i], typeof(RectTransform), typeof(Image)).AddComponent<Button>();
            button.transform.SetParent(menu.transform);
            button.transform.localPosition = new Vector3(0f, -60f * i, 0f);
            button.onClick.AddListener(actions[i]);
            if (previous != null)
            {
                var up = button.navigation;
                up.mode = Navigation.Mode.Explicit;
                up.selectOnUp = previous;
                button.navigation = up;
                var down = previous.navigation;
                down.mode = Navigation.Mode.Explicit;
                down.selectOnDown = button;
                previous.navigation = down;
            }
            if (i == 0) selection.Selected = button;
            previous = button;
        }
        selection.OnSelectionChanged.AddListener(title.OnSelectableChanged);

        Wire.Set(title, "selectionManager", selection);
        Wire.Set(title, "HighlightImage", highlight.GetComponent<RectTransform>());
        Wire.Set(title, "CanvasGroup", canvas.GetComponent<CanvasGroup>());
        Wire.Set(title, "ActiveSplash", pressAnyKey);
        var onAnyKey = new UnityEngine.Events.UnityEvent();
        onAnyKey.AddListener(() => pressAnyKey.SetActive(false));
        onAnyKey.AddListener(() => menu.SetActive(true));
        onAnyKey.AddListener(() => animator.Play(appear.name));
        Wire.Set(title, "OnAnyKey", onAnyKey);
        canvas.SetActive(true);
    }
}

// Sets a serialized field as the scene file would.
static class Wire
{
    public static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f == null) continue;
            f.SetValue(target, value);
            return;
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
