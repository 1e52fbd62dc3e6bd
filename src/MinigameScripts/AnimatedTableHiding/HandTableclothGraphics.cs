/*
 * Swaps an open hand graphic for a closed one while an overlap is reported each frame. onGrab or
 * onRelease fires only on the frame the graphic actually changes. WavingCloth.CheckIsHeld calls
 * overlap from its Update, and LateUpdate reads the flag and then clears it.
 */
using UnityEngine;

public class HandTableclothGraphics : MonoBehaviour
{
    [SerializeField] bool isOverlapping;
    [SerializeField] GameObject OpenGraphic;
    [SerializeField] GameObject ClosedGraphic;
    public float gameplayHalfWidth = 30;

    [SerializeField] UnityEngine.Events.UnityEvent onGrab;
    [SerializeField] UnityEngine.Events.UnityEvent onRelease;
    private void LateUpdate() {
        if(isOverlapping){
            if(OpenGraphic.activeSelf){
                OpenGraphic.SetActive(false);
                ClosedGraphic.SetActive(true);
                onGrab?.Invoke();
            }
        }else{
            if(ClosedGraphic.activeSelf){
                OpenGraphic.SetActive(true);
                ClosedGraphic.SetActive(false);
                onRelease?.Invoke();
            }
        }
        // Clearing here means the closed graphic stays only while overlap is called again every
        // frame, so a single missed frame releases the grab.
        isOverlapping = false;
    }

    public void overlap(){
        isOverlapping = true;
    }
}
