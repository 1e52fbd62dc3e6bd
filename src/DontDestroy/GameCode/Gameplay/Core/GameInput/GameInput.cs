// The game's input dispatcher: each action of the PlayerInput, named after a KeyMap, goes to the listeners registered
// for that key from the highest priority down, until one of them consumes it; control scheme changes go to the handles.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class GameInput : SingletonMB<GameInput>
{
    // The names of the actions in the game's input actions asset.
    public enum KeyMap
    {
        Move, Interact, Run, Flashlight, ViewCams, ViewObjectives, ViewInventory, ViewSketchbook, ViewLogbook, ViewQuestlog,
        Select, Cancel, SkipCutscene, Pause, ChangeTab, TabPrevious, TabNext, Console,
        MinigameLNorth, MinigameLSouth, MinigameLEast, MinigameLWest, MinigameRNorth, MinigameRSouth, MinigameREast, MinigameRWest, MinigameJump,
        MousePosition, MouseScroll, MouseClick, UINavigation, HoldBreath, DeleteSave, Reset, PhoneCall
    }

    // The names of the control schemes in the input actions asset.
    public enum ControlScheme { KeyboardMouse, Gamepad, Gamepad_Dualshock, Gamepad_Dualsense, Switch, Atari }

    // Priority bands: a listener's priority is a band times 1 to 9, so each band outranks all of the one below.
    public enum ReferencePriorities
    {
        Environment = 10,
        Default = 100,
        Character = 1000,
        UI = 10000,
        Screen = 100000,
        Debug = 1000000,
        Unstoppable = 10000000
    }

    sealed class Listener
    {
        public int priority;
        public Func<InputAction.CallbackContext, bool> callback;
    }

    static readonly Dictionary<KeyMap, List<Listener>> listeners = new Dictionary<KeyMap, List<Listener>>();
    static readonly List<IControlsChangedHandle> controlsChangedHandles = new List<IControlsChangedHandle>();

    [SerializeField] PlayerInput playerInput;

    readonly List<(InputAction action, Action<InputAction.CallbackContext> handler)> subscriptions = new List<(InputAction, Action<InputAction.CallbackContext>)>();

    public static PlayerInput GetPlayerInput => Instance ? Instance.playerInput : null;

    public static string CurrentControlScheme
    {
        get
        {
            PlayerInput input = GetPlayerInput;
            return input && !string.IsNullOrEmpty(input.currentControlScheme) ? input.currentControlScheme : ControlScheme.KeyboardMouse.ToString();
        }
    }

    // Listeners of equal priority: the one registered last is asked first.
    public static void Register(KeyMap key, int priority, Func<InputAction.CallbackContext, bool> callback)
    {
        if (callback == null) return;
        if (!listeners.TryGetValue(key, out var list))
            listeners[key] = list = new List<Listener>();
        int index = 0;
        while (index < list.Count && list[index].priority > priority) index++;
        list.Insert(index, new Listener { priority = priority, callback = callback });
    }

    public static void Deregister(KeyMap key, int priority, Func<InputAction.CallbackContext, bool> callback)
    {
        if (listeners.TryGetValue(key, out var list))
            list.RemoveAll(l => l.priority == priority && l.callback == callback);
    }

    public static void Register(IControlsChangedHandle handle)
    {
        if (handle != null && !controlsChangedHandles.Contains(handle))
            controlsChangedHandles.Add(handle);
    }

    public static void Deregister(IControlsChangedHandle handle) => controlsChangedHandles.Remove(handle);

    // Asks the key's listeners in turn; true when one of them consumed the input.
    static bool Dispatch(KeyMap key, InputAction.CallbackContext ctx)
    {
        if (!listeners.TryGetValue(key, out var list)) return false;
        foreach (var listener in list.ToArray())
        {
            if (!list.Contains(listener)) continue; // deregistered by a listener asked before it
            if (listener.callback(ctx)) return true;
        }
        return false;
    }

    protected override void Awake()
    {
        base.Awake();
        if (!playerInput) playerInput = GetComponent<PlayerInput>();
    }

    void OnEnable()
    {
        if (!playerInput) return;
        playerInput.onControlsChanged += OnControlsChanged;
        if (playerInput.actions == null) return;
        foreach (KeyMap key in Enum.GetValues(typeof(KeyMap)))
        {
            InputAction action = playerInput.actions.FindAction(key.ToString(), false);
            if (action == null) continue;
            KeyMap target = key;
            Action<InputAction.CallbackContext> handler = ctx => Dispatch(target, ctx);
            action.started += handler;
            action.performed += handler;
            action.canceled += handler;
            subscriptions.Add((action, handler));
        }
    }

    void OnDisable()
    {
        if (playerInput) playerInput.onControlsChanged -= OnControlsChanged;
        foreach (var (action, handler) in subscriptions)
        {
            action.started -= handler;
            action.performed -= handler;
            action.canceled -= handler;
        }
        subscriptions.Clear();
    }

    // The PlayerInput switched to another scheme, on the use of another device.
    void OnControlsChanged(PlayerInput input)
    {
        foreach (var handle in controlsChangedHandles.ToArray())
            if (controlsChangedHandles.Contains(handle)) handle.OnControlsChanged();
    }
}
