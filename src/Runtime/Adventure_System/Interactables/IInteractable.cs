// The game's own missing type: something a character can interact with (Oswald faces it and runs its interaction).
using UnityEngine;

public interface IInteractable
{
    Vector3 Position { get; }
    void OnInteract(Component sender);
}
