/*
 * Shows a picked-up item's sprite while the player's current action is the object-interaction
 * action, and deactivates itself when that action changes. Disabling it returns processing to the
 * player controller and clears the sprite. On the next enable the renderer stays off unless
 * SetSprite supplied a sprite first.
 */
using UnityEngine;

public class PickupHandling : MonoBehaviour
{
    public SpriteRenderer PickupSpriteRenderer;

    public bool HasPickupSprite => PickupSpriteRenderer?.sprite ? true : false;

    public void SetSprite(Sprite sprite)
    {
        if (PickupSpriteRenderer)
            PickupSpriteRenderer.sprite = sprite;
    }

    private void OnEnable()
    {
        if (PickupSpriteRenderer)
            PickupSpriteRenderer.enabled = HasPickupSprite;
    }

    public Oswald Oswald;

    private void Update()
    {
        // The action is compared against CorrectedAction's result for the interaction name. Any
        // mismatch deactivates this object, which runs OnDisable.
        if (Oswald && Oswald.GetCustomAnimator.Action != Oswald.CorrectedAction("objectinteraction"))
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        if (PickupSpriteRenderer)
        {
            var controller = SingletonMB<PlayerController>.Instance as OswaldController;
            if (controller is not null)
            {
                controller.interacting = false;
                controller.SetProcess(true);
            }
            PickupSpriteRenderer.sprite = null;
            PickupSpriteRenderer.enabled = false;
        }
    }
}
