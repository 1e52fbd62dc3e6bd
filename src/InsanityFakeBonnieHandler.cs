/*
 * Spawns a fake Bonnie beside Oswald. On every physics step it raycasts from oswaldWallRCPt in
 * Oswald's facing direction to detect a wall. It then recomputes a spawn x: ahead of Oswald when
 * the way is clear, behind him when a wall lies within WallCheckDistance. TrySpawn starts a
 * coroutine that waits bonnieSpawnInterval, instantiates the prefab at that x and reports the
 * spawned flag to BaseInsanitySystem. While a Bonnie exists, a later TrySpawn destroys it if the
 * room has changed. isSpawningCoroutRunning stops a second coroutine from starting while one is
 * waiting.
 */
using System.Collections;
using UnityEngine;

public class InsanityFakeBonnieHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject fakeBonnieObject;

    [SerializeField]
    private float destroyDistanceOffse = 0.3f;

    [SerializeField]
    private float WallCheckDistance = 2f;

    [SerializeField]
    private float yPosOffsetRaycast = 3.5f;

    [SerializeField]
    private int bonnieSpawnChance = 5;

    [SerializeField]
    private GameObject oswaldObjectRef;

    [SerializeField]
    private float bonnieSpawnInterval;

    [SerializeField]
    private float minSpawnDistance = 1.5f;

    [SerializeField]
    private float maxSpawnDistance = 2.5f;

    [SerializeField]
    private Transform oswaldWallRCPt;

    private IEnumerator fakeBonnie_corout;

    private GameObject current_FakeBonnieOnScreen;

    private bool isFacingWall;

    private bool isSpawningCoroutRunning;

    private Oswald oswaldScriptRef;

    private float newXPosition;

    private bool _doorFlag;

    public GameObject pub_oswaldGORef => oswaldObjectRef;

    private void Awake()
    {
        // Cached in Awake so that Start and FixedUpdate can read and set the facing direction.
        oswaldScriptRef = oswaldObjectRef.GetComponent<Oswald>();
    }

    private void Start()
    {
        SingletonMB<BaseInsanitySystem>.Instance.SetOswaldRef(oswaldObjectRef);
        ResolveInitialFacingDirection();
    }

    private void FixedUpdate()
    {
        ShootRaycastFromPlayerPosition();
    }

    public void TrySpawn()
    {
        if (current_FakeBonnieOnScreen != null)
        {
            // The current room is compared with the room the insanity system last stored; on a
            // change it stores the new room, destroys the Bonnie and sets the spawned flag to
            // true.
            if (SingletonMB<LocationManager>.Instance.CurrentRoomName != SingletonMB<BaseInsanitySystem>.Instance.CurrentRoom)
            {
                SingletonMB<BaseInsanitySystem>.Instance.SetCurrentRoom(SingletonMB<LocationManager>.Instance.CurrentRoomName);
                Debug.LogError("[InsanityFakeBonnieHandler] Destroying current fake Bonnie since we switched rooms. Restarting Coroutine if not near a wall to prevent out of bounds spawning.");
                DestroyFakeBonnieObject();
                SingletonMB<BaseInsanitySystem>.Instance.SetSpawnedFlag(isSpawned: true);
            }
        }
        else if (!isSpawningCoroutRunning)
        {
            // A new delayed spawn starts only when no Bonnie is on screen and no coroutine is
            // waiting.
            InitializeFakeBonnieSpawn();
        }
    }

    private void InitializeFakeBonnieSpawn()
    {
        fakeBonnie_corout = SetDelayBeforeSpawningFakeBonnie();
        StartCoroutine(fakeBonnie_corout);
    }

    private void ShootRaycastFromPlayerPosition()
    {
        Vector3 direction = ((oswaldScriptRef.FacingDirection == AbsoluteDirectionEnum.East) ? Vector3.right : Vector3.left);
        // Only colliders on the layers in this mask count as walls.
        int layerMask = 64;
        isFacingWall = Physics.Raycast(oswaldWallRCPt.position, oswaldWallRCPt.TransformDirection(direction), out var hitInfo, WallCheckDistance, layerMask);
        // On a miss hitInfo.distance is zero, so the debug ray has no length.
        Debug.DrawRay(oswaldWallRCPt.position, oswaldWallRCPt.TransformDirection(direction) * hitInfo.distance, Color.yellow);
        HandleNewXPosition();
    }

    private void SpawnFakeBonnie()
    {
        try
        {
            // The y and z come from Oswald, so only x differs from his position.
            Vector3 position = new Vector3(newXPosition, oswaldObjectRef.transform.position.y, oswaldObjectRef.transform.position.z);
            current_FakeBonnieOnScreen = Object.Instantiate(fakeBonnieObject, position, Quaternion.identity);
            SingletonMB<BaseInsanitySystem>.Instance.SetSpawnedFlag(isSpawned: true);
        }
        catch (System.Exception)
        {
            // Any exception during instantiation destroys the current object and clears the
            // spawned flag.
            Debug.LogError("[InsanityFakeBonnieHandler] Fake Bonnie was accidentally spawned out of bounds. Destroying current object and stopping coroutine");
            DestroyFakeBonnieObject();
            SingletonMB<BaseInsanitySystem>.Instance.SetSpawnedFlag(isSpawned: false);
        }
        // The flag is cleared in both outcomes so that TrySpawn can start another spawn.
        isSpawningCoroutRunning = false;
    }

    private void ResolveInitialFacingDirection()
    {
        SpriteRenderer componentInChildren = oswaldObjectRef.GetComponentInChildren<SpriteRenderer>();
        if ((bool)componentInChildren)
        {
            Debug.LogError("[InsanityFakeBonnieHandler] Sprite Renderer found. Resolving facing direction.");
            // An unflipped sprite counts as facing East and a flipped one as West; with no
            // SpriteRenderer, East is the default.
            if (!componentInChildren.flipX)
            {
                oswaldScriptRef.FacingDirection = AbsoluteDirectionEnum.East;
            }
            else
            {
                oswaldScriptRef.FacingDirection = AbsoluteDirectionEnum.West;
            }
        }
        else
        {
            Debug.LogError("[InsanityFakeBonnieHandler] No Sprite Renderers found. Setting default facing direction.");
            oswaldScriptRef.FacingDirection = AbsoluteDirectionEnum.East;
        }
    }

    private void HandleNewXPosition()
    {
        // Example: Oswald at x 10 facing East with distances 1.5 to 2.5 gives x between 11.5 and
        // 12.5 with no wall, and between 7.5 and 8.5 with a wall; facing West mirrors this.
        if (oswaldScriptRef.FacingDirection == AbsoluteDirectionEnum.West)
        {
            if (isFacingWall)
            {
                newXPosition = oswaldObjectRef.transform.position.x + Random.Range(minSpawnDistance, maxSpawnDistance);
            }
            else
            {
                newXPosition = oswaldObjectRef.transform.position.x + (0f - Random.Range(minSpawnDistance, maxSpawnDistance));
            }
        }
        else if (oswaldScriptRef.FacingDirection == AbsoluteDirectionEnum.East)
        {
            if (isFacingWall)
            {
                newXPosition = oswaldObjectRef.transform.position.x + (0f - Random.Range(minSpawnDistance, maxSpawnDistance));
            }
            else
            {
                newXPosition = oswaldObjectRef.transform.position.x + Random.Range(minSpawnDistance, maxSpawnDistance);
            }
        }
        else
        {
            // Any other direction leaves newXPosition at its last value.
            Debug.LogError($"[InsanityFakeBonnieHandler] Facing Direction {oswaldScriptRef.FacingDirection}");
        }
    }

    private void DestroyFakeBonnieObject()
    {
        Object.Destroy(current_FakeBonnieOnScreen);
        isSpawningCoroutRunning = false;
    }

    private IEnumerator SetDelayBeforeSpawningFakeBonnie()
    {
        Debug.Log("[InsanityFakeBonnieHandler] Start Fake Bonnie Coroutine");
        // The flag is checked again here; if it is already set, the coroutine ends without
        // spawning.
        if (!isSpawningCoroutRunning)
        {
            isSpawningCoroutRunning = true;
            yield return new WaitForSeconds(bonnieSpawnInterval);
            SpawnFakeBonnie();
            isSpawningCoroutRunning = false;
        }
    }
}
