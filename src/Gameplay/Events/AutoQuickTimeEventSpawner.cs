// The game's own missing type: spawns a quick-time event (an AutoQuickTimeEvent) for one button, a button per control scheme, or a button to smash, and raises its events when the event is consumed.
using System;
using UnityEngine;
using UnityEngine.Events;

public class AutoQuickTimeEventSpawner : MonoBehaviour
{
    public enum QTEType
    {
        /// <summary>Press one button, picked from the spawner's buttons, before the time runs out.</summary>
        Single,
        /// <summary>Press the button given for the current control scheme.</summary>
        SingleExplicit,
        /// <summary>Smash a button until the score is acceptable.</summary>
        Smash
    }

    /// <summary>The button to press with one control scheme.</summary>
    [Serializable]
    public struct SingleExlicitInfo
    {
        public string AssociatedScheme;
        public GameInput.KeyMap Button;
    }

    [SerializeField] private QTEType m_type;
    [SerializeField] private AutoQuickTimeEvent m_prefab;
    [SerializeField] private Transform m_spawnParent;
    [SerializeField] private GameInput.KeyMap[] m_buttons = new GameInput.KeyMap[0];
    [SerializeField] private SingleExlicitInfo[] m_explicitButtons = new SingleExlicitInfo[0];
    [SerializeField] private float m_duration = 1f;
    [SerializeField] private QuickTimeController.QTESmashData m_smashData;

    public UnityEvent OnSuccess;
    public UnityEvent OnFailure;
    public UnityEvent OnConsumed;

    /// <summary>The event spawned last; it disables itself once consumed.</summary>
    public AutoQuickTimeEvent QTESpawned { get; private set; }

    public QTEType GetQTEType
    {
        get => m_type;
        set => m_type = value;
    }

    public float GetQTEDuration => m_duration;
    public bool IsSmash => m_type == QTEType.Smash;
    public bool IsSingleExplicit => m_type == QTEType.SingleExplicit;
    public QuickTimeController.QTESmashData SmashDat => m_smashData;
    public SingleExlicitInfo[] GetExplicitButtonInfos => m_explicitButtons;

    /// <summary>Spawns the event, unless the one spawned before is still running.</summary>
    public void Spawn()
    {
        if (QTESpawned && QTESpawned.enabled && QTESpawned.gameObject.activeInHierarchy)
            return;
        if (!m_prefab)
            return;

        GameInput.KeyMap button = PickButton();
        QTESpawned = Instantiate(m_prefab, m_spawnParent ? m_spawnParent : transform);
        QTESpawned.Initialize(this, button, IsSmash);

        if (IsSmash && SingletonMB<QuickTimeController>.Instance)
            SingletonMB<QuickTimeController>.Instance.ActiveQTESmash = new QuickTimeController.QuickTimeSmashEvent(this, m_smashData);
    }

    private GameInput.KeyMap PickButton()
    {
        if (IsSingleExplicit)
        {
            foreach (SingleExlicitInfo info in m_explicitButtons)
            {
                if (info.AssociatedScheme == GameInput.CurrentControlScheme)
                    return info.Button;
            }
            if (m_explicitButtons.Length > 0)
                return m_explicitButtons[0].Button;
        }
        if (m_buttons.Length > 0)
            return m_buttons[UnityEngine.Random.Range(0, m_buttons.Length)];
        return default;
    }

    /// <summary>The smash event ended: it succeeded if its score was acceptable.</summary>
    public void ConsumedSmash()
    {
        QuickTimeController controller = SingletonMB<QuickTimeController>.Instance;
        bool success = controller && controller.ActiveQTESmash != null && controller.ActiveQTESmash.IsAcceptable;
        if (controller)
            controller.SmashEnd();
        Consumed(success);
    }

    /// <summary>A single-press event ended, pressed right or not.</summary>
    public void ConsumedLinear(bool success)
    {
        Consumed(success);
    }

    private void Consumed(bool success)
    {
        if (success)
            OnSuccess?.Invoke();
        else
            OnFailure?.Invoke();
        OnConsumed?.Invoke();
    }
}
