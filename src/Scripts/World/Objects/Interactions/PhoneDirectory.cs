/*
 * A ScriptableObject asset that maps phone number strings to contacts. It copies all numbers, or
 * one dialed number, into GameSave's phone contacts, tells whether a number is listed, and can
 * move a named contact to a new random number.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PhoneDirectory", menuName = "Phone/Phone Directory")]
public class PhoneDirectory : ScriptableObject
{
    [SerializeField] SerializableDictionary<string, RelatedContact> KnownNumbers;

    public SerializableDictionary<string, RelatedContact> GetKnownNumbers { get { return KnownNumbers; } }

    public void AddNumbersToSave()
    {
        foreach(var k in KnownNumbers)
        {
            GameSave.Current.AddPhoneContact(k.Key, k.Value);
        }
    }

    public void SaveInputtedNumber(string Number)
    {
        foreach (var k in KnownNumbers)
        {
            if (k.Key == Number)
            {
                GameSave.Current.AddPhoneContact(k.Key, k.Value);
                Debug.LogError("This number exists - " + k.Key + " - " + k.Value.Name);
            }
        }
    }

    /// <summary>
    /// Does an exact key comparison over all entries and returns true on the first match.
    /// </summary>
    public bool NumberMatches(string Key)
    {
        foreach(var k in KnownNumbers)
        {
            if(k.Key == Key)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only the first contact with that name is moved; an unknown name returns false and leaves the
    /// dictionary unchanged. The new number is "555" plus an int from 1000 to 9998, because the int
    /// Range excludes its maximum, e.g. "5554821".
    /// </summary>
    public bool RandomizeTargetNumber(string Name)
    {
        bool validNameFound = false;
        string key = "";
        RelatedContact foundContact = new() { Name = "", IsWorking = false };
        
        
        foreach (var entry in KnownNumbers)
        {
            if(entry.Value.Name == Name)
            {
                validNameFound = true;
                foundContact = entry.Value;
                key = entry.Key;
                break;
            }
        }

        if (validNameFound == true)
        {
            string randomizedNumber = "555";
            randomizedNumber += Random.Range(1000, 9999);
            KnownNumbers.Remove(key);
            KnownNumbers.Add(randomizedNumber, foundContact);
            return true;
        }

        return false;
    }

    [System.Serializable]
    public struct RelatedContact
    {
        public string Name;
        public bool IsWorking;
    }
}
