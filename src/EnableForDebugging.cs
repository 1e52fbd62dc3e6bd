/*
 * In Awake, activates toActive only when no GameManager singleton exists and the reference is set.
 */
using ZALRIVAN;
using UnityEngine;

public class EnableForDebugging : MonoBehaviour
{
    [SerializeField] private GameObject toActive;
    void Awake()
    {
        if (!SingletonMB<GameManager>.Instance && toActive)
        {
            toActive.SetActive(true);
        }
    }
}
