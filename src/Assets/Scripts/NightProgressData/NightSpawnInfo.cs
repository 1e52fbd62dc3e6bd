/*
 * Serializable pairing of a use-default flag with a specific patrol path.
 */
using ZALRIVAN;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public struct PatrolPathNightInformation
{
    public bool useDefault;
    public PatrolPath patrolPaths;

    private bool NotDefault => !useDefault;

    /// <summary>
    /// Yields the patrol path's text, or "UseDefault" when the flag is set.
    /// </summary>
    public override readonly string ToString()
    {
        if (NotDefault)
        {
            return patrolPaths.ToString();
        }
        return "UseDefault";
    }
}
