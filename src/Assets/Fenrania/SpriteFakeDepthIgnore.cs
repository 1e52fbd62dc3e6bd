/*
 * A component that only derives from SingletonMB<SpriteFakeDepthIgnore> and declares no members of
 * its own.
 */
using UnityEngine;

public class SpriteFakeDepthIgnore : SingletonMB<SpriteFakeDepthIgnore>
{

    
}
