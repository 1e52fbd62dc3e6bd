/*
 * Widens the button image to targetWidth when its sprite is clearly landscape. Half width times
 * 0.9 must exceed half height, so a 2 by 1 sprite widens and a square one does not.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleRectangleQTEButton : MonoBehaviour
{
    public Image ImageComponent;
    public float targetWidth = 3;

    private void Start() {
        var bounds = ImageComponent.sprite.bounds;

        if(bounds.extents.x * 0.9f > bounds.extents.y){
            this.GetRectTransform().SetWidth(targetWidth);
        }
    }
}
