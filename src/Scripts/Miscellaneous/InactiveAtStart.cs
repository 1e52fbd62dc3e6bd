/*
 * Deactivates its object on Start, after Awake and OnEnable have each run once.
 */
using UnityEngine;

public class InactiveAtStart : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(false);
    }
}
