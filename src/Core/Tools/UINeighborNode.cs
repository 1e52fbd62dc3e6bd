/*
 * Stores links to the objects above, below, left and right of this one. In the editor, it keeps
 * those links two-way: whenever inspector values change, OnValidate writes this object into the
 * opposite slot of each assigned neighbor.
 */
using System;
using UnityEngine;

public class UINeighborNode : MonoBehaviour
{
    [Serializable]
    public struct Neighbors
    {
        public GameObject Top;
        public GameObject Bottom;
        public GameObject Left;
        public GameObject Right;
    }
    public Neighbors neighbors;

    /// <summary>
    /// Each assigned neighbor must carry a UINeighborNode, because the GetComponent result is used
    /// without a check.
    /// </summary>
    protected void OnValidate() {
        if (neighbors.Top != default) {
            neighbors.Top.GetComponent<UINeighborNode>().neighbors.Bottom = gameObject;
        }
        if (neighbors.Bottom != default) {
            neighbors.Bottom.GetComponent<UINeighborNode>().neighbors.Top = gameObject;
        }
        if (neighbors.Left != default) {
            neighbors.Left.GetComponent<UINeighborNode>().neighbors.Right = gameObject;
        }
        if (neighbors.Right != default) {
            neighbors.Right.GetComponent<UINeighborNode>().neighbors.Left = gameObject;
        }
    }
}
