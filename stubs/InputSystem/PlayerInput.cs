// Stand-in for Unity's Input System: PlayerInput, which enables its actions and follows the control scheme of the
// controls last used, and the rebinding sample's RebindActionUI, which binds an action to the next control pressed.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        internal static readonly List<PlayerInput> s_All = new List<PlayerInput>();

        [SerializeField] InputActionAsset m_Actions;
        [SerializeField] string m_DefaultControlScheme;
        [SerializeField] bool m_NeverAutoSwitchControlSchemes;
        [NonSerialized] string m_CurrentControlScheme;

        public event Action<PlayerInput> onControlsChanged;

        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                if (m_Actions == value) return;
                if (m_Actions != null && isActiveAndEnabled) m_Actions.Disable();
                m_Actions = value;
                if (m_Actions != null && isActiveAndEnabled) m_Actions.Enable();
            }
        }

        public string defaultControlScheme { get => m_DefaultControlScheme; set => m_DefaultControlScheme = value; }
        public bool neverAutoSwitchControlSchemes { get => m_NeverAutoSwitchControlSchemes; set => m_NeverAutoSwitchControlSchemes = value; }

        // The scheme of the controls last used; before any, the default one, or else the first group of the bindings.
        public string currentControlScheme
        {
            get
            {
                if (m_CurrentControlScheme == null && m_Actions != null)
                {
                    m_CurrentControlScheme = m_DefaultControlScheme;
                    foreach (var map in m_Actions.m_ActionMaps)
                        foreach (var action in map.m_Actions)
                            foreach (var binding in action.m_Bindings)
                                if (string.IsNullOrEmpty(m_CurrentControlScheme) && !string.IsNullOrEmpty(binding.groups))
                                    m_CurrentControlScheme = binding.groups.Split(';')[0];
                }
                return m_CurrentControlScheme;
            }
        }

        void OnEnable()
        {
            s_All.Add(this);
            m_Actions?.Enable();
        }

        void OnDisable()
        {
            s_All.Remove(this);
            m_Actions?.Disable();
        }

        // An action of this player's was worked through a binding: a binding of another scheme switches to it.
        internal static void ControlsUsed(InputAction action, InputBinding binding)
        {
            if (string.IsNullOrEmpty(binding.groups)) return;
            foreach (var player in s_All.ToArray())
            {
                if (player.m_NeverAutoSwitchControlSchemes || player.m_Actions == null || action.actionMap?.asset != player.m_Actions) continue;
                if (binding.InGroup(player.currentControlScheme)) continue;
                player.m_CurrentControlScheme = binding.groups.Split(';')[0];
                player.onControlsChanged?.Invoke(player);
            }
        }
    }
}

namespace UnityEngine.InputSystem.Samples.RebindUI
{
    public class RebindActionUI : MonoBehaviour
    {
        [SerializeField] InputActionReference m_Action;
        [SerializeField] int m_BindingIndex;

        [NonSerialized] Action<InputEventPtr, InputDevice> m_Listener;

        public static bool IsRebinding { get; internal set; }

        public InputActionReference actionReference { get => m_Action; set => m_Action = value; }
        public int bindingIndex { get => m_BindingIndex; set => m_BindingIndex = value; }

        // The action is disabled until a button is pressed on a device; its binding then points at that button.
        public void StartInteractiveRebind()
        {
            InputAction action = m_Action != null ? m_Action.action : null;
            if (action == null || m_BindingIndex < 0 || m_BindingIndex >= action.bindings.Count || m_Listener != null) return;
            bool wasEnabled = action.enabled;
            action.Disable();
            IsRebinding = true;
            m_Listener = (e, device) =>
            {
                foreach (InputControl control in device.allControls)
                {
                    if (!(control is Controls.ButtonControl) || !control.IsPressed()) continue;
                    action.ApplyBindingOverride(m_BindingIndex, $"<{device.layout}>/{control.name}");
                    InputSystem.onEvent -= m_Listener;
                    m_Listener = null;
                    IsRebinding = false;
                    if (wasEnabled) action.Enable();
                    return;
                }
            };
            InputSystem.onEvent += m_Listener;
        }
    }
}
