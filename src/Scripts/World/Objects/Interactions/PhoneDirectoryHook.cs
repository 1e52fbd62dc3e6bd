/*
 * Lets scene events copy a PhoneDirectory asset's numbers into the save or re-number a named
 * contact.
 */
using UnityEngine;

public class PhoneDirectoryHook : MonoBehaviour
{
    [SerializeField] PhoneDirectory DirectoryRef;

    public void AddToSave()
    {
        DirectoryRef?.AddNumbersToSave();
    }

    public void RandomizeNumber(string Name)
    {
        DirectoryRef?.RandomizeTargetNumber(Name);
    }
}
