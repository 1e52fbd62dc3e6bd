/*
 * Plain component that keeps one editable text value on its game object.
 */
using UnityEngine;

public class NightID : MonoBehaviour
{
    public string text = "";
}
