/*
 * Extension that sets a UI Image's sprite.
 */
using UnityEngine;

public static class AchievementHelperMethods
{
    public static void SetSprite(this UnityEngine.UI.Image imgRef, Sprite sprite)
    {
        imgRef.sprite = sprite;
    }
}
