/*
 * On Start, records this object's position in the save's spawned items, keyed by scene name and
 * object name, unless the key is already present. RemoveFromSave deletes that same key.
 */
using UnityEngine;

public class WorldItem : MonoBehaviour
{
    public string Identifier
    {
        get
        {
            return gameObject.scene.name + "/" + name;
        }
    }

    private void Start()
    {
        if (!GameSave.Current.HasSpawnedItems(Identifier))
            GameSave.Current.AddSpawnedItems(Identifier, transform.position);
    }

    public void RemoveFromSave()
    {
        GameSave.Current.RemoveSpawnedItems(Identifier);
    }
}
