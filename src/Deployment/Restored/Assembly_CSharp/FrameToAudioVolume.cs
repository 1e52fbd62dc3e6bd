/*
 * Drives an AudioSource's volume from animation frames. Each frame, for every configured action
 * name that matches the CustomAnimator's playing action, it samples the curve at the same index at
 * the current frame number. _volumeCurves must therefore have at least as many entries as
 * _actions.
 */
using UnityEngine;

public class FrameToAudioVolume : MonoBehaviour
{
    private void Update()
    {
        for (int i = 0; i < this._actions.Length; i++)
        {
            if (this._vfxPlayer.PlayingAction == this._actions[i])
            {
                this._audioSource.volume = this._volumeCurves[i].Evaluate((float)this._vfxPlayer.Frame);
            }
        }
    }

    [SerializeField]
    private CustomAnimator _vfxPlayer;

    [SerializeField]
    private AudioSource _audioSource;

    [SerializeField]
    private string[] _actions;

    [SerializeField]
    private AnimationCurve[] _volumeCurves;
}
