/*
 * Sets the duplicate behaviour to Override before the base Awake runs, so that setting applies
 * when this instance registers.
 */
using UnityEngine;

public class MapSpawnPointTag : SingletonMB<MapSpawnPointTag>
{
    protected override void Awake()
    {
        OnDuplicate = OnDuplicateBehavior.Override;

        base.Awake();
    }
}
