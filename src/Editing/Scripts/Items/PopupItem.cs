// The game's own type: the items that ItemPopupManager can announce.
public enum PopupItem
{
    VideoTape,
    Laptop,
}
