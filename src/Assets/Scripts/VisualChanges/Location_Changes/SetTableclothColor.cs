/*
 * At start, tints the tablecloth sprite with the first entry whose room name matches the current
 * room. With no location manager, or no matching entry, the sprite keeps its color.
 */
using UnityEngine;

public class SetTableclothColor : MonoBehaviour
{
    [System.Serializable]
    public class ClothSettings
    {
        public Color color;
        public string roomName;
    }

    [SerializeField] private ClothSettings[] ClothVariations;
    [SerializeField] private SpriteRenderer ClothSprite;

    public void Start()
    {
        if ( SingletonMB<LocationManager>.Instance == null )
            return;

        foreach(ClothSettings settings in ClothVariations)
        {

            if (SingletonMB<LocationManager>.Instance.CurrentRoomName == settings.roomName)
            {
                ClothSprite.color = settings.color;
                return;
            }

        }
    }
}
