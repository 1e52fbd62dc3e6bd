/*
 * Lets a UI event put selection back on the music panel's button through the assigned
 * SelectionManager. Does nothing when none is set.
 */
using UnityEngine;

public class MusicPanelUI : MonoBehaviour
{
    [SerializeField]
    private SelectionManager selectionManager;

    [SerializeField]
    private UnityEngine.UI.Button selectable;

    public void ReselectMusicPanel()
    {
        if (selectionManager)
        {
            selectionManager.Select(selectable);
        }
    }
}
