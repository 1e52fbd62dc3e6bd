// The game's own type: a child in the Save Them minigame, picked up when the player reaches it and then following.
using UnityEngine;

public class SaveThem_Child : MonoBehaviour
{
    [SerializeField] private SaveThem_MiniGame manager;
    [SerializeField] private GridPathfindingMovement movement;
    [SerializeField] private string playerTag = "Player";

    public bool HasBeenPickedup { get; private set; }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (HasBeenPickedup || !collision.CompareTag(playerTag))
            return;

        HasBeenPickedup = true;
        manager.PickupChild(movement);
    }
}
