/*
 * Shows or hides the wallmask object with the flag that ChicaController's door event passes, after
 * subscribing in Start.
 */
using UnityEngine;

public class WallMaskActivator : MonoBehaviour
{
    [SerializeField] private GameObject wallmask;


    private void Start()
    {
        ChicaController.OnChicaSpriteEnteredNDoor.AddListener(SetWallmaskState);
    }

    public void SetWallmaskState(bool flag)
    {
        wallmask.SetActive(flag);
    }
}
