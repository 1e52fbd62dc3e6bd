/*
 * Exposes a public parameterless CloseMenu method that scene events can target.
 */
using UnityEngine;

public class MenuNode : MonoBehaviour
{
    public void CloseMenu()
    {

    }
}
