// Stand-in for Unity's Addressables package: AssetReference, an asset named by its key and loaded on demand.
// Here the key is a Resources path and loading completes at once.
using System;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";

        public Object Asset { get; private set; }

        public bool IsValid() => Asset;

        public AsyncOperationHandle<Object> OperationHandle => new AsyncOperationHandle<Object>(Asset);

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() where TObject : Object
        {
            var asset = Resources.Load<TObject>(m_AssetGUID);
            Asset = asset;
            return new AsyncOperationHandle<TObject>(asset);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        public AsyncOperationHandle(TObject result)
        {
            Result = result;
        }

        public TObject Result { get; }

        public TObject WaitForCompletion() => Result;

        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);
    }
}
