/*
 * Reports a player hit to the running ShmupMinigame, and otherwise does nothing.
 */
using UnityEngine;

public class ShmupEnemyBulletTag : MonoBehaviour
{
    public void PlayerHit()
    {
        var inst = BaseMinigame.Instance as ShmupMinigame;
        if (inst != null) inst.PlayerTakeDamage();
    }
}
