/*
 * Data record of a breakable object's identifier, a swing flag, and its world position.
 */
using UnityEngine;

public class NoiseMakerBreakObject
{
    public string identifier;

    public bool isSwing;

    public Vector3 position;

    public NoiseMakerBreakObject(string identifier, bool isSwing, Vector3 position)
    {
        this.identifier = identifier;
        this.isSwing = isSwing;
        this.position = position;
    }
}
