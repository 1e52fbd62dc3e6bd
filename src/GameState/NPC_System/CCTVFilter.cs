/*
 * Gives the CCTV view its look. Start swaps the visible room's global volume profile for
 * cctvProfile and shows the filter object. Enabling hides the insanity and ECG indicators, and
 * disabling shows them again. OnEnable runs before Start, so the indicators are hidden first.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CCTVFilter : SingletonMB<CCTVFilter>
{
    [SerializeField] VolumeProfile cctvProfile;
    [SerializeField] GameObject cctvFilterObject;
    void OnEnable()
    {
        SingletonMB<GameManager>.Instance?.InsanityIndicator?.SetActive(false);
        SingletonMB<GameManager>.Instance?.ECGIndicator?.SetActive(false);
    }
    void OnDisable()
    {
        SingletonMB<GameManager>.Instance?.InsanityIndicator?.SetActive(true);
        SingletonMB<GameManager>.Instance?.ECGIndicator?.SetActive(true);
    }
    protected virtual void Start()
    {
        SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalVolumeLight.profile = cctvProfile;
        cctvFilterObject.SetActive(true);
    }
}
