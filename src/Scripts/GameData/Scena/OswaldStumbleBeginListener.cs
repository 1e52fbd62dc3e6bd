// The game's own missing class: the scene's listener for Oswald starting to stumble; runs its event each time he does.
using UnityEngine.Events;

public class OswaldStumbleBeginListener : SingletonMB<OswaldStumbleBeginListener>
{
    public UnityEvent OnStumbleBegin;

    public void ReceiveEvent() => OnStumbleBegin?.Invoke();
}
