using System;
using System.Linq;
using System.Threading.Tasks;
using LazyMagic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using LazyMagic.Property.Attributes;
using Object = UnityEngine.Object;
#if UNITY_EDITOR
using UnityEditor;
#endif
 
[CreateAssetMenu(fileName = "PrefabCollection", menuName = "Scriptable Object Singleton/Prefab Collection")]
public class PrefabCollectionScript : SingletonSO<PrefabCollectionScript>
{
  [Serializable]
  private struct PrefabData
  {
    public string name;
    public AssetReference assetRef;
  }
  
  [SerializeField] private PrefabData[] PrefabDataCollection;

  public async Task<GameObject> TryGetPrefabAsync(string name)
  {
    var prefabAssetRef = PrefabDataCollection?.FirstOrDefault(x => name.Equals(x.name, StringComparison.OrdinalIgnoreCase)).assetRef;

    if (prefabAssetRef is not null) 
      return prefabAssetRef.IsValid() 
        ? (GameObject)await prefabAssetRef.OperationHandle.Task 
        : await prefabAssetRef.LoadAssetAsync<GameObject>().Task;
    return null;
  }
  
  public GameObject TryGetPrefab(string name)
  {
    var prefabAssetRef = PrefabDataCollection?.FirstOrDefault(x => name.Equals(x.name, StringComparison.OrdinalIgnoreCase)).assetRef;

    if (prefabAssetRef is not null)
      return prefabAssetRef.IsValid()
        ? (GameObject)prefabAssetRef.OperationHandle.WaitForCompletion()
        : prefabAssetRef.LoadAssetAsync<GameObject>().WaitForCompletion();
    return null;
  }

  public async Task LoadAsset(string name)
  {
    var prefabAssetRef = PrefabDataCollection?.FirstOrDefault(x => name.Equals(x.name, StringComparison.OrdinalIgnoreCase)).assetRef;
    if (prefabAssetRef is not null)
    {
      if (!prefabAssetRef.IsValid())
        await prefabAssetRef.LoadAssetAsync<GameObject>().Task;
    }
  }
  
  public void UnloadAsset(string name)
  {
    
  }
}
