using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A step along a CinematicFloorMovementPoints
/// </summary>
[ExecuteInEditMode]
public class CinematicFloorMovementPointsNode : CinematicBehaviour
{
    #region Fields
    [SerializeField] CinematicFloorMovementPoints Root;
    public UnityEvent OnNodeReached;
    public UnityEvent OnNodeWait;
    public UnityEvent OnNodeContinue;
    /// <summary>
    /// Checked when the traverser arrives and then polled every frame, so Continue() must clear it
    /// to resume.
    /// </summary>
    public bool WaitOnNode = false;
    #endregion

    #region Methods
    /// <summary>
    /// Set the Wait
    /// </summary>
    public void Wait()
    {
        WaitOnNode = true;
    }

    /// <summary>
    /// Set the Continue
    /// </summary>
    public void Continue()
    {
        WaitOnNode = false;
    }
    #endregion

    /// <summary>
    /// Units per second toward this node. At zero or below the traverser never arrives unless
    /// already within the threshold.
    /// </summary>
    public float Speed = 1f;
}
