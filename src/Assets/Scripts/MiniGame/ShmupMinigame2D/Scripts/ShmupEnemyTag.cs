/*
 * Forwards an enemy's destruction and shots to the active minigame when it is a ShmupMinigame;
 * otherwise nothing happens.
 */
using LazyMagic.LazyClasses;
using UnityEngine;

public class ShmupEnemyTag : MonoBehaviour
{
    private void OnDestroy()
    {
        var inst = BaseMinigame.Instance as ShmupMinigame;
        if (inst != null) inst.EnemyDead();
    }

    public void Shoot()
    {
        var inst = BaseMinigame.Instance as ShmupMinigame;
        if (inst != null) inst.EnemyShoot(transform.position);
    }
}
