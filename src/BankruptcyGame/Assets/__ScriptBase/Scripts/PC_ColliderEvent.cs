/*
 * Forwards 2D trigger enter and exit by objects tagged Player to UnityEvents while active is true.
 * onEnter receives this object, and onExit receives the player's object.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BoxCollider2D))]
public class PC_ColliderEvent : MonoBehaviour
{
    [SerializeField]
    private UnityEvent<GameObject> onExit;
    [SerializeField]
    private UnityEvent<GameObject> onEnter;

    /// <summary>
    /// Clearing this mutes both events; PC_Room clears it once its cleanup is complete.
    /// </summary>
    public bool active = true;
    
    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player") || !active)
        {
            return;
        }
        onExit?.Invoke(other.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player")  || !active)
        {
            return;
        }
        
        onEnter?.Invoke(gameObject);
    }
}
