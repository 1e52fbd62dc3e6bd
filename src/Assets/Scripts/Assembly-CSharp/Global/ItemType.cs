// The game's own type: an inventory item's kind, by which the inventory sorts its items; no kind is named in the scripts.
public enum ItemType
{
}
