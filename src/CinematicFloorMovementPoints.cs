/*
 * Defines a path as the CinematicFloorMovementPointsNode components under this object, in
 * hierarchy order. It exposes them as nodes or transforms for CinematicFloorMovement to follow.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A base class for cinematic floor traversal
/// </summary>
[ExecuteInEditMode]
public class CinematicFloorMovementPoints : CinematicBehaviour
{
    #region Fields
    [SerializeField] CinematicFloor Floor;

    public UnityEvent OnStart;
    public UnityEvent OnEnd;

    /// <summary>
    /// The children are queried again on every access, so adding or reordering child nodes changes
    /// the path without any refresh.
    /// </summary>
    CinematicFloorMovementPointsNode[] Nodes { get => base.transform.GetComponentsInChildren<CinematicFloorMovementPointsNode>(); }
    #endregion

    #region Properties
    public CinematicFloor FloorReference { get => Floor; }

    public IEnumerable<Transform> TransformNodes { get => Nodes?.Select(node => node.transform).ToArray() ?? null; }
    public IEnumerable<CinematicFloorMovementPointsNode> CinematicNodes { get => Nodes ?? null; }
    #endregion
}
