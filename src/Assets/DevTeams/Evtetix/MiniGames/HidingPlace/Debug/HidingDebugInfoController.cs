/*
 * Refreshes hiding debug readouts every frame while GameManager has a SpringBonnie. It pulls
 * straight-line distance, distance-based and current find chances, the hiding-spot reuse penalty,
 * rooms away, door distance and whether hiding is allowed, mostly from HidingLocationManager.
 */
using TMPro;
using UnityEngine;

public class HidingDebugInfoController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI bonnieDistanceTMP;
    [SerializeField] private TextMeshProUGUI bonniePathDistanceTMP;
    [SerializeField] private TextMeshProUGUI bonnieSameRoomTMP;
    [SerializeField] private TextMeshProUGUI bonnieDistanceFindChanceTMP;
    [SerializeField] private TextMeshProUGUI currentFindChanceTMP;
    [SerializeField] private TextMeshProUGUI currentHidingSpotReusePenalty;

    [SerializeField] private TextMeshProUGUI bonnieHowManyRoomsAway;
    [SerializeField] private TextMeshProUGUI distanceFromDoor;

    [SerializeField] private TextMeshProUGUI isAbleToHide;

    // Update is called once per frame
    void Update()
    {
        // The null-conditional lets a missing GameManager skip the whole block, so the labels keep
        // their last text.
        if (SingletonMB<GameManager>.Instance?.SpringBonnie)
        {
            bonnieDistanceTMP.text = "Line distance: " + SingletonMB<HidingLocationManager>.Instance?.GetStraightDistance();

            // Chances are multiplied by 100 for display, so 0.35 shows as "35%".
            bonnieDistanceFindChanceTMP.text = "Find chance (distance): " + SingletonMB<HidingLocationManager>.Instance?.GetDistanceFindChance() * 100 + "%";            
            
            // Read from a static field, not through the singleton instance.
            currentFindChanceTMP.text = "Current find chance (distance): " + HidingLocationManager.currentFindChance * 100 + "%";

            currentHidingSpotReusePenalty.text = "Hiding spot reuse penalty: " + SingletonMB<HidingLocationManager>.Instance?.GetCurrentHidingSpotReusePenalty() * 100 + "%";

            bonnieHowManyRoomsAway.text = "Rooms Away: " + SingletonMB<HidingLocationManager>.Instance?.GetRoomsAway();

            // Door distance is shown only while chasing and exactly one room away. Otherwise only
            // the bare label is written.
            if (SingletonMB<BonnieController>.Instance.IsChasingMode && SingletonMB<HidingLocationManager>.Instance?.GetRoomsAway() == 1)
            {
                distanceFromDoor.text = "Bonnie next room door distance: " + SingletonMB<HidingLocationManager>.Instance?.GetBonnieDistanceToNextRoomDoor();
            }
            else
            {
                distanceFromDoor.text = "Bonnie next room door distance: ";
            }

            isAbleToHide.text = "Able to hide: " + HidingLocationManager.isAbleToHide;
        }
    }
}
