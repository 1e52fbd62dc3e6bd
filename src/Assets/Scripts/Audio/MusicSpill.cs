/*
 * Starts the loop of altClip when AudioManager reports IsDinAreaPastAltMusicEnabled, otherwise the
 * loop of originalClip.
 */
using UnityEngine;

public class MusicSpill : MonoBehaviour
{
    public MixedAudioPlayer originalClip;
    public MixedAudioPlayer altClip;
    public void PlayMusicSpill()
    {
        if (AudioManager.Instance.IsDinAreaPastAltMusicEnabled())
        {
            altClip.PlayLoop();
        }
        else
        {
            originalClip.PlayLoop();
        }
    }
}
