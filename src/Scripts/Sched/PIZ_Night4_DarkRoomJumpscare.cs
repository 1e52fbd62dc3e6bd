/*
 * On each enable, waits until no text box is in view, no scene is loading, Bonnie is in another
 * room and not chasing, and the flicker is in a dark phase after at least two dark phases, then
 * raises OnDarkRoomJumpscareMet. A missing singleton keeps the wait going.
 */
using UnityEngine;
using UnityEngine.Events;

public class PIZ_Night4_DarkRoomJumpscare : MonoBehaviour
{
    public UnityEvent OnDarkRoomJumpscareMet;

    private void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<TextBox>.Instance && 
                                               !SingletonMB<TextBox>.Instance.IsInView && 
                                               SingletonMB<SceneFader>.Instance && 
                                               !SingletonMB<SceneFader>.Instance.LoadingScene &&
                                               SingletonMB<BonnieController>.Instance && 
                                               !SingletonMB<BonnieController>.Instance.IsSameRoom && 
                                               !SingletonMB<BonnieController>.Instance.IsChasingMode && 
                                               PIZ_Night4_Flicker.IsInactive && 
                                               PIZ_Night4_Flicker.FlickerCount >= 2), () =>
        {
            OnDarkRoomJumpscareMet?.Invoke();
        });
    }
}
