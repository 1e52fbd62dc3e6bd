using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// GameInput hands each action of the PlayerInput to its listeners, highest priority first, until one consumes it.
public class GameInputTests : GameTest
{
    sealed class SchemeHandle : IControlsChangedHandle
    {
        public int changes;
        public void OnControlsChanged() => changes++;
    }

    static InputAction interact;

    static GameInput MakeGameInput()
    {
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = asset.AddActionMap("Player");
        interact = map.AddAction("Interact", InputActionType.Button);
        interact.AddBinding("<Keyboard>/e", groups: "KeyboardMouse");
        interact.AddBinding("<Gamepad>/buttonSouth", groups: "Gamepad");
        var go = new GameObject("GameInput");
        go.AddComponent<PlayerInput>().actions = asset;
        return go.AddComponent<GameInput>();
    }

    [Fact]
    public void HigherPriorityIsAskedFirstAndConsumes()
    {
        MakeGameInput();
        var heard = new List<string>();
        bool uiConsumes = true;
        System.Func<InputAction.CallbackContext, bool> player = ctx => { heard.Add("player " + ctx.phase); return false; };
        System.Func<InputAction.CallbackContext, bool> ui = ctx => { heard.Add("ui " + ctx.phase); return uiConsumes; };
        GameInput.Register(GameInput.KeyMap.Interact, 7000, player);
        GameInput.Register(GameInput.KeyMap.Interact, 100000, ui);

        InputHost.Press(interact);
        Assert.Equal(new[] { "ui Started", "ui Performed" }, heard);

        heard.Clear();
        uiConsumes = false;
        InputHost.Release(interact);
        Assert.Equal(new[] { "ui Canceled", "player Canceled" }, heard);

        heard.Clear();
        GameInput.Deregister(GameInput.KeyMap.Interact, 100000, ui);
        InputHost.Press(interact);
        Assert.Equal(new[] { "player Started", "player Performed" }, heard);
        GameInput.Deregister(GameInput.KeyMap.Interact, 7000, player);
    }

    [Fact]
    public void ControlSchemeChangesReachTheHandles()
    {
        Assert.Equal("KeyboardMouse", GameInput.CurrentControlScheme);
        var gameInput = MakeGameInput();
        Assert.Same(gameInput, GameInput.Instance);
        var handle = new SchemeHandle();
        GameInput.Register(handle);

        InputHost.Press(interact, bindingPath: "<Gamepad>/buttonSouth");
        Assert.Equal("Gamepad", GameInput.CurrentControlScheme);
        Assert.Equal(1, handle.changes);

        GameInput.Deregister(handle);
        InputHost.Release(interact);
        InputHost.Press(interact, bindingPath: "<Keyboard>/e");
        Assert.Equal("KeyboardMouse", GameInput.CurrentControlScheme);
        Assert.Equal(1, handle.changes);
    }
}
