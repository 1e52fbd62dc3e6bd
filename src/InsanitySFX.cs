// The game's fake sound of the insanity system, heard from the insanity level it is set for.
using System;
using UnityEngine;

[Serializable]
public class InsanitySFX
{
    public InsanityLevels level;
    public AudioClip audioClip;
}
