// The game's own type: the menu where an item is viewed, named on the item's notification ("View Inventory", "View Sketchbook").
public enum ItemMenuType
{
    Inventory,
    Sketchbook,
}
