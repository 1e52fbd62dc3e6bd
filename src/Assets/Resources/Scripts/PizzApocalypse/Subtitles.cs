/*
 * One subtitle line and the voice time in seconds at which it starts.
 */
using UnityEngine;

[System.Serializable]
public class Subtitle
{
    public string text;
    public float timestamp;

}
