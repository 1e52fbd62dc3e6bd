/*
 * Maps a float onto a colour gradient built from serialized nodes, each giving a position and a
 * colour.
 */
using UnityEngine;

public class ImageColorLerp : MonoBehaviour
{
    [System.Serializable]
    private struct ColorNode
    {
        public float range;
        public Color color;
    }

    [SerializeField]
    private ColorNode[] colorRange;

    public Color Lerp(float lerpValue)
    {
        if (colorRange == null || colorRange.Length == 0)
        {
            return Color.white;
        }

        if (colorRange.Length == 1)
        {
            return colorRange[0].color;
        }

        ColorNode currentNode = colorRange[0];
        ColorNode nextNode = currentNode;
        // Nodes are expected in ascending range order. The loop stops at the first node past
        // lerpValue. When no node is past it, both current and next end on the last node.
        for (int i = 1; i < colorRange.Length; i++)
        {
            if (colorRange[i].range > lerpValue)
            {
                nextNode = colorRange[i];
                break;

            }
            
            currentNode = colorRange[i];
            nextNode = colorRange[i];
            
        }

        if (nextNode.range == currentNode.range)
        {
            return currentNode.color;
        }

        // Example: nodes (0, red) and (1, blue) with lerpValue 0.25 give t = 0.25. A value below
        // the first node gives a negative t, which Color.Lerp clamps to the first colour.
        return Color.Lerp(currentNode.color, nextNode.color, (lerpValue - currentNode.range) / (nextNode.range - currentNode.range));
    }
}
