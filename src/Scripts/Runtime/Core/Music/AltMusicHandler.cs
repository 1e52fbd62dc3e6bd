using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using MoreMountains.Feedbacks;
using System.Collections;
using TMPro; 

public class AltMusicHandler : MonoBehaviour
{
    [SerializeField]
    private MixedAudioPlayer m_OriginalMusic;

    [SerializeField]
    private MixedAudioPlayer m_AltMusic;

    private bool isOptionToggled;

    [SerializeField]
    UnityEvent continueSequence;

    /// <summary>
    /// The location that music is attached to.
    /// </summary>
    public GameObject altMusicLocation;

    /// <summary>
    /// The gameobject which is to display the instructions
    /// </summary>
    [SerializeField]
    private GameObject inGameTextObject;

    /// <summary>
    /// Holds the In-game text which is displayed during music listening.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI inGameText;

    /// <summary>
    /// Dropdown menu to select audios
    /// </summary>
    [SerializeField]
    TMP_Dropdown dropdown;

    /// <summary>
    /// Gets music name based off of the attached gameobject
    /// </summary>
    private string musicName => altMusicLocation.name;


    public void AltMusicCheck()
    {
        // Without the MaxStarsObtained key the toggle is ignored and the original music plays.
        if (GlobalSave.Current.HasKey("MaxStarsObtained"))
        {
            if (isOptionToggled)
            {
                m_AltMusic.PlayAudio();
            }
            else
            {
                m_OriginalMusic.PlayAudio();
            }
        }
        else
        {
            
            m_OriginalMusic?.PlayAudio();

        }
    }

    /// <summary>
    /// Unlocks the alternative music that matches the ending reached, then continues the sequence.
    /// </summary>
    public void EndingCheck()
    {
        // If alt music is off or there is no current game save, the sequence continues at once and
        // nothing is unlocked.
        if (SingletonMB<AudioManager>.Instance.IsAltMusicEnabled()
            && GameSave.Current != null)
        {
            // Hobo ending music takes priority: it is turned off and no track is unlocked.
            // Nightmare unlocks the title screen track and enables title alt music. Any other
            // difficulty unlocks the pizza track.
            if (SingletonMB<AudioManager>.Instance.IsHoboEndingMusicEnabled() == true)
            {
                SingletonMB<AudioManager>.Instance.HoboEndingMusic(false);

            }
            else if (GameSave.Current.Difficulty_Level == GameSave.CustomDifficulties.Nightmare)
            {
                SingletonMB<AudioManager>.Instance.TitleAltMusic(true);

                AlternativeMusicManager.UnlockAlternativeMusic("Title Screen");
            }
            else
            {
                AlternativeMusicManager.UnlockAlternativeMusic("Jeff's Pizza");
            }

            // continueSequence waits until the unlock reward has finished.
            StartCoroutine(EndCheck());
        }
        else
        {
            continueSequence.Invoke();
        }

    }

    private IEnumerator EndCheck()
    {
        // Polls once per frame. Hobo ending music is turned off on this path before continuing.
        while (AlternativeMusicManager.isRewardOngoing)
        {
            yield return null;
        }

        SingletonMB<AudioManager>.Instance.HoboEndingMusic(false);

        continueSequence?.Invoke();
    }

    void OnEnable()
    {
        // Every database entry whose title equals this object's name is applied, so with duplicate
        // titles the last one decides. If none match, the UI is left unchanged.
        foreach(AlternativeMusicData data in SingletonSO<AlternativeMusicDatabaseScript>.Instance.GetMusicData())
        {
            if(data.title == musicName)
            {
                bool isUnlocked = SingletonMB<AlternativeMusicManager>.Instance.HasUnlocked(data.saveIdentifier);

                // The dropdown is shown only once the track is unlocked. Until then the entry's
                // instruction text is shown instead.
                dropdown.gameObject.SetActive(isUnlocked);
                inGameTextObject.SetActive(!isUnlocked);
                if (!isUnlocked)
                {
                    inGameText.text = data.inGameText;
                }

            }
        }
    }

}
