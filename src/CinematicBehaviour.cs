using UnityEngine;

/// <summary>
/// The base class for a cinematic Entity 
/// </summary>
[ExecuteInEditMode]
public class CinematicBehaviour : MonoBehaviour
{
    public Vector3 position
    {
        get { return transform.position; }
        // Setters are protected, so outside code cannot move or rotate the entity through these
        // properties.
        protected set { transform.position = value; }
    }

    public Quaternion rotation
    {
        get { return transform.rotation; }
        protected set { transform.rotation = value; }
    }

    /// <summary>
    /// To help with order of priority
    /// </summary>
    public enum Axis
    {
        Forward,
        Up,
        Right
    }
}
