/*
 * Sets the AudioManager's in and out durations from inspector values, either outright or for a
 * limited time. The plain setters pass their update to EasySingleton's InvokeDelayed with a
 * zero-second wait instead of calling the manager directly.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class AudioManagerDurationMutator : MonoBehaviour
{
    public float inDuration = 1;
    public float outDuration = 1;

    public float delay = 0;

    public void SetInDuration()
    {
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitForSeconds(0), () => AudioManager.Instance?.SetInDuration(this.inDuration));
    }

    public void SetOutDuration()
    {
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitForSeconds(0), () => AudioManager.Instance?.SetOutDuration(this.outDuration));
    }

    public void SetInDurationTemporarily(float temporaryDuration)
    {
        if(!AudioManager.Instance)
            return;

        // Saves the current value for the delayed callback to restore. Example: InDuration 2,
        // inDuration 0.5 and temporaryDuration 3 give 0.5 for three seconds, then 2 again.
        var savedDuration = AudioManager.Instance.InDuration;

        AudioManager.Instance?.SetInDuration(this.inDuration);

        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitForSeconds(temporaryDuration), () => AudioManager.Instance?.SetInDuration(savedDuration));
    }

    public void SetOutDurationTemporarily(float temporaryDuration)
    {
        if(!AudioManager.Instance)
            return;

        var savedDuration = AudioManager.Instance.OutDuration;

        AudioManager.Instance?.SetOutDuration(this.outDuration);

        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitForSeconds(temporaryDuration), () => AudioManager.Instance?.SetOutDuration(savedDuration));
    }
}
