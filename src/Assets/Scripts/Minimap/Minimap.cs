/*
 * Highlights the player's current room on a minimap by switching on a child node under the
 * matching room object. Room names are matched after their Future, Past, Day and Night suffixes
 * are stripped. Each enable also plays the vent animator state for the current room and, on the
 * pizzeria map, picks the past or future sprite and party room.
 */
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class Minimap : MonoBehaviour
{
    [SerializeField] private string HighlightNodePath = "Selector";

    #region OPTIONAL BOUNDING BOX SYSTEM

    [SerializeField] bool UseBoundBox;
    [SerializeField] GameObject[] Rooms;
    bool setOnce = false;
    [SerializeField] Bounds BoxBounding;
    [SerializeField] Animator ventAnimator;
    [SerializeField] bool isPizzeria;
    [SerializeField] Image mapImage;
    [SerializeField] Sprite futurePizSprite;
    [SerializeField] Sprite pastPizSprite;
    [SerializeField] GameObject partyRoomPast;

    public Bounds BoundingBox => BoxBounding;

    /// <summary>
    /// Strips the time and period suffixes from a room name,
    /// e.g. "Kitchen Future" becomes "Kitchen".
    /// </summary>
    private string RemoveFuturePastSuffix(string s)
    {
        s = s.Replace(" Future", string.Empty).Replace(" Past", string.Empty).Replace(" Day", string.Empty).Replace(" Night", string.Empty);
        return s;
    }

    /// <summary>
    /// Returns false when Rooms is null or empty or has no object with the stripped name;
    /// SingleOrDefault throws if two rooms share that name.
    /// </summary>
    bool TryFindRoomGameObject(string name, out GameObject room)
    {
        name = RemoveFuturePastSuffix(name);

        GameObject ret;
        if (Rooms != null && Rooms.Length > 0)
        {
            if ((ret = Rooms.Where(r => r.name == name).SingleOrDefault()) != null)
            {
                return (room = ret) != null;
            }
        }

        ret = null;
        room = null;
        return ret != null;
    }
    #endregion

    public void SetPlayerLocationAtRoom(GameObject obj) => SetPlayerLocationAtRoom(obj.name);
    public void SetPlayerLocationAtRoom(string room_name)
    {
        // The clear pass is skipped until the first successful highlight; after that, every room's
        // highlight is hidden before the new one is shown.
        if (setOnce)
        {
            foreach (var r in Rooms)
            {
                r.transform.Find(HighlightNodePath)?.gameObject?.SetActive(false);
            }
        }

        if (TryFindRoomGameObject(room_name, out GameObject room))
        {
            var imageTween = room.transform.Find(HighlightNodePath).GetComponent<AutoImageUITween_FillAmount>();
            var imageFA = imageTween.GetComponent<Image>();
            imageFA.fillAmount = 0;
            room.transform.Find(HighlightNodePath)?.gameObject?.SetActive(true);
            setOnce = true;
        }
    }

    void UpdateMinimap()
    {
        // Without a LocationManager the name "null" is passed, which matches only a room object
        // carrying that name.
        SetPlayerLocationAtRoom(SingletonMB<LocationManager>.Instance ? SingletonMB<LocationManager>.Instance.CurrentRoomName : "null");
    }

    private void Start()
    {
        UpdateMinimap();
    }

    private void OnEnable()
    {
        UpdateMinimap();
        // Default is played first, then a state named after the current room with only " Past"
        // removed.
        ventAnimator.Play("Default");
        ventAnimator.Play(SingletonMB<LocationManager>.Instance.CurrentRoomName.Replace(" Past", string.Empty));
        
        if(isPizzeria)
        {
            // The past sprite and the party room object are shown only when the visible room's
            // name contains "Past".
            if (SingletonMB<LocationManager>.Instance.VisibleRoom.name.Contains("Past"))
            {
                mapImage.sprite = pastPizSprite;
                partyRoomPast.SetActive(true);
            }
            else
            {
                mapImage.sprite = futurePizSprite;
                partyRoomPast.SetActive(false);
            }
        }
    }
}
