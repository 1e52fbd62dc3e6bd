// The game's own missing type: the on-screen timer of a quick-time event; its duration timer starts when it is shown and runs down each frame.
using LazyMagic.LazyClasses;
using UnityEngine;

public class AutoQuickTimeEventUI : MonoBehaviour
{
    [SerializeField] private bool m_isSmash;
    [SerializeField] private float m_duration = 1f;
    [SerializeField] private bool m_useUnscaled = true;

    private Timer durationTimer;

    public bool IsSmash => m_isSmash;

    public Timer GetDurationTimer => durationTimer ??= new Timer(m_duration, 1f, m_useUnscaled);

    private void OnEnable()
    {
        durationTimer = new Timer(m_duration, 1f, m_useUnscaled);
    }

    private void Update()
    {
        GetDurationTimer.Run();
    }
}
