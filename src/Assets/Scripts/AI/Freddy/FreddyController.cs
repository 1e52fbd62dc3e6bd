/*
 * Exposes a FreddyBlock as Freddy's animatronic controller singleton and adds itself to
 * LocationManager's active animatronic controllers from Awake until OnDestroy. TryRun starts the
 * peek behaviour only once the entry event is recorded in the save. The enable and disable methods
 * switch it directly.
 */
using UnityEngine;
using ZALRIVAN;

public class FreddyController : SingletonMB<FreddyController>, IAnimatronicController
{
    [SerializeField]
    FreddyBlock freddyBlockBehavior;
    [SerializeField]
    bool forceEnable = false;

    bool isEnabled;

    public FreddyBlock FreddyBlockBehavior => freddyBlockBehavior;
    public bool IsEnabled => isEnabled;

    /// <summary>
    /// The first call after the event is completed enables the block; later calls return true
    /// without calling EnableFreddyBehavior again.
    /// </summary>
    public bool TryRun()
    {
        if (GameSave.Current.EventsCompleted.Contains(SECURITY_ROOM_EVENT_KEY) && !isEnabled)
        {
            isEnabled = true;
            freddyBlockBehavior.EnableFreddyBehavior();
            return isEnabled;
        }

        return isEnabled;
    }

    public void EnableFreddyBehavior()
    {
        isEnabled = true;
        freddyBlockBehavior.EnableFreddyBehavior();
    }

    public void DisableFreddyBehavior()
    {
        isEnabled = false;
        freddyBlockBehavior.DisableFreddyBehavior();
    }

    void OnEnable()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Add(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Remove(this);
    }

    private static string SECURITY_ROOM_EVENT_KEY = "OnEntryFirstTime";
}
