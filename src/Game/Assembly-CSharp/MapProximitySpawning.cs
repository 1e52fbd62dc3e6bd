/*
 * Opens the world map with this object's spawn point. OpenMap does nothing until one second after
 * Start, when _canUse becomes true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapProximitySpawning : MonoBehaviour
{
    [SerializeField]
    private Transform _spawnPoint;
    private bool _canUse;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);

        _canUse = true;
    }

    public void OpenMap()
    {
        if (_canUse)
        {
            MapPanel.OpenWorldMap(_spawnPoint);
        }
    }

    private void EnableUse() => _canUse = true;
}
