/*
 * Spawns spikes at random intervals drawn from the settings' SpikeSpawnRate. Each spike crosses
 * between SpawnPosition and EndPosition in a random direction, at the player's height or one or
 * two blocks above it. Spawned spikes are tracked in ActiveSpikes, and CleanupSpikes, hooked to
 * the RespawnTarget's OnRespawn, destroys them all.
 */
#region

using System.Collections.Generic;
using LazyMagic.LazyClasses;
using UnityEngine;

#endregion

public class SpikeSpawner : MonoBehaviour
{
    private Timer SpawnTimer;


    [SerializeField] private GameObject SpikePrefab;
    [SerializeField] private Transform SpawnPosition;
    [SerializeField] private Transform EndPosition;
    [SerializeField] private Transform SpikeParent;

    List<GameObject> ActiveSpikes = new List<GameObject>();

    public RespawnTarget Respawner;



    private void Start()
    {
        // Each interval is drawn anew from SpikeSpawnRate, here and after every spawn.
        SpawnTimer = new Timer(SingletonSO<AtariDecapitationSettingScriptable>.Instance.SpikeSpawnRate.Random());
        Respawner.OnRespawn.AddListener(CleanupSpikes);
    }

    void Update()
    {
        // When Run returns false, the timer is replaced with one of a new random duration and one
        // spike spawns.
        if (!SpawnTimer.Run())
        {
            SpawnTimer = new Timer(SingletonSO<AtariDecapitationSettingScriptable>.Instance.SpikeSpawnRate.Random());
            SpawnSpike();
        }
    }

    public void SpawnSpike()
    {
        // Spawns only while the active minigame is DecapitationMain, since the row and the target
        // come from its player.
        if (SingletonMB<BaseMinigame>.Instance is DecapitationMain main)
        {
            Vector3 pos, endpos;
            if (Random.Range(0f, 1f) < 0.5f)
            {
                pos = SpawnPosition.position;
                endpos = EndPosition.position;
            }
            else
            {
                pos = EndPosition.position;
                endpos = SpawnPosition.position;
            }

            float offset = 0;
            // Picks one of three rows with about equal odds: a draw up to 1 gives the player's
            // row, up to 2 gives one block (0.16) higher, and above that two blocks (0.32); e.g. a
            // draw of 1.7 gives 0.16.
            float randomOffset = Random.Range(0f, 3f);
            if (randomOffset <= 1)
            {
                offset = 0;
            }
            else if (randomOffset <= 2)
            {
                offset = 1 * DecapitationMain.PIXELS_PER_BLOCK;
            }
            else
            {
                offset = 2 * DecapitationMain.PIXELS_PER_BLOCK;
            }

            // Both ends share this height, so the spike's path has no vertical slope.
            pos.y = endpos.y = (main.GetPlayer.transform.position.y + offset);
            GameObject spikeObj = GameObject.Instantiate(SpikePrefab, pos , Quaternion.identity, SpikeParent);
            if (spikeObj != null)
            {
                TargetProximityTrigger target = spikeObj.GetComponentInChildren<TargetProximityTrigger>();
                if(target != null)
                {
                    target.SetTarget(main.GetPlayer.transform);
                }
                DecapitationSpike spike = spikeObj.GetComponent<DecapitationSpike>();
                if (spike != null)
                {
                    spike.spawner = this;
                    spike.direction = (endpos - pos).normalized;
                    spike.distanceTravelled = 0;
                    // The spike destroys itself once it has covered the full endpoint distance.
                    spike.distanceTravelledMax = Vector3.Distance(pos, endpos);
                }
                ActiveSpikes.Add(spikeObj);
            }
        }

    }

    /// <summary>
    /// Spikes that already destroyed themselves compare as false and are skipped; the list is then
    /// emptied.
    /// </summary>
    public void CleanupSpikes()
    {
        for (int i = 0; i < ActiveSpikes.Count; i++)
        {
            if(ActiveSpikes[i])
                Destroy(ActiveSpikes[i]);
        }
        ActiveSpikes.Clear();
    }

    /// <summary>
    /// Editor-time wiring by child names; it expects a parent that holds a child named Spawner with
    /// a RespawnTarget.
    /// </summary>
    void OnValidate()
    {
        SpikeParent = transform;
        SpawnPosition = transform.Find("Spawn Position");
        EndPosition = transform.Find("End Position");
        Respawner = transform.parent.Find("Spawner").GetComponent<RespawnTarget>();
    }
}
