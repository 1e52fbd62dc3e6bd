/*
 * Chooses the sprite for an interaction prompt from a fixed-index icon list. The choice comes from
 * an inspector override, or else from the components found from the parent upward. Afterward the
 * prompt follows icon changes announced by a ManagedInteractable.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractionPromptUI : MonoBehaviour
{
    [Header("Icon")]
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private List<Sprite> iconList = new List<Sprite>();
    [SerializeField]
    private InteractionIcon.IconType iconType;
    [SerializeField]
    private Sprite iconSprite;
    [Space]
    [SerializeField]
    private bool _OverwriteIcon;
    [SerializeField]
    private InteractionIcon.IconType _IconOverwriteType;

    private void Awake()
    {
        Initialize();

        // After the initial choice, any later icon change on the interactable swaps the sprite.
        if (transform.parent.TryGetComponentInParent(out ManagedInteractable interactable))
        {
            interactable.OnIconTypeChanged.AddListener(SetIcon);
        }
    }

    private void Initialize()
    {
        // Precedence runs in this order: the inspector override, then an InventorySystemHook
        // (which always gets Inspect), then the interactable's own icon type, then the Entryway
        // sprite.
        if (_OverwriteIcon)
        {
            SetIcon(_IconOverwriteType);
        }
        else
        {
            if (transform.parent.TryGetComponentInParent(out InventorySystemHook inventorySystemHook))
            {
                SetIcon(InteractionIcon.IconType.Inspect);
                return;
            }

            if (transform.parent.TryGetComponentInParent(out ManagedInteractable interactable))
            {
                SetIcon(interactable.IconTypeOverride); ;
                return;
            }
            else
            {
                // Index 1 is the same sprite GetSprite returns for Entryway.
                iconSprite = iconList[1];
                spriteRenderer.sprite = iconSprite;
                return;
            }   
        }
    }
    private void SetIcon(InteractionIcon.IconType type)
    {
        iconType = type;
        iconSprite = GetSprite();
        spriteRenderer.sprite = iconSprite;
    }

    /// <summary>
    /// iconList needs at least six entries. Indices run 0 Inspect, 1 Entryway, 2 HidingSpot, 3 any
    /// other type, 4 NoiseMaker, 5 Quest.
    /// </summary>
    private Sprite GetSprite()
    {
        switch (iconType)
        {
            case InteractionIcon.IconType.Inspect:
                return iconList[0];
            case InteractionIcon.IconType.HidingSpot:
                return iconList[2];
            case InteractionIcon.IconType.Entryway:
                return iconList[1];
            case InteractionIcon.IconType.NoiseMaker:
                return iconList[4];
            case InteractionIcon.IconType.Quest:
                return iconList[5];
            default:
                return iconList[3];
        }
    }
}
