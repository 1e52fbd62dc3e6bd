/*
 * Scene singleton holding only a public IsActive flag.
 */
using UnityEngine;

public class GeneratorCinematic : SingletonMB<GeneratorCinematic>
{
    public bool IsActive;
}
