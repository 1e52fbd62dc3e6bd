/*
 * Highlights one room on the minimap and centres the map on it. Every room image is turned off,
 * then the last room whose name ends with the given text is turned back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDMinimap : SingletonMB<HUDMinimap>
{
	public RectTransform[] rooms;
	public RectTransform map;

	protected void SnapToRoom(GameObject room)
	{
		// Uses the segment after the first ':' in the object's name as the room name.
		SnapToRoom(room.name.Split(':', System.StringSplitOptions.None)[1]);
	}

	public void SnapToRoom(string roomname)
	{
		int index = -1;
		for (int i = 0; i < rooms.Length; i++)
		{
			rooms[i].GetComponent<Image>().enabled = false;
			if (rooms[i].name.EndsWith(roomname))
			{
				index = i;
			}
		}

		if(index >= 0)
		{
			rooms[index].GetComponent<Image>().enabled = true;
			// Negating the room's scaled position brings that room to the map's anchor. For
			// example, a room at (100, 50) with scale 2 puts the map at (-200, -100).
			map.anchoredPosition = rooms[index].anchoredPosition * map.localScale * -1f;
		}
	}
}
