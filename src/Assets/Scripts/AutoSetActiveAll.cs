// The game's own type: when enabled, sets every one of its targets active or inactive.
using UnityEngine;

public class AutoSetActiveAll : MonoBehaviour
{
    [SerializeField] private GameObject[] targets = new GameObject[0];
    [SerializeField] private bool setActive = true;

    private void OnEnable()
    {
        foreach (var target in targets)
            if (target != null)
                target.SetActive(setActive);
    }
}
