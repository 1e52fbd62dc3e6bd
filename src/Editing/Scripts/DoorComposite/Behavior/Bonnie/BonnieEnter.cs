using System;
using UnityEngine;

// behavior class for bonnie getting in and out of any door
public class BonnieEnter : MonoBehaviour
{
    [SerializeField]
    public bool IsChecked; // serialized for debug purposes
    [SerializeField]
    private GameObject WalkAnimStart;
    [SerializeField]
    private GameObject RunAnimStart;
    [SerializeField]
    private GameObject BonnieActor;
    [SerializeField]
    private GameObject EndPos;
    [SerializeField]
    private bool IsNorthEntry;
    [SerializeField]
    private bool IsSouthEntry;
    [SerializeField]
    private Animator AnimatronicSouthDoorAnimation;
    [SerializeField]
    private bool IsPositionOverride; // prevent it from overwriting position regardless of whatever conditional coded
    private Transform DoorExitPos;
    private Vector3 startPos;

    /// <summary>
    /// Captures Bonnie's spawn point once. For non-north entries without override, y and z come
    /// from ExitPoint so she starts level with the door exit.
    /// </summary>
    private void Start()
    {
        startPos = BonnieActor.transform.position;
        // Requires a child named ExitPoint under this object's parent; Find returns null otherwise
        // and the position copy below fails.
        DoorExitPos = transform.parent.Find("ExitPoint");

        if (!IsNorthEntry && !IsPositionOverride)
        {
            startPos.y = DoorExitPos.position.y;
            startPos.z = DoorExitPos.position.z;
        }   
    }

    public void PlayEnterAnim()
    {
        // South entries only trigger the animatronic door; Bonnie and the end position are never
        // moved here.
        if (IsSouthEntry) 
        {
            if (SpringBonnie.CurrentRoom != Oswald.CurrentRoom) // only animate south animatronic door when bonnie and oswald move away from it.
            {
                AnimatronicSouthDoorAnimation.SetTrigger("Start");
            }
            return;
        }

        // to account for east and west entry
        float Xside = gameObject.name.Contains("Enter E") ? 0.0f : -0.0f;

        // setup positions
        BonnieActor.transform.position = startPos;
        if (!IsNorthEntry && !IsPositionOverride) // dont overwrite exit pos for north entry or override. north door entrance is hardcoded
        {
            EndPos.transform.position = DoorExitPos.position;
            EndPos.transform.Translate(Xside, 0, 0);
        }
        if (SingletonMB<BonnieController>.Instance.IsChasingMode) // if in chasing mode use that have been setup already
        {
            RunAnimStart.SetActive(true);
            return;
        }
        WalkAnimStart.SetActive(true);
    }

    /// <summary>
    /// Debug variant: south entries skip the room check, and the walk animation starts even in
    /// chasing mode.
    /// </summary>
    public void DebugPlayWalkAnim()
    {
        if (IsSouthEntry)
        {
            AnimatronicSouthDoorAnimation.SetTrigger("Start");
            return;
        }

        BonnieActor.transform.position = startPos;
        if (!IsNorthEntry && !IsPositionOverride) EndPos.transform.position = DoorExitPos.position; // dont overwrite exit pos for north entry or override. north door entrance is hardcoded
        WalkAnimStart.SetActive(true);
    }
}
