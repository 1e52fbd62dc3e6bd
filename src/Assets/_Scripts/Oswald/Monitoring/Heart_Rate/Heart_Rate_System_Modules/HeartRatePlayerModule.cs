/*
 * Gives quick access to the GameManager's Oswald, or null when there is no GameManager.
 */
using UnityEngine;

public class HeartRatePlayerModule : MonoBehaviour
{
    public Oswald Oswald => GameManager.Instance?.Oswald;
}
