/*
 * Activates one randomly chosen child FakeNPC each time the FX handler raises OnSpawnFakeNPC,
 * listening only while enabled.
 */
using UnityEngine;

public class FakeNPCManager : MonoBehaviour
{
    [SerializeField] private FakeNPC[] _fakeNPCs;

    private void OnEnable()
    {
        SingletonMB<BaseInsanitySystem>.Instance.FXHandler.OnSpawnFakeNPC += SpawnRandomFakeNPC;
    }

    private void OnDisable()
    {
        SingletonMB<BaseInsanitySystem>.Instance.FXHandler.OnSpawnFakeNPC -= SpawnRandomFakeNPC;
    }

    private void SetRefs()
    {
        _fakeNPCs = transform.GetComponentsInChildren<FakeNPC>(true);
    }

    public void SpawnRandomFakeNPC()
    {
        // The integer Range excludes Length, so any index can be picked, including an NPC already
        // active.
        var randomIndex = Random.Range(0, _fakeNPCs.Length);
        var fakeNPCToSpawn = _fakeNPCs[randomIndex];
        fakeNPCToSpawn.gameObject.SetActive(true);
    }
}
