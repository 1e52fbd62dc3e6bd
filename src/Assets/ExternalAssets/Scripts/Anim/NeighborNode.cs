/*
 * Keeps editor-assigned links between grid nodes mutual: whenever a node's values change in the
 * inspector, it writes itself into the opposite slot of each neighbor it names.
 */
using UnityEngine;

public class NeighborNode : MonoBehaviour
{
    public bool DontValidate;

    [System.Serializable]
    public struct Neighbors
    {
        public GameObject Top;
        public GameObject Bottom;
        public GameObject Left;
        public GameObject Right;
    }
    public Neighbors neighbors;

    /// <summary>
    /// Clearing a slot leaves the old neighbor's back-link in place. Every assigned neighbor needs
    /// a NeighborNode component. Setting DontValidate stops this node from writing links.
    /// </summary>
    protected void OnValidate()
    {
        if (DontValidate)
            return;
        
        if (neighbors.Top != null)
        {
            neighbors.Top.GetComponent<NeighborNode>().neighbors.Bottom = gameObject;
        }
        if (neighbors.Bottom != null)
        {
            neighbors.Bottom.GetComponent<NeighborNode>().neighbors.Top = gameObject;
        }
        if (neighbors.Left != null)
        {
            neighbors.Left.GetComponent<NeighborNode>().neighbors.Right = gameObject;
        }
        if (neighbors.Right != null)
        {
            neighbors.Right.GetComponent<NeighborNode>().neighbors.Left = gameObject;
        }
    }
}
