/*
 * These tests build a real InputActionAsset on a PlayerInput with a GameInput beside it, then play
 * presses through InputHost. Listeners are InputEvents objects whose priority and consumption
 * decide which of them get an action. The sprite converters and the ControlHandler are checked to
 * switch with the binding path of the last press. The rebind test saves through RebindSaveLoad and
 * GameLoader, resets the host, and loads into a fresh asset.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Samples.RebindUI;
using Xunit;

// The input layer: GameInput hands the PlayerInput's actions to the game's listeners by priority, the icons follow
// the control scheme of the device last used, and rebound keys are kept in the settings.
public class GameInputTests : GameTest
{
    // The game's input object: a PlayerInput with the named actions, each on a key and a gamepad button.
    internal static InputActionAsset MakeGameInput(params (string action, string key, string button)[] actions)
    {
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = asset.AddActionMap("Player");
        foreach (var (name, key, button) in actions)
        {
            var action = map.AddAction(name, InputActionType.Button);
            // Each action has a keyboard binding in the KeyboardMouse group and a gamepad binding
            // in the Gamepad group. The display-string checks ask for those same group names.
            action.AddBinding("<Keyboard>/" + key, groups: "KeyboardMouse");
            action.AddBinding("<Gamepad>/" + button, groups: "Gamepad");
        }
        var go = new GameObject("GameInput");
        go.AddComponent<PlayerInput>().actions = asset;
        go.AddComponent<GameInput>();
        return asset;
    }

    static InputEvents Listener(GameInput.ReferencePriorities priority, bool consumes, UnityEvent interact)
    {
        var go = new GameObject("InputEvents");
        // The listener is built inactive so its priority, consumption and event are set before it
        // is enabled.
        go.SetActive(false);
        var events = go.AddComponent<InputEvents>();
        Set(events, "priority", priority);
        Set(events, "inputConsumption", consumes);
        Set(events, "onInteractInputPerformed", interact);
        go.SetActive(true);
        return events;
    }

    [Fact]
    public void AnInputGoesToTheHighestListenerAndStopsWhereItIsConsumed()
    {
        var asset = MakeGameInput(("Interact", "e", "buttonSouth"));
        int ui = 0, player = 0;
        var uiEvent = new UnityEvent();
        uiEvent.AddListener(() => ui++);
        var playerEvent = new UnityEvent();
        playerEvent.AddListener(() => player++);
        Listener(GameInput.ReferencePriorities.Character, false, playerEvent);
        // The character listener is made first and the UI one second, so the UI receiving first
        // shows delivery by priority, not by creation order.
        var menu = Listener(GameInput.ReferencePriorities.UI, true, uiEvent);

        InputHost.Press(asset["Interact"]);
        InputHost.Release(asset["Interact"]);
        // The consuming UI listener takes the press, and the character listener gets nothing.
        Assert.Equal((1, 0), (ui, player));

        menu.gameObject.SetActive(false);
        InputHost.Press(asset["Interact"]);
        InputHost.Release(asset["Interact"]);
        // With the menu disabled, the press reaches the character listener.
        Assert.Equal((1, 1), (ui, player));

        Set(menu, "inputConsumption", false);
        menu.gameObject.SetActive(true);
        InputHost.Press(asset["Interact"]);
        // A non-consuming menu passes the input on, and a press alone, with no release, already
        // reaches both listeners.
        Assert.Equal((2, 2), (ui, player));
    }

    [Fact]
    public void IconsAndControlMapsFollowTheDeviceLastUsed()
    {
        var asset = MakeGameInput(("Interact", "e", "buttonSouth"));
        var prompt = new GameObject("InteractPrompt");
        prompt.SetActive(false);
        var sprite = prompt.AddComponent<SpriteRenderer>();
        var convert = prompt.AddComponent<ConvertButtonSpriteScript>();
        Set(convert, "AssetReference", asset);
        Set(convert, "TargetGameInput", GameInput.KeyMap.Interact);
        prompt.SetActive(true);

        var keyboardMap = new GameObject("KeyboardMap");
        var gamepadMap = new GameObject("XboxMap");
        var maps = new GameObject("Controls");
        maps.SetActive(false);
        var handler = maps.AddComponent<ControlHandler>();
        Set(handler, "KeyboardMap", keyboardMap);
        Set(handler, "XboxMap", gamepadMap);
        maps.SetActive(true);
        // After one frame the prompt and the maps show the keyboard scheme.
        Host.Frame(0.1f);

        Assert.Equal("Keyboard_E", sprite.sprite.name);
        Assert.True(keyboardMap.activeSelf);
        Assert.False(gamepadMap.activeSelf);

        InputHost.Press(asset["Interact"], bindingPath: "<Gamepad>/buttonSouth");
        InputHost.Release(asset["Interact"]);
        Assert.Equal("Xbox_ButtonSouth", sprite.sprite.name);
        Assert.Equal(Vector3.one * 2, prompt.transform.localScale);
        Assert.False(keyboardMap.activeSelf);
        // A gamepad press swaps the prompt to the Xbox glyph, doubles its scale and flips the
        // maps.
        Assert.True(gamepadMap.activeSelf);

        prompt.SetActive(false);
        InputHost.Press(asset["Interact"], bindingPath: "<Keyboard>/e");
        // While the prompt is inactive, a keyboard press flips the maps but leaves its sprite; it
        // catches up on re-enable, back to the keyboard glyph at scale 1.
        Assert.Equal("Xbox_ButtonSouth", sprite.sprite.name);
        Assert.True(keyboardMap.activeSelf);
        prompt.SetActive(true);
        Assert.Equal("Keyboard_E", sprite.sprite.name);
        Assert.Equal(Vector3.one, prompt.transform.localScale);
    }

    // The card between scenes: a tip (after a lost minigame, one of the minigame tips), and for a tip that names a key,
    // that key's glyph for the device in use.
    [Fact]
    public void TheTransitionCardsTipShowsTheGlyphOfItsKey()
    {
        var asset = MakeGameInput(("Move", "w", "leftStick"), ("Flashlight", "f", "buttonWest"));
        GameLoader.GameSaves[GameLoader.CurrentSaveSlot] = new GameSave("1.0");
        var tips = ScriptableObject.CreateInstance<TransitionTooltipData>();
        Set(tips, "minigameTooltips", new System.Collections.Generic.List<ToolTips>
        {
            new ToolTips { firstTip = "Press", needKeybind = true, keyBind = GameInput.KeyMap.Flashlight, lastTip = "to light the way." },
        });
        // This event makes the card draw from the minigame tips; with only one tip listed, the
        // choice is fixed.
        GameSave.Current.EventsCompleted.Add("RecentlyLostMinigame");

        var card = new GameObject("TransitionCard");
        card.SetActive(false);
        var handler = card.AddComponent<TransitionToolTipHandler>();
        handler.tooltipData = tips;
        handler.firstText = card.AddComponent<TMPro.TextMeshProUGUI>();
        handler.lastText = new GameObject("LastTip").AddComponent<TMPro.TextMeshProUGUI>();
        var key = new GameObject("Key");
        key.SetActive(false);
        key.transform.SetParent(card.transform);
        var glyph = key.AddComponent<UnityEngine.UI.Image>();
        // The value returned by Set, the converter, is assigned straight to the handler.
        handler.keyBindConverter = Set(key.AddComponent<ConvertUISpriteImageScript>(), "AssetReference", asset);
        card.SetActive(true);

        Assert.Equal(("Press", "to light the way."), (handler.firstText.text, handler.lastText.text));
        Assert.Equal("Keyboard_F", glyph.sprite.name);
        InputHost.Press(asset["Flashlight"], bindingPath: "<Gamepad>/buttonWest");
        Assert.Equal("Xbox_ButtonWest", glyph.sprite.name);
    }

    [Fact]
    public void AReboundKeyIsKeptInTheSettingsAndWorksAfterARestart()
    {
        var asset = MakeGameInput(("Interact", "e", "buttonSouth"), ("Flashlight", "f", "buttonWest"));
        var rebind = new GameObject("Rebind").AddComponent<RebindActionUI>();
        rebind.actionReference = InputActionReference.Create(asset["Interact"]);
        rebind.bindingIndex = 0;
        var keeper = new GameObject("RebindSaveLoad").AddComponent<RebindSaveLoad>();
        keeper.actions = asset;

        // The interactive rebind takes the next control pressed. Flashlight's F binding is
        // pressed, so F becomes Interact's keyboard binding.
        rebind.StartInteractiveRebind();
        InputHost.Press(asset["Flashlight"]);
        InputHost.Release(asset["Flashlight"]);
        Assert.Equal("F", asset["Interact"].GetBindingDisplayString(group: "KeyboardMouse"));
        keeper.SaveRebinds();
        // The overrides are written into the settings, which must save.
        Assert.True(GameLoader.TrySaveSettings());

        // The next start: a fresh input object, and the settings read from their file.
        Host.Reset();
        // The data path is pointed elsewhere and then back to DataPath, where the settings file
        // was written.
        Host.SetPersistentDataPath(Path.Combine(DataPath, "elsewhere"));
        Host.SetPersistentDataPath(DataPath);
        // The fresh asset has only Interact, with its default E binding.
        asset = MakeGameInput(("Interact", "e", "buttonSouth"));
        keeper = new GameObject("RebindSaveLoad").AddComponent<RebindSaveLoad>();
        keeper.actions = asset;
        int interact = 0;
        var interactEvent = new UnityEvent();
        interactEvent.AddListener(() => interact++);
        Listener(GameInput.ReferencePriorities.Character, true, interactEvent);

        keeper.LoadRebinds();
        InputHost.Press(asset["Interact"], bindingPath: "<Keyboard>/f");
        Assert.Equal(1, interact);
        Assert.Equal("F", asset["Interact"].GetBindingDisplayString(group: "KeyboardMouse"));
        // After LoadRebinds, an F press triggers Interact and the keyboard display reads F, while
        // the gamepad binding keeps its default.
        Assert.Equal("Button South", asset["Interact"].GetBindingDisplayString(group: "Gamepad"));
    }
}
