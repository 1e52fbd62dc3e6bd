/*
 * Shows or hides the battery panel when Oswald's reload event fires. Each frame it fills the
 * reload timer from the hold time that FlashlightSystem reports.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BatteryPanelUI : MonoBehaviour
{
    [SerializeField] GameObject batteryPanel;
    [SerializeField] Image reloadTimerFill;

    private void Start()
    {
        OswaldController.OnReloadingFlashlight.AddListener(SetBatteryPanelActiveState);
    }

    private void OnDestroy()
    {
        OswaldController.OnReloadingFlashlight.RemoveListener(SetBatteryPanelActiveState);
    }

    private void Update()
    {
        // Held seconds divided by RELOAD_DURATION (1), so half a second reads 0.5; when no hold is
        // active the fill is 0.
        reloadTimerFill.fillAmount = FlashlightSystem.StopTimingInput() / FlashlightSystem.RELOAD_DURATION;
    }

    public void SetBatteryPanelActiveState(bool flag)
    {
        batteryPanel.SetActive(flag);
    }
}
