/*
 * Declares a SingletonMB subclass with no members of its own.
 */
using UnityEngine;

public class CinematicRoom : SingletonMB<CinematicRoom>
{
   
}
