/*
 * Tags a GameObject with a menu id string.
 */
using UnityEngine;

public class MenuTag : MonoBehaviour
{
	public string menuID;
}
