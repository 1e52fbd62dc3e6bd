// The game's own type: the last picked-up item that offers a "view it" prompt.
public static class ItemPickedUp
{
    public static string itemPickedup;
}
