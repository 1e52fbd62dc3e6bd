/*
 * Sets the Rigidbody mass of the current adventure character when it is an Oswald; otherwise it
 * does nothing.
 */
using UnityEngine;

public class GravitySetter : MonoBehaviour
{
    public void SetMass(float mass)
    {
        if (AdventurePC.Instance is Oswald)
        {
            (AdventurePC.Instance as Oswald).GetRigidbody.mass = mass;
        }
        else
        {
            return;
        }
    }
}
