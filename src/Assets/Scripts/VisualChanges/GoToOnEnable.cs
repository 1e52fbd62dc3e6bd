/*
 * Each time the object is enabled it snaps to the followed object's position plus offset, and it
 * does not follow afterward.
 */
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

public class GoToOnEnable : MonoBehaviour
{
    public Vector3 offset;
    public GameObject FollowedObject;
  
    private void OnEnable()
    {
        this.transform.position = FollowedObject.transform.position  + offset;
    }
}
