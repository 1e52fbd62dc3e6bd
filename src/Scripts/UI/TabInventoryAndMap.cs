/*
 * Switches between the inventory and map panels. It activates one panel and hides the other,
 * giving the active tab's button the DesignActive sprite and the other button DesignInActive.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabInventoryAndMap : MonoBehaviour
{
    public GameObject InventoryPanel;
    public GameObject MapPanel;

    public Sprite DesignActive;
    public Sprite DesignInActive;

    public Button IButtonInventorySprite;
    public Button IButtonMapSprite;

    public void SetInventoryPanel()
    {
        InventoryPanel.SetActive(true);
        MapPanel.SetActive(false);
        IButtonMapSprite.image.sprite = DesignInActive;
        IButtonInventorySprite.image.sprite = DesignActive;
    }

    public void SetMapPanel()
    {
        InventoryPanel.SetActive(false);
        MapPanel.SetActive(true);
        IButtonMapSprite.image.sprite = DesignActive;
        IButtonInventorySprite.image.sprite = DesignInActive;
    }

}
