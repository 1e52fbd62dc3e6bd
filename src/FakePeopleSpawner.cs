/*
 * Spawns fake people in the pizzeria. After the location and room checks, it finds the leftmost
 * door of the current room. It then places either one actor or a shuffled line of all actors near
 * Oswald and tweens them to that door while the alpha handlers fade them. GetLeftDoor must run
 * before GetSpawnPosition, because the distance check and the cancel flag both depend on it. Each
 * actor disables itself on arrival, and the event sound stays on until no actor is active.
 */
using System;
using UnityEngine;

public class FakePeopleSpawner : MonoBehaviour
{
    [SerializeField]
    private float _spawnChance = 0.01f;
    [SerializeField]
    private float _groupSpawnPercent = 0.15f;
    [SerializeField]
    private float _groupSpacing = 0.5f;
    [SerializeField]
    private float _zPosSpread = 0.3f;
    [SerializeField]
    private float _doorSpawnOffset = 3f;
    [SerializeField]
    private string[] _WhiteListedRooms;
    [SerializeField]
    private Transform[] _childrenGO;
    [SerializeField]
    private FakePeopleAlphaHandler[] _alphaHandlers;
    [SerializeField]
    private GameObject _eventSFX;

    private Transform _leftDoor;

    private Vector3 _spawnPos;

    private bool _cancelSpawn;

    private Oswald Oswald => SingletonMB<GameManager>.Instance.Oswald;

    private void SetRefs()
    {
        // The true argument includes inactive children, so handlers on hidden actors are found
        // too.
        _alphaHandlers = GetComponentsInChildren<FakePeopleAlphaHandler>(true);
    }

    public void TrySpawn()
    {
        // Spawning goes ahead only when the location short code is "PIZ" and the visible room is
        // white-listed; otherwise it logs and returns.
        if (SingletonMB<LocationManager>.Instance.LocationShort != "PIZ")
        {
            Debug.Log("INSANITY - FAKE PEOPLE: WE'RE NOT IN THE PIZZERIA, ABORTING SPAWN");
            return;
        }
        if (!IsRoomValid())
        {
            Debug.Log("INSANITY - FAKE PEOPLE: ROOM IS NOT WHITE LISTED, ABORTING SPAWN");
            return;
        }
        Spawn();
    }

    private void Spawn()
    {
        _leftDoor = GetLeftDoor();
        GetSpawnPosition();
        // The flag is cleared here so that a later attempt in a room with two or more doors is not
        // blocked.
        if (_cancelSpawn)
        {
            _cancelSpawn = false;
            Debug.Log("INSANITY - FAKE PEOPLE: THERE'S ONLY ONE DOOR IN THIS ROOM, ABORTING SPAWN");
            return;
        }
        _eventSFX.SetActive(value: true);
        // Random.value lies between 0 and 1, so with the default 0.15 about 15 percent of spawns
        // line up every actor; the rest move one randomly chosen actor.
        if (UnityEngine.Random.value < _groupSpawnPercent)
        {
            ShuffleActors();
            for (int i = 0; i < _childrenGO.Length; i++)
            {
                SpawnActor(_childrenGO[i], i);
            }
        }
        else
        {
            int num = UnityEngine.Random.Range(0, _childrenGO.Length);
            SpawnActor(_childrenGO[num]);
        }
        Debug.Log("INSANITY - FAKE PEOPLE: SUCCESSFULLY SPAWNED");
        SingletonMB<BaseInsanitySystem>.Instance.FXHandler.SetSpawnNPCs();
    }

    private bool IsRoomValid()
    {
        bool result = false;
        for (int i = 0; i < _WhiteListedRooms.Length; i++)
        {
            // The comparison ignores case, and an empty white list lets no room pass.
            if (SingletonMB<LocationManager>.Instance.VisibleRoomName.Equals(_WhiteListedRooms[i], StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return result;
    }

    private void ShuffleActors()
    {
        for (int i = _childrenGO.Length - 1; i > 0; i--)
        {
            // Integer Random.Range excludes its upper bound, so j runs from 0 to i-1 and slot i
            // always swaps with an earlier slot.
            int j = UnityEngine.Random.Range(0, i);
            Transform swapped = _childrenGO[i];
            _childrenGO[i] = _childrenGO[j];
            _childrenGO[j] = swapped;
        }
    }

    private void SpawnActor(Transform actor, int id = 0)
    {
        Vector3 position = _spawnPos;
        // Group members step right by id times spacing; for example, id 2 with spacing 0.5 sits
        // 1.0 further along x.
        position.x += id * _groupSpacing;
        // Depth is taken from the door and jittered by up to plus or minus _zPosSpread.
        position.z = _leftDoor.position.z + UnityEngine.Random.Range(0f - _zPosSpread, _zPosSpread);
        actor.position = position;
        actor.SetActive(true);
        // Using the distance as the tween time gives a constant speed of one unit per second, so
        // an actor 4 units away takes 4 seconds.
        float time = Vector3.Distance(actor.position, _leftDoor.position);
        LeanTween.move(actor.gameObject, _leftDoor.position, time).setOnUpdate(UpdateActorAlphas).setEase(LeanTweenType.linear)
            .setOnComplete((Action)delegate
            {
                CleanUp(actor.gameObject);
            });
    }

    private void GetSpawnPosition()
    {
        _spawnPos = SingletonMB<GameManager>.Instance.Oswald.transform.position;
        // When Oswald is within 1 unit of the left door, the start x moves _doorSpawnOffset to the
        // right of the door.
        if (Vector3.Distance(SingletonMB<GameManager>.Instance.Oswald.transform.position, _leftDoor.transform.position) < 1f)
        {
            _spawnPos.x = _leftDoor.position.x + _doorSpawnOffset;
        }
    }

    private Transform GetLeftDoor()
    {
        float num = float.PositiveInfinity;
        Transform result = null;
        InteractableDoor[] interactableDoors = SingletonMB<LocationManager>.Instance.CurrentRoom.InteractableDoors;
        // Fewer than two doors marks the spawn as cancelled, but the scan still runs and its
        // result is still returned.
        if (interactableDoors.Length < 2)
        {
            _cancelSpawn = true;
        }
        for (int i = 0; i < interactableDoors.Length; i++)
        {
            if (interactableDoors[i].transform.position.x < num)
            {
                result = interactableDoors[i].transform;
                num = result.position.x;
            }
        }
        for (int j = 0; j < _alphaHandlers.Length; j++)
        {
            // Every alpha handler receives the chosen door as its destination before any actor
            // moves.
            _alphaHandlers[j].SetDestination(result);
        }
        return result;
    }

    private void UpdateActorAlphas(float t)
    {
        for (int i = 0; i < _alphaHandlers.Length; i++)
        {
            if (_alphaHandlers[i].isActiveAndEnabled)
            {
                _alphaHandlers[i].UpdateAlpha();
            }
        }
    }

    private void CleanUp(GameObject disableActor)
    {
        disableActor.SetActive(value: false);
        bool flag = true;
        for (int i = 0; i < _childrenGO.Length; i++)
        {
            // The AND stays true only while no actor is active in the hierarchy, so the sound
            // stops only after the last one is disabled.
            flag &= !_childrenGO[i].gameObject.activeInHierarchy;
        }
        if (flag)
        {
            Debug.Log("INSANITY - FAKE PEOPLE: ALL ACTORS DISABLED");
            _eventSFX.SetActive(value: false);
        }
    }
}
