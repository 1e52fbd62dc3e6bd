/*
 * Opens the inspector-set destinationURL with Application.OpenURL when invoked.
 */
using UnityEngine;

public class HyperlinkButton : MonoBehaviour
{
    [SerializeField]
    string destinationURL;

    public void openDestination() => Application.OpenURL(destinationURL);
}
