/*
 * Has no behaviour: both Start and Update are empty.
 */
using UnityEngine;

public class SkeeballGoal : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
