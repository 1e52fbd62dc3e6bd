/*
 * Holds a target object that event hooks set to nothing, to Oswald or to Spring Bonnie from the
 * GameManager singleton, and raises OnTargetIsPlayer only when the target is Oswald's object; the
 * two named setters do nothing when no GameManager exists.
 */
using UnityEngine;
using UnityEngine.Events;

public class InteractableDoorHelper : MonoBehaviour
{
    public GameObject Target;

    public UnityEvent OnTargetIsPlayer;

    public void SetTarget(GameObject Target)
    {
        this.Target = Target;
    }

    public void SetTargetNull()
    {
        SetTarget(null);
    }

    public void SetTargetOswald()
    {
        if (SingletonMB<GameManager>.Instance)
        {
            SetTarget(SingletonMB<GameManager>.Instance.Oswald.gameObject);
        }
    }

    public void SetTargetBonnie()
    {
        if (SingletonMB<GameManager>.Instance)
        {
            SetTarget(SingletonMB<GameManager>.Instance.SpringBonnie.gameObject);
        }
    }

    public void IfTargetIsPlayer()
    {
        // Oswald is treated as the player; a null target or a missing manager skips the event.
        if (SingletonMB<GameManager>.Instance && Target && Target == SingletonMB<GameManager>.Instance.Oswald.gameObject)
        {
            OnTargetIsPlayer?.Invoke();
        }
    }
}
