/*
 * Tints a target Image, or failing that a SpriteRenderer, with a colour from a fixed seven-colour
 * palette. The palette index is picked at random from colorIndex when it has entries, otherwise
 * from the whole palette.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteRendererRandomColor : MonoBehaviour
{
    [SerializeField] private GameObject targetObject;
    [SerializeField] private int[] colorIndex;
    /// <summary>
    /// The order fixes the index meaning: 0 is magenta and 6 is white.
    /// </summary>
    private readonly Color[] AVAIL_COLOURS = new Color[]
    {
        Color.magenta,
        Color.blue,
        Color.cyan,
        Color.green,
        Color.red,
        Color.yellow,
        Color.white,
    };

    public void RandomizeColor()
    {
        // Does nothing when no target is set.
        if (!targetObject)
        {
            return;
        }
        int index = 0;
        if (colorIndex != null && colorIndex.Length > 0)
        {
            // Entries must lie between 0 and 6, because they index AVAIL_COLOURS directly. For
            // example, {1, 4} yields blue or red.
            index = colorIndex[Random.Range(0, colorIndex.Length)];
        }
        else
        {
            // Only the final draw of the 50 is kept as the index.
            for (int i = 0; i < 50; i++)
            {
                index = Random.Range(0, AVAIL_COLOURS.Length);
            }
        }
        Image img = targetObject.GetComponent<Image>();
        if (img != null)
        {
            img.color = AVAIL_COLOURS[index];
            // An Image takes precedence; a SpriteRenderer on the same object is then left
            // unchanged.
            return;
        }

        SpriteRenderer sprite = targetObject.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            sprite.color = AVAIL_COLOURS[index];
        }
    }
}
