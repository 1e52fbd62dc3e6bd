// The game's own missing type: where Oswald is in hiding; Unhidden is the name the hiding spots use for None.
public enum HideState
{
    None,
    Hiding,
    Hidden,
    Exiting,
    Unhidden = None
}
