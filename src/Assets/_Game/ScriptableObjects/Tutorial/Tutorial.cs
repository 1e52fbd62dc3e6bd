/*
 * Asset holding one tutorial's title, picture-card prefabs and description pages. The counts treat
 * a missing array as zero, and TryGetDescription returns a page only for an index inside the
 * array; otherwise it returns an empty string and false.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialScriptableObject", menuName = "Scriptable Object/Tutorial Data")]
public class TutorialScriptableObjects : ScriptableObject
{
    public string title;
    public GameObject[] pictureCards;

    [TextArea(1, 10)]
    public string[] descriptionPages;


    public int maxImages => pictureCards?.Length ?? 0;
    public int maxDescriptions => descriptionPages?.Length ?? 0;

    public bool TryGetDescription(int page, out string description)
    {
        if (descriptionPages != null && page >= 0 && page < descriptionPages.Length)
        {
            description = descriptionPages[page];
            return true;
        }

        description = "";
        return false;
    }
}
