// Stand-in for Unity's Input System: actions, action maps and assets, bindings with their overrides, and the hold
// interaction. An enabled action raises started, performed and canceled as its control is pressed and released
// (InputHost does that for the host); its value is read back with ReadValue.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Interactions;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public enum InputActionChange { ActionEnabled, ActionDisabled, ActionMapEnabled, ActionMapDisabled, ActionStarted, ActionPerformed, ActionCanceled }

    public struct InputBinding
    {
        /// <summary>
        /// This stub lacks Unity's DontOmitDevice and IgnoreBindingOverrides. Of the two options
        /// kept, only DontIncludeInteractions changes the display string here, while Unity also
        /// uses DontUseShortDisplayNames.
        /// </summary>
        [Flags]
        public enum DisplayStringOptions { DontUseShortDisplayNames = 1 << 0, DontIncludeInteractions = 1 << 2 }

        public string name { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string interactions { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath => overridePath ?? path;

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        internal bool InGroup(string group)
        {
            if (string.IsNullOrEmpty(group)) return true;
            if (string.IsNullOrEmpty(groups)) return false;
            return groups.Split(';').Any(g => string.Equals(g.Trim(), group, StringComparison.OrdinalIgnoreCase));
        }

        // "<Keyboard>/space" -> ("Keyboard", "space").
        internal static bool SplitPath(string path, out string layout, out string control)
        {
            layout = control = null;
            if (string.IsNullOrEmpty(path) || path[0] != '<') return false;
            int close = path.IndexOf('>');
            if (close < 0 || close + 2 > path.Length) return false;
            layout = path.Substring(1, close - 1);
            control = path.Substring(close + 2);
            return true;
        }
    }

    public sealed class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction m_Action;
            internal InputActionPhase m_Phase;
            internal object m_Value;
            internal InputControl m_Control;
            internal IInputInteraction m_Interaction;

            public InputAction action => m_Action;
            public InputActionPhase phase => m_Phase;
            public bool started => m_Phase == InputActionPhase.Started;
            public bool performed => m_Phase == InputActionPhase.Performed;
            public bool canceled => m_Phase == InputActionPhase.Canceled;
            public InputControl control => m_Control;
            public IInputInteraction interaction => m_Interaction;

            public TValue ReadValue<TValue>() where TValue : struct => InputValue.As<TValue>(m_Value, m_Action?.name);
            public bool ReadValueAsButton() => InputValue.IsPressed(m_Value);
        }

        // Adds the parts of a composite binding: AddCompositeBinding("2DVector").With("Up", "<Keyboard>/w")...
        public struct CompositeSyntax
        {
            internal InputAction m_Action;

            public CompositeSyntax With(string name, string binding, string groups = null)
            {
                m_Action.m_Bindings.Add(new InputBinding { name = name, path = binding, groups = groups, action = m_Action.name, isPartOfComposite = true });
                return this;
            }
        }

        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        internal InputActionMap m_Map;
        readonly string m_Interactions;
        bool m_Enabled;
        InputActionPhase m_Phase = InputActionPhase.Disabled;
        object m_Value;
        InputControl m_ActiveControl;
        IInputInteraction m_Interaction;
        float m_StartTime;
        int m_PressFrame = -1, m_ReleaseFrame = -1, m_PerformFrame = -1;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null, string interactions = null)
        {
            this.name = name ?? "";
            this.type = type;
            m_Interactions = interactions;
            if (binding != null) AddBinding(binding);
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap => m_Map;
        public IReadOnlyList<InputBinding> bindings => m_Bindings;
        public bool enabled => m_Enabled;
        public InputActionPhase phase => m_Phase;
        public InputControl activeControl => m_ActiveControl;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public override string ToString() => m_Map != null ? $"{m_Map.name}/{name}" : name;

        // Setup

        public void AddBinding(string path, string interactions = null, string groups = null)
            => m_Bindings.Add(new InputBinding { path = path, interactions = interactions, groups = groups, action = name });

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            m_Bindings.Add(new InputBinding { name = composite, path = composite, action = name, isComposite = true });
            return new CompositeSyntax { m_Action = this };
        }

        // Enabling

        public void Enable()
        {
            if (m_Enabled) return;
            m_Enabled = true;
            m_Phase = InputActionPhase.Waiting;
            InputSystem.ActionChanged(this, InputActionChange.ActionEnabled);
        }

        public void Disable()
        {
            if (!m_Enabled) return;
            if (m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed) Release();
            m_Enabled = false;
            m_Phase = InputActionPhase.Disabled;
            InputSystem.ActionChanged(this, InputActionChange.ActionDisabled);
        }

        // Reading

        public TValue ReadValue<TValue>() where TValue : struct => InputValue.As<TValue>(m_Value, name);
        public bool IsPressed() => m_Enabled && InputValue.IsPressed(m_Value);
        public bool triggered => m_PerformFrame == Time.frameCount;
        public bool WasPressedThisFrame() => m_PressFrame == Time.frameCount;
        public bool WasReleasedThisFrame() => m_ReleaseFrame == Time.frameCount;

        // Driving (InputHost). A value at rest (false, 0, zero vector; a button below its press point) releases the
        // action; a value action is performed again each time its value changes.

        internal void Press(object value, InputControl control, IInputInteraction interaction)
        {
            if (!m_Enabled) return;
            if (!(type == InputActionType.Button ? InputValue.IsPressed(value) : InputValue.IsActuated(value))) { Release(); return; }
            m_Value = value;
            m_ActiveControl = control;
            if (type == InputActionType.PassThrough) Raise(InputActionPhase.Performed);
            else if (m_Phase == InputActionPhase.Waiting)
            {
                m_Interaction = interaction;
                m_StartTime = Time.realtimeSinceStartup;
                m_PressFrame = InputSystem.EventFrame;
                Raise(InputActionPhase.Started);
                if (!m_Enabled || m_Phase != InputActionPhase.Started) return;
                if (m_Interaction is HoldInteraction) InputSystem.s_Holding.Add(this);
                else Raise(InputActionPhase.Performed);
            }
            else if (m_Phase == InputActionPhase.Performed && type == InputActionType.Value && !(m_Interaction is HoldInteraction))
                Raise(InputActionPhase.Performed);
        }

        internal void Release()
        {
            if (!m_Enabled) return;
            InputSystem.s_Holding.Remove(this);
            if (type == InputActionType.PassThrough)
            {
                m_Value = null;
                Raise(InputActionPhase.Performed);
                m_Phase = InputActionPhase.Waiting;
                return;
            }
            if (m_Phase != InputActionPhase.Started && m_Phase != InputActionPhase.Performed) return;
            m_Value = null;
            m_ReleaseFrame = InputSystem.EventFrame;
            Raise(InputActionPhase.Canceled);
            m_Phase = InputActionPhase.Waiting;
            m_Interaction = null;
        }

        // A hold is performed once its control has been down for the hold's duration.
        internal bool UpdateHold()
        {
            if (m_Phase != InputActionPhase.Started || !(m_Interaction is HoldInteraction hold)) return true;
            if (Time.realtimeSinceStartup - m_StartTime < hold.duration) return false;
            Raise(InputActionPhase.Performed);
            return true;
        }

        void Raise(InputActionPhase phase)
        {
            m_Phase = phase;
            if (phase == InputActionPhase.Performed) m_PerformFrame = InputSystem.EventFrame;
            var ctx = new CallbackContext { m_Action = this, m_Phase = phase, m_Value = m_Value, m_Control = m_ActiveControl, m_Interaction = m_Interaction };
            Action<CallbackContext> handlers = phase == InputActionPhase.Started ? started : phase == InputActionPhase.Performed ? performed : canceled;
            if (handlers != null)
                foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
                {
                    try { handler(ctx); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            InputSystem.ActionChanged(this, phase == InputActionPhase.Started ? InputActionChange.ActionStarted
                : phase == InputActionPhase.Performed ? InputActionChange.ActionPerformed : InputActionChange.ActionCanceled);
        }

        // The interaction that a binding (or else the action) names, e.g. "Hold(duration=1)".
        internal IInputInteraction InteractionOf(InputBinding binding)
        {
            string spec = !string.IsNullOrEmpty(binding.interactions) ? binding.interactions : m_Interactions;
            if (string.IsNullOrEmpty(spec)) return null;
            string first = spec.Split(',')[0].Trim();
            int paren = first.IndexOf('(');
            string kind = paren < 0 ? first : first.Substring(0, paren);
            // Only a leading Hold is understood here. Any other interaction, such as Unity's Tap,
            // SlowTap, MultiTap or Press, counts as none, so the action performs at once on press.
            if (!kind.Equals("Hold", StringComparison.OrdinalIgnoreCase)) return null;
            var hold = new HoldInteraction();
            if (paren >= 0)
                foreach (string pair in first.Substring(paren + 1).TrimEnd(')').Split(','))
                {
                    string[] kv = pair.Split('=');
                    if (kv.Length == 2 && kv[0].Trim() == "duration"
                        && float.TryParse(kv[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f))
                        hold.duration = f;
                }
            return hold;
        }
    }

    public sealed class InputActionMap
    {
        internal readonly List<InputAction> m_Actions = new List<InputAction>();
        internal InputActionAsset m_Asset;

        public InputActionMap(string name = null) { this.name = name ?? ""; }

        public string name { get; }
        public InputActionAsset asset => m_Asset;
        public IReadOnlyList<InputAction> actions => m_Actions;

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null, string interactions = null)
        {
            var action = new InputAction(name, type, binding, interactions) { m_Map = this };
            m_Actions.Add(action);
            return action;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Actions are matched by name only here; Unity's FindAction also accepts an action's
            // id.
            InputAction found = m_Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            return found;
        }

        public void Enable()
        {
            foreach (var a in m_Actions) a.Enable();
            InputSystem.ActionChanged(this, InputActionChange.ActionMapEnabled);
        }

        public void Disable()
        {
            foreach (var a in m_Actions) a.Disable();
            InputSystem.ActionChanged(this, InputActionChange.ActionMapDisabled);
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        /// <summary>
        /// The maps are not serialized here, so an asset loaded from the project has no maps until
        /// they are added or read with FromJson. Unity keeps the maps in the asset itself.
        /// </summary>
        [NonSerialized] internal List<InputActionMap> m_ActionMaps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => m_ActionMaps;

        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId)
            ?? throw new KeyNotFoundException($"Cannot find action '{actionNameOrId}' in '{name}'");

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name) { m_Asset = this };
            m_ActionMaps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            InputActionMap found = m_ActionMaps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action map '{nameOrId}' in '{name}'");
            return found;
        }

        // "Map/Action" or an action's name in any map.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = null;
            int slash = actionNameOrId?.IndexOf('/') ?? -1;
            if (slash > 0) found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            else if (actionNameOrId != null)
                foreach (var map in m_ActionMaps)
                    if ((found = map.FindAction(actionNameOrId)) != null) break;
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'");
            return found;
        }

        public void Enable() { foreach (var map in m_ActionMaps) map.Enable(); }
        public void Disable() { foreach (var map in m_ActionMaps) map.Disable(); }

        // Reads the asset's maps, actions and bindings from the JSON of an .inputactions file.
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            // Only names, types, interactions, groups and bindings are read. Ids, processors and
            // control schemes are skipped, so processors such as invert or normalize don't apply
            // here as they do in Unity.
            JObject root = JObject.Parse(json);
            asset.name = (string)root["name"] ?? "";
            foreach (JObject m in root["maps"] ?? new JArray())
            {
                InputActionMap map = asset.AddActionMap((string)m["name"]);
                foreach (JObject a in m["actions"] ?? new JArray())
                {
                    Enum.TryParse((string)a["type"] ?? "Value", out InputActionType type);
                    map.AddAction((string)a["name"], type, null, (string)a["interactions"]);
                }
                foreach (JObject b in m["bindings"] ?? new JArray())
                {
                    InputAction action = map.FindAction((string)b["action"]);
                    action?.m_Bindings.Add(new InputBinding
                    {
                        name = (string)b["name"], path = (string)b["path"], interactions = (string)b["interactions"], groups = (string)b["groups"],
                        action = action.name, isComposite = (bool?)b["isComposite"] ?? false, isPartOfComposite = (bool?)b["isPartOfComposite"] ?? false
                    });
                }
            }
            return asset;
        }
    }

    public class InputActionReference : ScriptableObject
    {
        /// <summary>
        /// This field is not serialized here, so a reference asset loaded from the project has a
        /// null action. Unity's reference resolves its action from the stored asset and action id.
        /// </summary>
        [NonSerialized] InputAction m_Action;

        public InputAction action => m_Action;

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.m_Action = action;
            reference.name = action?.ToString() ?? "";
            return reference;
        }
    }

    /// <summary>
    /// This interface is empty here, while Unity's interactions implement Process and Reset. A
    /// custom interaction therefore has no effect in this stub; only HoldInteraction is acted on.
    /// </summary>
    public interface IInputInteraction
    {
    }

    public static class InputActionRebindingExtensions
    {
        public static string GetBindingDisplayString(this InputAction action, InputBinding.DisplayStringOptions options = default, string group = null)
        {
            var parts = new List<string>();
            for (int i = 0; i < action.m_Bindings.Count; i++)
            {
                InputBinding b = action.m_Bindings[i];
                if (b.isPartOfComposite) continue;
                if (b.isComposite ? action.m_Bindings.Skip(i + 1).TakeWhile(p => p.isPartOfComposite).Any(p => p.InGroup(group)) : b.InGroup(group))
                    parts.Add(action.GetBindingDisplayString(i, options));
            }
            return string.Join(" | ", parts.Where(p => p.Length > 0));
        }

        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, InputBinding.DisplayStringOptions options = default)
            => action.GetBindingDisplayString(bindingIndex, out _, out _, options);

        // A composite shows its parts joined by '/'; "Hold " stands before a binding with a hold unless left out.
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, out string deviceLayoutName, out string controlPath,
            InputBinding.DisplayStringOptions options = default)
        {
            deviceLayoutName = controlPath = null;
            if (bindingIndex < 0 || bindingIndex >= action.m_Bindings.Count) return "";
            InputBinding binding = action.m_Bindings[bindingIndex];
            if (binding.isComposite)
                return string.Join("/", action.m_Bindings.Skip(bindingIndex + 1).TakeWhile(p => p.isPartOfComposite)
                    .Select((_, k) => action.GetBindingDisplayString(bindingIndex + 1 + k, options)));
            if (!InputBinding.SplitPath(binding.effectivePath, out deviceLayoutName, out controlPath)) return binding.effectivePath ?? "";
            string text = InputControl.DisplayName(controlPath);
            if ((options & InputBinding.DisplayStringOptions.DontIncludeInteractions) == 0 && action.InteractionOf(binding) is HoldInteraction)
                text = "Hold " + text;
            return text;
        }

        public static int GetBindingIndex(this InputAction action, string group = null, string path = null)
        {
            for (int i = 0; i < action.m_Bindings.Count; i++)
            {
                InputBinding b = action.m_Bindings[i];
                if (b.isComposite) continue;
                if (b.InGroup(group) && (path == null || string.Equals(b.path, path, StringComparison.OrdinalIgnoreCase))) return i;
            }
            return -1;
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            InputBinding b = action.m_Bindings[bindingIndex];
            b.overridePath = path;
            action.m_Bindings[bindingIndex] = b;
        }

        // Takes the overrides off the bindings in the mask's groups.
        public static void RemoveBindingOverride(this InputAction action, InputBinding bindingMask)
        {
            // Only the mask's groups are compared here; Unity also compares the mask's path,
            // action and its other set fields.
            for (int i = 0; i < action.m_Bindings.Count; i++)
                if (action.m_Bindings[i].InGroup(bindingMask.groups)) action.ApplyBindingOverride(i, null);
        }

        public static void RemoveAllBindingOverrides(this InputActionMap actionMap)
        {
            foreach (var action in actionMap.m_Actions)
                for (int i = 0; i < action.m_Bindings.Count; i++) action.ApplyBindingOverride(i, null);
        }

        public static string SaveBindingOverridesAsJson(this InputActionAsset asset)
        {
            var list = new JArray();
            foreach (var map in asset.m_ActionMaps)
                foreach (var action in map.m_Actions)
                    for (int i = 0; i < action.m_Bindings.Count; i++)
                        if (action.m_Bindings[i].overridePath != null)
                            list.Add(new JObject { ["action"] = action.ToString(), ["index"] = i, ["path"] = action.m_Bindings[i].overridePath });
            return new JObject { ["bindings"] = list }.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static void LoadBindingOverridesFromJson(this InputActionAsset asset, string json, bool removeExisting = true)
        {
            if (removeExisting)
                foreach (var map in asset.m_ActionMaps) map.RemoveAllBindingOverrides();
            if (string.IsNullOrEmpty(json)) return;
            foreach (JObject b in JObject.Parse(json)["bindings"] ?? new JArray())
            {
                InputAction action = asset.FindAction((string)b["action"]);
                int index = (int?)b["index"] ?? -1;
                if (action != null && index >= 0 && index < action.m_Bindings.Count) action.ApplyBindingOverride(index, (string)b["path"]);
            }
        }
    }

    // Reading an action's value as the type the caller asks for.
    internal static class InputValue
    {
        internal static bool IsActuated(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case Vector2 v: return v != Vector2.zero;
                case Vector3 v: return v != Vector3.zero;
                default: return Convert.ToDouble(value) != 0.0;
            }
        }

        /// <summary>
        /// The press point is fixed at 0.5 here. Unity takes it from the input settings or from the
        /// control's own press point, which is 0.5 by default.
        /// </summary>
        internal static bool IsPressed(object value)
        {
            switch (value)
            {
                case Vector2 v: return v.magnitude >= 0.5f;
                case Vector3 v: return v.magnitude >= 0.5f;
                case null: return false;
                case bool b: return b;
                default: return Math.Abs(Convert.ToDouble(value)) >= 0.5;
            }
        }

        internal static T As<T>(object value, string source) where T : struct
        {
            if (value == null) return default;
            if (value is T t) return t;
            if (typeof(T) == typeof(float) && value is bool b) return (T)(object)(b ? 1f : 0f);
            // Here a value can be read as bool, a bool as float, and values converted among float,
            // int and double. Unity's ReadValue throws whenever the type asked for differs from
            // the control's value type.
            if (typeof(T) == typeof(bool)) return (T)(object)IsPressed(value);
            if ((typeof(T) == typeof(float) || typeof(T) == typeof(int) || typeof(T) == typeof(double)) && value is IConvertible)
                return (T)Convert.ChangeType(value, typeof(T));
            throw new InvalidOperationException($"Cannot read value of type '{typeof(T).Name}' from '{source}', whose value is a {value.GetType().Name}");
        }
    }
}

namespace UnityEngine.InputSystem.Interactions
{
    public class HoldInteraction : IInputInteraction
    {
        /// <summary>
        /// The duration is fixed at 0.4 here. Unity's HoldInteraction leaves duration at zero and
        /// then uses the default hold time from the input settings, which is 0.4 unless changed.
        /// </summary>
        public float duration = 0.4f;
    }
}
