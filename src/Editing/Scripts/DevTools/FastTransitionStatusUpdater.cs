/*
 * Every frame, reads the saved fast-transition integer and shows ON only when it equals 1, and OFF
 * otherwise, including when it is unset.
 */
using TMPro;
using UnityEngine;

public class FastTransitionStatusUpdater : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Info;

    public void UpdateStatus()
    {

        int FT = GlobalSave.Current.GetInt("FAST_TRANSITION_KEY", 0);
        Info.text = FT == 1 ? "ON" : "OFF";
    }

    void Update()
    {
        UpdateStatus();
    }
}
