/*
 * Highlights the player's current room on an inventory map by switching on the child at
 * HighlightNodePath for that room and off for the others. Start takes the room name from the
 * location manager, or "NULL" when there is none, and names are matched after their " Future" and
 * " Past" suffixes are dropped.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Inventory : MonoBehaviour
{
	[SerializeField]
	private string HighlightNodePath = "Selector";

	[SerializeField]
	private bool UseBoundBox;

	[SerializeField]
	private GameObject[] Rooms;

	private bool setOnce;

	[SerializeField]
	private Bounds BoxBounding;

	public Bounds BoundingBox => BoxBounding;

	private string RemoveFuturePastSuffix(string s)
	{
		// For example "Hall Future" becomes "Hall", so both time variants map to one room object.
		s = s.Replace(" Future", "").Replace(" Past", "");
		return s;
	}

	private bool TryFindRoomGameObject(string name, out GameObject room)
	{
		name = RemoveFuturePastSuffix(name);
		GameObject gameObject;
		if (Rooms != null && Rooms.Length != 0)
		{
			// SingleOrDefault throws if two rooms share the same name.
			gameObject = Rooms.Where((GameObject r) => r.name == name).SingleOrDefault();
			if (!ReferenceEquals(gameObject, null))
			{
				room = gameObject;
				return room;
			}
		}
		room = null;
		return false;
	}

	public void SetPlayerLocationAtRoom(GameObject obj)
	{
		SetPlayerLocationAtRoom(obj.name);
	}

	public void SetPlayerLocationAtRoom(string room_name)
	{
		// Highlights are cleared only after a room has been highlighted once.
		if (setOnce)
		{
			GameObject[] rooms = Rooms;
			foreach (GameObject gameObject in rooms)
			{
				gameObject.transform.Find(HighlightNodePath)?.gameObject?.SetActive(false);
			}
		}
		if (TryFindRoomGameObject(room_name, out var room))
		{
			AutoImageUITween_FillAmount component = room.transform.Find(HighlightNodePath).GetComponent<AutoImageUITween_FillAmount>();
			component.GetComponent<Image>().fillAmount = 0f;
			room.transform.Find(HighlightNodePath)?.gameObject?.SetActive(true);
			setOnce = true;
		}
	}

	private void Start()
	{
		SetPlayerLocationAtRoom(SingletonMB<LocationManager>.Instance ? SingletonMB<LocationManager>.Instance.CurrentRoomName : "NULL");
	}

	private void OnEnable()
	{
	}
}
