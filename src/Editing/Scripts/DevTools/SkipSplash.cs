/*
 * At Start, reads the saved skip-splash flag once and fires OnSkip if it equals 1, otherwise
 * OnNotSkip. An unset flag defaults to 0 and takes the not-skip path.
 */
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class SkipSplash : MonoBehaviour
{

    /// <summary>
    /// FormerlySerializedAs keeps event wiring saved under the old TrueEvent and FalseEvent names.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("TrueEvent")]
    private UnityEvent OnSkip;
    [SerializeField]
    [FormerlySerializedAs("FalseEvent")]
    private UnityEvent OnNotSkip;

    void Start()
    {
        if (GlobalSave.Current.GetInt(GUIConsoleCommands.SKIP_SPLASH_KEY, 0) == 1)
            OnSkip?.Invoke();
        else
            OnNotSkip?.Invoke();
    }
}
