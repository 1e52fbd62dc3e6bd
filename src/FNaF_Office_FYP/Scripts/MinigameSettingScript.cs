/*
 * Singleton asset with one flag telling whether to skip the minigame.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Object Singleton/Minigame Settings")]
public class MinigameSettingScript : SingletonSO<MinigameSettingScript>
{
    public bool SkipMinigame;
}
