/*
 * Loads a prefab by name asynchronously, instantiates it near the camera and keeps the instance so
 * HasActiveJumpscare reports whether it still exists.
 */
using NoxLibrary;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class JumpscareManager : SingletonMB<JumpscareManager>
{
    GameObject activeJumpscare;

    /// <summary>
    /// Unity's object conversion makes this false once the instance is destroyed.
    /// </summary>
    public bool HasActiveJumpscare => activeJumpscare;

    void Start()
    {
        activeJumpscare = null;
    }

    public async static void SpawnJumpscare(string jumpscareName)
    {
        if(Instance == null) return;

        var jumpscarePrefab = await SingletonSO<PrefabCollectionScript>.Instance.TryGetPrefabAsync(jumpscareName);
        if (jumpscarePrefab) 
            Instance.activeJumpscare = Instantiate(jumpscarePrefab, Camera.main.transform.position + Vector3.forward * 10f, Quaternion.identity);
    }
}
