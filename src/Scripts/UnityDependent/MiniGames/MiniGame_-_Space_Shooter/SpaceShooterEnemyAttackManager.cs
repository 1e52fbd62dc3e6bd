/*
 * Decides when enemies fire, using a shared list of active enemies exposed through a static
 * property bound to the most recently started instance. A coroutine repeatedly waits a random
 * delay, then tells one random active enemy to shoot. The delay shrinks as the enemy count grows.
 * Picked enemies that are inactive are removed from the list instead of shooting.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpaceShooterEnemyAttackManager : MonoBehaviour
{
    public List<SpaceShooter_Ai> m_ActiveEnemies = new List<SpaceShooter_Ai>();
    [SerializeField] private FloatRange LongestDelayRange = new FloatRange(0.25f, 3);
    [SerializeField] private FloatRange ShortestDelayRange = new FloatRange(0.05f, 1);
    [SerializeField] private int enemyCount;
    [SerializeField] private int enemyCountForLongestDelay = 1;
    [SerializeField] private int enemyCountForShortestDelay = 20;
    [SerializeField] FloatRange CurrentDelay;
    public static List<SpaceShooter_Ai> ActiveEnemies => Instance.m_ActiveEnemies;

    SpaceShooter_Ai TempShooter;

    private static SpaceShooterEnemyAttackManager Instance;

    private System.Collections.IEnumerator Start()
    {
        Instance = this;

        while (true)
        {
            setDelayRange();
            yield return new WaitForSeconds(UnityEngine.Random.Range(CurrentDelay.Min, CurrentDelay.Max));
            yield return new WaitUntil(() => ActiveEnemies.Count > 0);
            TempShooter = ActiveEnemies[UnityEngine.Random.Range(0, ActiveEnemies.Count)];

            if (!TempShooter.gameObject.activeSelf)
            {
                m_ActiveEnemies.Remove(TempShooter);
            }
            else
            {
                TempShooter.Shoot();
            }
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps T to 0..1. With the defaults, 1 enemy gives T 0 and delays of 0.25–3
    /// seconds, 20 or more give 0.05–1 seconds, and 10 enemies give T 9/19, about 0.47.
    /// </summary>
    void setDelayRange()
    {
        enemyCount = m_ActiveEnemies.Count;

        float T = (float)(enemyCount - enemyCountForLongestDelay) / (enemyCountForShortestDelay - enemyCountForLongestDelay);

        CurrentDelay.Min = Mathf.Lerp(LongestDelayRange.Min, ShortestDelayRange.Min, T);
        CurrentDelay.Max = Mathf.Lerp(LongestDelayRange.Max, ShortestDelayRange.Max, T);
    }

    public void DisableAudio()
    {
        foreach (SpaceShooter_Ai AI in m_ActiveEnemies)
        {
            AI._EnemyShootSFX.CantPlay();
        }
    }
}
