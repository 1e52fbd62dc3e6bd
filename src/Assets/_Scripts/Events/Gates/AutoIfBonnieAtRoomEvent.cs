/*
 * On each enable, waits until RoomNameToListen is non-empty, a BonnieController instance exists
 * and its CurrentRoom equals that name, then invokes OnEvent once.
 */
using NoxLibrary;
using UnityEngine;
using UnityEngine.Events;

public class AutoIfBonnieAtRoomEvent : MonoBehaviour
{
    public string RoomNameToListen = string.Empty;
    public UnityEvent OnEvent;
    
    private void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => 
        RoomNameToListen != string.Empty 
        && SingletonMB<BonnieController>.Instance
        && SingletonMB<BonnieController>.Instance.CurrentRoom != string.Empty
        && SingletonMB<BonnieController>.Instance.CurrentRoom == RoomNameToListen
        ), () => OnEvent?.Invoke()
        );
    }
}
