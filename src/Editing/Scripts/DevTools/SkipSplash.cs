using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class SkipSplash : MonoBehaviour
{

    [SerializeField]
    [FormerlySerializedAs("TrueEvent")]
    private UnityEvent OnSkip;
    [SerializeField]
    [FormerlySerializedAs("FalseEvent")]
    private UnityEvent OnNotSkip;

    void Start()
    {
        // Runs once on Start; ?. skips the call when the event field is null.
        OnSkip?.Invoke();
    }
}
