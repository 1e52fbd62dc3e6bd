/*
 * Instantiates TargetPrefab on demand, optionally under a chosen parent.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
    public GameObject TargetPrefab;
    public Transform ParentObject;
    public bool UseParentParentObject;

    public void Spawn()
    {
        if (ParentObject != null)
        {
            // With UseParentParentObject set, the copy goes under ParentObject's own parent
            // instead of under ParentObject.
            GameObject.Instantiate(TargetPrefab, UseParentParentObject ? ParentObject.parent : ParentObject);
        }
        else
        {
            GameObject.Instantiate(TargetPrefab);
        }
    }
}
