/*
 * Moves a spike in a straight line at the configured speed and destroys it after
 * distanceTravelledMax, the endpoint distance that SpikeSpawner sets.
 */
using UnityEngine;

public class DecapitationSpike : MonoBehaviour
{
    public SpikeSpawner spawner;
    public float speed;
    public Vector3 direction;
    public float distanceTravelled;
    public float distanceTravelledMax;

    void Start()
    {
        speed = SingletonSO<AtariDecapitationSettingScriptable>.Instance.SpikeSpeed;
    }

    void Update()
    {
        float dist = speed * (Time.deltaTime);
        distanceTravelled += dist;
        transform.position += direction * dist;

        if (distanceTravelled >= distanceTravelledMax)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// On contact, costs a life when the active minigame is DecapitationMain, then calls the
    /// spawner's RespawnTarget, whose OnRespawn has CleanupSpikes attached.
    /// </summary>
    public void PlayerHit()
    {
        if ( SingletonMB<BaseMinigame>.Instance is DecapitationMain main)
        {
            main.RemoveLife();
        }

        spawner.Respawner.Respawn();

        Destroy(gameObject);
    }
}
