/*
 * Ties animation frames to audio. At Start, each valid AudioActionInfo hands its AudioPlayer.Play
 * to CustomAnimator.OnFrameExtend once per listed action name and frame, so one player serves all
 * of that entry's frames. Registration runs only at Start, so entries changed later are not picked
 * up.
 */
using UnityEngine;
using UnityEngine.Events;

public class CustomAnimatorAudioHook : MonoBehaviour
{
    [Header("Extendable Frames Scripting Only.")]
    [SerializeField] private CustomAnimator CustomAnimator;

    [Space]
    [Header("Audio Hook")]
    [Tooltip("Select a Mixed Audio Player to plat an audio when certain hook is called by an animation.")]
    [SerializeField] private AudioActionInfo[] m_actionAudioCollection;

    private void Start()
    {
        foreach(var actionAudio in m_actionAudioCollection)
        {
            if(actionAudio.isValid)
            {
                foreach(var actionFrame in actionAudio.Actions)
                    this.CustomAnimator.OnFrameExtend(actionFrame.ActionName, actionFrame.Frame, actionAudio.AudioPlayer.Play);
            }
        }
    }
}

[System.Serializable]
public struct AudioActionInfo
{
    public string Name;
    public ActionFrameInfo[] Actions;
    public AudioClipRandomizer AudioPlayer;                  //source

    /// <summary>
    /// Start skips an entry whose Actions is null or empty, or whose player is missing or
    /// destroyed.
    /// </summary>
    public bool isValid => Actions != null && Actions.Length > 0 && AudioPlayer;
}
