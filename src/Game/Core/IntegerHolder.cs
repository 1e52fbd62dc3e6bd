using UnityEngine;

/// <summary>
/// Holds an integer value.
/// </summary>
public class IntegerHolder : MonoBehaviour
{
    /// <summary>
    /// The actual integer.
    /// </summary>
    public int integer;
}
