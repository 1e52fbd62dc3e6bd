/*
 * Shows the battery level from BatterySystem's change callback as a count of 100-unit batteries
 * plus a fill for the current one, and plays a gauge animation chosen by that fill. It subscribes
 * in Start and unsubscribes in OnDestroy, in each case only if a BatterySystem exists at that
 * moment.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PrototypeBatteryUI : MonoBehaviour
{
    [SerializeField]
    private Image imageRef;
    [SerializeField]
    private Animator gaugeAnimator;
    [SerializeField]
    private TextMeshProUGUI batteryCount;

    void Start()
    {
        if(SingletonMB<BatterySystem>.Instance)
            SingletonMB<BatterySystem>.Instance.onBatteryChangeCallback += OnBatteryTextChange;
    }

    void OnDestroy()
    {
        if(SingletonMB<BatterySystem>.Instance)
            SingletonMB<BatterySystem>.Instance.onBatteryChangeCallback -= OnBatteryTextChange;
    }

    private void OnBatteryTextChange(float currentBattery)
    {
        float divide = 100f;
        float fillAmount = (currentBattery % divide);

        // Example: 250 leaves a remainder of 50, so the fill is 0.5 and the count is ceil(2.5) =
        // 3. For 200 the remainder is 0, but the fill is 1 and the count is 2. For 0 both the fill
        // and the count are 0.
        imageRef.fillAmount = currentBattery > 0f && fillAmount == 0f ? 1f : fillAmount / divide;

        var num = currentBattery / divide;

        int i = num > 0 ? Mathf.CeilToInt(num) : 0;

        batteryCount.text = i.ToString();
        if (gaugeAnimator != null && gaugeAnimator.gameObject.activeInHierarchy)
        {
            if (imageRef.fillAmount > 0.5f)
            {
                gaugeAnimator.Play("Full");
            }
            else if (imageRef.fillAmount < 0.5f && imageRef.fillAmount > 0.35f)
            {
                gaugeAnimator.Play("Mid");
            }
            else if (imageRef.fillAmount < 0.35f)
            {
                gaugeAnimator.Play("Low");
            }
        }

    }
}
