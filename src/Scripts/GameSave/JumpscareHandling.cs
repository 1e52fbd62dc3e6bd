/*
 * On enable, waits until a jumpscare is ready and BonnieController reports IsSameRoom, with a
 * missing instance counting as false. It then fires the event, clears the ready flag and resets
 * the save's jumpscare status count.
 */
using UnityEngine;

public class JumpscareHandling : MonoBehaviour
{
    [SerializeField] private UnityEngine.Events.UnityEvent OnJumpscareEvent;

    private void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => (LocationManager.Instance?.JumpscareReady ?? false) && (BonnieController.Instance?.IsSameRoom ?? false)), delegate 
        {
            OnJumpscareEvent?.Invoke();
            LocationManager.Instance?.SetJumpscareReady(false);
            GameSave.Current.ClearJumpscareStatusCount();
        });
    }
}
