/*
 * Every frame, reads the saved skip-splash integer and shows ON when it equals 1, and OFF for any
 * other or missing value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;

public class SkipSplashStatusUpdater : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Info;

    public void UpdateStatus()
    {

        int SK = GlobalSave.Current.GetInt("SKIP_SPLASH_KEY", 0);
        Info.text = SK == 1 ? "ON" : "OFF";
    }

    void Update()
    {
        UpdateStatus();
    }
}
