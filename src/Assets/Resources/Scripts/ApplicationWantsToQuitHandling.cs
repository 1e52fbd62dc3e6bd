/*
 * Component with an empty Start, so attaching it adds no behaviour.
 */
using NoxLibrary;
using UnityEngine;

public class ApplicationWantsToQuitHandling : MonoBehaviour
{

    private void Start()
    {
    }

}
