// The game's own missing type: fires its event once the player is in the given room; its Start is a coroutine that waits for it.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AutoIfRoomEvent : MonoBehaviour
{
    public string Room;
    public UnityEvent OnRoomMatched;

    private IEnumerator Start()
    {
        yield return new WaitUntil(() => Oswald.CurrentRoom == Room);
        OnRoomMatched?.Invoke();
    }
}
