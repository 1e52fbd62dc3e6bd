/*
 * Adds no behavior: Start and Update are empty and it has no fields.
 */
using UnityEngine;

public class RestrictUnHide : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
