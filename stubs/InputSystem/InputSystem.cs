// Stand-in for Unity's Input System: devices and their controls, the InputSystem's events, and InputHost, through which
// the host (the example, a test) presses and releases actions and controls, as a keyboard, mouse or gamepad would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal InputDevice m_Device;
        internal object m_Value;
        internal int m_Frame = -1;

        internal InputControl(string name, string layout) { this.name = name; this.layout = layout; }

        public string name { get; }
        public string layout { get; }
        public InputDevice device => m_Device;
        public string path => m_Device == null || m_Device == this ? "/" + name : m_Device.path + "/" + name;

        // Whether the control is actuated past a button's press point.
        public bool IsPressed() => InputValue.IsPressed(m_Value);

        // Unity's form: the layout, then the path, e.g. "Button:/Mouse/rightButton".
        public override string ToString() => $"{layout}:{path}";

        // "leftShift" -> "Left Shift", "e" -> "E", "dpad/up" -> "Dpad Up".
        internal static string DisplayName(string controlPath)
        {
            var sb = new StringBuilder();
            foreach (char c in controlPath ?? "")
            {
                if (c == '/') { sb.Append(' '); continue; }
                if (char.IsUpper(c) && sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' ');
                sb.Append(sb.Length == 0 || sb[sb.Length - 1] == ' ' ? char.ToUpperInvariant(c) : c);
            }
            return sb.ToString();
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        internal InputControl(string name, string layout) : base(name, layout) { }

        public TValue ReadValue() => InputValue.As<TValue>(m_Value, name);
    }

    public class InputDevice : InputControl
    {
        internal readonly List<InputControl> m_Controls = new List<InputControl>();

        internal InputDevice(string layout) : base(layout, layout) { m_Device = this; }

        /// <summary>
        /// Lists only the controls made so far, by the constructor or by a binding or lookup that
        /// named them, unlike Unity, where a device lists every control of its layout from the
        /// start.
        /// </summary>
        public IReadOnlyList<InputControl> allControls => m_Controls;

        internal T Add<T>(T control) where T : InputControl
        {
            control.m_Device = this;
            m_Controls.Add(control);
            return control;
        }

        // The control under the name, made on first use: keys on a keyboard, sticks and pointer motion as
        // vectors, the d-pad as a d-pad, buttons otherwise.
        internal InputControl Control(string controlName)
        {
            InputControl found = m_Controls.FirstOrDefault(c => string.Equals(c.name, controlName, StringComparison.OrdinalIgnoreCase));
            if (found != null) return found;
            if (layout == "Keyboard") return Add(new KeyControl(controlName));
            if (controlName == "dpad") return Add(new DpadControl(controlName));
            if (controlName.EndsWith("Stick") || controlName == "position" || controlName == "delta" || controlName == "scroll")
                return Add(new Vector2Control(controlName));
            return Add(new ButtonControl(controlName));
        }
    }

    public class Mouse : InputDevice
    {
        internal Mouse() : base("Mouse")
        {
            position = (Vector2Control)Control("position");
            delta = (Vector2Control)Control("delta");
            leftButton = (ButtonControl)Control("leftButton");
            middleButton = (ButtonControl)Control("middleButton");
            rightButton = (ButtonControl)Control("rightButton");
        }

        /// <summary>
        /// Makes a mouse on first use, so this stub never gives null, unlike Unity, where
        /// Mouse.current is null while no mouse has been added.
        /// </summary>
        public static Mouse current => (Mouse)InputSystem.Device("Mouse");

        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl middleButton { get; }
        public ButtonControl rightButton { get; }
    }

    public struct InputEventListener : IObservable<InputEventPtr>
    {
        public static InputEventListener operator +(InputEventListener _, Action<InputEventPtr, InputDevice> callback)
        {
            if (callback != null) InputSystem.s_OnEvent.Add(callback);
            return default;
        }

        public static InputEventListener operator -(InputEventListener _, Action<InputEventPtr, InputDevice> callback)
        {
            InputSystem.s_OnEvent.Remove(callback);
            return default;
        }

        public IDisposable Subscribe(IObserver<InputEventPtr> observer)
        {
            Action<InputEventPtr, InputDevice> callback = (e, d) => observer.OnNext(e);
            InputSystem.s_OnEvent.Add(callback);
            return new Unsubscriber(() => InputSystem.s_OnEvent.Remove(callback));
        }

        sealed class Unsubscriber : IDisposable
        {
            Action m_Dispose;
            public Unsubscriber(Action dispose) { m_Dispose = dispose; }
            public void Dispose() { m_Dispose?.Invoke(); m_Dispose = null; }
        }
    }

    public static class InputSystem
    {
        internal static readonly List<Action<InputEventPtr, InputDevice>> s_OnEvent = new List<Action<InputEventPtr, InputDevice>>();
        internal static readonly List<InputAction> s_Holding = new List<InputAction>();
        static readonly List<InputAction> s_Enabled = new List<InputAction>();
        static readonly Dictionary<string, InputDevice> s_Devices = new Dictionary<string, InputDevice>(StringComparer.OrdinalIgnoreCase);

        public static event Action<object, InputActionChange> onActionChange;

        // Listeners get each state change of a device; "+=" and "-=" add and remove them.
        public static InputEventListener onEvent { get => default; set { } }

        static InputSystem()
        {
            PlayerLoop.updateHooks.Add(() => s_Holding.RemoveAll(a => a.UpdateHold()));
            PlayerLoop.resetHooks.Add(() =>
            {
                s_OnEvent.Clear();
                s_Holding.Clear();
                s_Enabled.Clear();
                s_Devices.Clear();
                onActionChange = null;
                PlayerInput.s_All.Clear();
                Samples.RebindUI.RebindActionUI.IsRebinding = false;
            });
        }

        // The frame whose Update sees an event: this one inside a frame, the next one between frames.
        internal static int EventFrame => PlayerLoop.InFrame ? Time.frameCount : Time.frameCount + 1;

        internal static InputDevice Device(string layout)
        {
            if (!s_Devices.TryGetValue(layout, out InputDevice device))
                s_Devices[layout] = device = layout.Equals("Mouse", StringComparison.OrdinalIgnoreCase) ? new Mouse() : new InputDevice(layout);
            return device;
        }

        internal static void ActionChanged(object actionOrMap, InputActionChange change)
        {
            if (actionOrMap is InputAction action)
            {
                if (change == InputActionChange.ActionEnabled) s_Enabled.Add(action);
                else if (change == InputActionChange.ActionDisabled) s_Enabled.Remove(action);
            }
            if (onActionChange == null) return;
            foreach (Action<object, InputActionChange> handler in onActionChange.GetInvocationList())
            {
                try { handler(actionOrMap, change); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // A control takes a value: the event's listeners hear of it, and the enabled actions bound to it are worked.
        internal static void SetControl(InputControl control, object value, InputAction except)
        {
            control.m_Value = value;
            control.m_Frame = EventFrame;
            var ptr = new InputEventPtr { m_Type = typeof(StateEvent) };
            foreach (var listener in s_OnEvent.ToArray())
            {
                try { listener(ptr, control.device); }
                catch (Exception e) { Debug.LogException(e); }
            }
            foreach (InputAction action in s_Enabled.ToArray())
            {
                if (action == except) continue;
                foreach (InputBinding binding in action.m_Bindings)
                {
                    if (!InputBinding.SplitPath(binding.effectivePath, out string layout, out string name)) continue;
                    if (!string.Equals(layout, control.device.layout, StringComparison.OrdinalIgnoreCase)
                        || !string.Equals(name, control.name, StringComparison.OrdinalIgnoreCase)) continue;
                    InputHost.Work(action, value, binding, false);
                    break;
                }
            }
        }
    }

    // The host's hand on the input devices: pressing an action presses the control of its binding (the first, or
    // the first whose path is given) and raises started and performed with the value; releasing raises canceled.
    public static class InputHost
    {
        public static void Press(InputAction action, object value = null, string bindingPath = null)
        {
            if (action == null) return;
            InputBinding binding = action.m_Bindings.FirstOrDefault(b => !b.isComposite && (bindingPath == null || string.Equals(b.effectivePath, bindingPath, StringComparison.OrdinalIgnoreCase)));
            Work(action, value ?? 1f, binding, true);
        }

        public static void Release(InputAction action)
        {
            if (action == null) return;
            if (action.activeControl != null) InputSystem.SetControl(action.activeControl, null, action);
            action.Release();
        }

        // Sets a control of a device, e.g. Set(Mouse.current.position, new Vector2(10, 20)); a button takes 1 or 0.
        public static void Set(InputControl control, object value)
        {
            if (control != null) InputSystem.SetControl(control, value, null);
        }

        internal static void Work(InputAction action, object value, InputBinding binding, bool setControl)
        {
            if (!action.enabled) return;
            InputControl control = null;
            if (InputBinding.SplitPath(binding.effectivePath, out string layout, out string name))
            {
                control = InputSystem.Device(layout).Control(name);
                if (setControl) InputSystem.SetControl(control, value, action);
                PlayerInput.ControlsUsed(action, binding);
            }
            action.Press(value, control, action.InteractionOf(binding));
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl<float>
    {
        internal ButtonControl(string name, string layout = "Button") : base(name, layout) { }

        public bool isPressed => IsPressed();
        /// <summary>
        /// True whenever the button was set this frame and is pressed, even if it was already
        /// pressed before, unlike Unity, which asks that it went from released to pressed in this
        /// frame.
        /// </summary>
        public bool wasPressedThisFrame => m_Frame == Time.frameCount && isPressed;
        /// <summary>
        /// Likewise true for any setting this frame that leaves the button released, with no check
        /// that it was pressed in the frame before, unlike Unity.
        /// </summary>
        public bool wasReleasedThisFrame => m_Frame == Time.frameCount && !isPressed;
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(string name) : base(name, "Key") { }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        internal Vector2Control(string name, string layout = "Vector2") : base(name, layout) { }

        // Motion (delta, scroll) lasts for the frame it happened in.
        public new Vector2 ReadValue() => (name == "delta" || name == "scroll") && m_Frame != Time.frameCount ? Vector2.zero : base.ReadValue();
    }

    /// <summary>
    /// Has no up, down, left or right button controls, unlike Unity's DpadControl.
    /// </summary>
    public class DpadControl : Vector2Control
    {
        internal DpadControl(string name) : base(name, "Dpad") { }
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public struct StateEvent
    {
    }

    public struct InputEventPtr
    {
        internal Type m_Type;

        public bool IsA<TOtherEvent>() where TOtherEvent : struct => m_Type == typeof(TOtherEvent);
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public static class Observable
    {
        public static IDisposable Call<TValue>(this IObservable<TValue> source, Action<TValue> action) => source.Subscribe(new Observer<TValue>(action));

        sealed class Observer<TValue> : IObserver<TValue>
        {
            readonly Action<TValue> m_Action;
            public Observer(Action<TValue> action) { m_Action = action; }
            public void OnNext(TValue value) => m_Action(value);
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
