/*
 * Public methods for a pause and settings menu: play a one-shot clip, start spark particles,
 * switch between four content panels, and hide the pause or settings panel. Each SetXContentOn
 * activates its own panel and deactivates the other three.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

public class AnimationEvents : MonoBehaviour
{
    public AudioSource menuAudio;
    public UIParticleSystem Sparks;
    public GameObject GraphicContent;
    public GameObject GameplayContent;
    public GameObject AudioContent;
    public GameObject ControlContent;

    public GameObject PausePanel;
    public GameObject SettingsPanel;
    
    public void playSoundEffect(AudioClip clip)
    {
        // PlayOneShot plays the clip on menuAudio without replacing the source's assigned clip.
        menuAudio.PlayOneShot(clip);
    }
    
    public void playSparks()
    {
        Sparks.StartParticleEmission();
    }

    public void SetGraphicsContentOn()
    {
        GraphicContent.SetActive(true);
        GameplayContent.SetActive(false);
        AudioContent.SetActive(false);
        ControlContent.SetActive(false);
    }
    public void SetGameplayContentOn()
    {
        GameplayContent.SetActive(true);
        GraphicContent.SetActive(false);
        AudioContent.SetActive(false);
        ControlContent.SetActive(false);
    }
    public void SetAudioContentOn()
    {
        AudioContent.SetActive(true);
        GraphicContent.SetActive(false);
        GameplayContent.SetActive(false);
        ControlContent.SetActive(false);
    }

    public void SetControlContentOn()
    {
        ControlContent.SetActive(true);
        GraphicContent.SetActive(false);
        GameplayContent.SetActive(false);
        AudioContent.SetActive(false);
    }

    public void SetPausePanelOff()
    {
        this.PausePanel.SetActive(false);
    }

    public void SetSettingsPanelOff()
    {
        this.SettingsPanel.SetActive(false);
    }


}
