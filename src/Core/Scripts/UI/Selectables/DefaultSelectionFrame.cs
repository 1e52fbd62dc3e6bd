// The game's own missing class: the selection frame that the menus' and dialogue choices' scenes hold.
// SelectionFrame does all the work (it moves and sizes itself over the selection) but is abstract, and nothing derived from it.
public class DefaultSelectionFrame : SelectionFrame
{
}
