/*
 * Marker component that holds only a reference to an instantiated mesh object.
 */
using UnityEngine;

public class QAShowColliderTag : MonoBehaviour
{
    public GameObject instantiated_mesh;
}
