/*
 * Tracks one room of the cleanup game. CleanUp counts cleaned items and hides each item; once the
 * required count is reached it fires the finished event and switches off the room's collider and
 * collider event. PlayerIn and SpawnIn move the player and centre the camera on the room.
 * OnPlayerIn fires firstEnter only on the first call, and components and the camera are fetched
 * lazily and cached.
 */
using UnityEngine;
using UnityEngine.Events;

public class PC_Room : MonoBehaviour
{
    [SerializeField]
    private int requiredCleanup = 5;
    [SerializeField]
    private bool dontDestroyLastOne;
    [SerializeField]
    private Transform spawnPosition;
    [SerializeField] 
    private UnityEvent firstEnter;
    [SerializeField]
    private UnityEvent onAnyClean;
    [SerializeField]
    private UnityEvent onFinishedCleanup;

    private int _currentCleanup;
    
    private Transform _cameraTransform;
    private BoxCollider2D _collider2D;
    private PC_ColliderEvent _event;

    private bool _playerFirstIn = true;

    public void CleanUp(GameObject item)
    {
        _currentCleanup++;
        onAnyClean?.Invoke();
        // With requiredCleanup 5, the fifth call finishes the room; because the test is >=, any
        // further call fires onFinishedCleanup again.
        var isCleanedUp = _currentCleanup >= requiredCleanup;
        if (isCleanedUp)
        {
            onFinishedCleanup?.Invoke();
            ColliderEvent.active = false;
            BoxCollider2D.enabled = false;
        }
        // Items are deactivated unless dontDestroyLastOne is set and the room is finished, which
        // keeps the finishing item active.
        item.SetActive(dontDestroyLastOne && isCleanedUp);
    }

    /// <summary>
    /// Unity's null check also catches destroyed objects, so a destroyed cached object is fetched
    /// again.
    /// </summary>
    private Transform CameraTransform => _cameraTransform != null ? _cameraTransform : _cameraTransform = Camera.main.transform;

    private BoxCollider2D BoxCollider2D => _collider2D != null ? _collider2D : _collider2D = GetComponent<BoxCollider2D>();
    private PC_ColliderEvent ColliderEvent => _event != null ? _event : _event = GetComponent<PC_ColliderEvent>();

    /// <summary>
    /// Puts the player at spawnPosition, whereas SpawnIn uses the room's centre; both keep the
    /// player's z and set the camera's z to 0.
    /// </summary>
    public void PlayerIn(GameObject player)
    {
        player.transform.position = new Vector3(spawnPosition.position.x, spawnPosition.position.y, player.transform.position.z);
        CameraTransform.position = new Vector3(transform.position.x, transform.position.y, 0);
    }

    public void SpawnIn(GameObject player)
    {
        player.transform.position = new Vector3(transform.position.x, transform.position.y, player.transform.position.z);
        CameraTransform.position = new Vector3(transform.position.x, transform.position.y, 0);
    }

    public void OnPlayerIn()
    {
        if (_playerFirstIn)
        {
            _playerFirstIn = false;
            firstEnter?.Invoke();
        }
    }
}
