/*
 * Registers each enabled light in a static list and moves it every frame to the player avatar, or
 * else to the visible room's tracker.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using System.Collections.Generic;
public class QAOswaldLightTag : MonoBehaviour
{
	public static List<QAOswaldLightTag> ActiveTags = new List<QAOswaldLightTag>();
	public Light2D Light2D;
	private void OnEnable()
	{
		Light2D = GetComponent<Light2D>();
		// Rebuilt if the list was set to null, so Add always has a list to use.
		if (ActiveTags == null)
		{
			ActiveTags = new List<QAOswaldLightTag>();
		}
		ActiveTags?.Add(this);
	}
	private void OnDisable()
	{
		ActiveTags?.Remove(this);
	}
	private void Update()
	{
		// The avatar takes precedence. If there is neither an avatar nor a visible room, the light
		// keeps its last position.
		if (AdventurePC.Instance)
		{
			base.transform.position = AdventurePC.Instance.Position;
		} else if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom)
		{
			base.transform.position = SingletonMB<LocationManager>.Instance.VisibleRoom.Tracker.DeltaPosition;
		}
	}
}
