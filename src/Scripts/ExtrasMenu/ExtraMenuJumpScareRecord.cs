/*
 * Marks a jumpscare as seen by writing 1 under "EVENT/" plus its identifier.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class ExtraMenuJumpScareRecord : MonoBehaviour
{
    public void RecordJumpscare(string identifier)
    {
        GlobalSave.Current.SetInt("EVENT/" + identifier, 1);
    }
}
