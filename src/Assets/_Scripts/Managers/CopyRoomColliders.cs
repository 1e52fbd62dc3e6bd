/*
 * Runs in the editor when CopyFrom is assigned. It copies the active state, transform values and
 * BoxCollider values from CopyFrom's children onto this object's children whose names match. It
 * then clears the field and removes itself, so each assignment applies the copy once.
 */
using System.Collections.Generic;
using UnityEngine;

public class CopyRoomColliders : MonoBehaviour
{
    [SerializeField]
    GameObject CopyFrom;

    void OnValidate()
    {
        if(CopyFrom)
        {
            Dictionary<string, GameObject> CollidersOroginal = new Dictionary<string, GameObject>();
            for(int i = 0; i < CopyFrom.transform.childCount; i++)
            {
                // When several source children share a name, the last one found wins.
                if(CollidersOroginal.ContainsKey(CopyFrom.transform.GetChild(i).name))
                {
                    CollidersOroginal[CopyFrom.transform.GetChild(i).name] = CopyFrom.transform.GetChild(i).gameObject;
                }
                else {
                    CollidersOroginal.Add(CopyFrom.transform.GetChild(i).name, CopyFrom.transform.GetChild(i).gameObject);
                }
            }

            for(int i = 0; i < this.transform.childCount; i++)
            {
                // Target children with no matching source name are left unchanged.
                if(CollidersOroginal.ContainsKey(this.transform.GetChild(i).name))
                {
                    this.transform.GetChild(i).gameObject.SetActive(CollidersOroginal[this.transform.GetChild(i).name].activeSelf);
                    CollidersOroginal[this.transform.GetChild(i).name].transform.CopyValuesTo(this.transform.GetChild(i));
                    BoxCollider box = CollidersOroginal[this.transform.GetChild(i).name].GetComponent<BoxCollider>();
                    // A source child without a BoxCollider still has its active state and
                    // transform copied. Only the collider copy is skipped.
                    if(box == null)
                        continue;
                    box.CopyValuesTo(this.transform.GetChild(i).GetComponent<BoxCollider>());
                }
            }

            CopyFrom = null;
            // DestroyImmediate is used because this runs from OnValidate rather than in play mode.
            DestroyImmediate(this);
        }
    }
}
