/*
 * Deactivates its GameObject once GameManager reports that Oswald is captured.
 */
using UnityEngine;

public class DisableOnOswaldCaptured : MonoBehaviour
{
    void Start()
    {
        this.InvokeDelayed(new WaitUntil(() => GameManager.IsOswaldCaptured), () => this.gameObject.SetActive(false));
    }
}
