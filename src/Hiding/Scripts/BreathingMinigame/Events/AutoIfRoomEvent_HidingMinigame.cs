/// <summary>
/// AutoIfRoomEvent that also stops Start run when minigame fails, otherwise might restart when such a situation occurs
/// </summary>
public class AutoIfRoomEvent_HidingMinigame : AutoIfRoomEvent
{
    public HidingGameHousekeeping Housekeeping;

    void Awake()
    {
        // Housekeeping must be assigned before Awake. The listener is removed in OnDestroy so a
        // destroyed object is not called on failure.
        Housekeeping.OnMinigameFailed.AddListener(StopCoroutines);
    }

    void OnDestroy()
    {
        Housekeeping.OnMinigameFailed.RemoveListener(StopCoroutines);
    }

    void StopCoroutines()
    {
        StopAllCoroutines();
    }
}
