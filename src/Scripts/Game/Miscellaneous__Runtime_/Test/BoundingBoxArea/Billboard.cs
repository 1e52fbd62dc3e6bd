/*
 * Every LateUpdate, this points the object's forward along world +Z and keeps it upright.
 */
using UnityEngine;
using LazyMagic;
using System.Runtime.CompilerServices;

public class Billboard : MonoBehaviour
{
  void LateUpdate() 
  {
    transform.LookAt(transform.position + Vector3.forward, Vector3.up);
  }
}
