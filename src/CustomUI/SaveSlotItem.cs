// The game's save slot button in the save slot panel: which slot it stands for, the summary it shows and the slot's save date.
using System;
using TMPro;
using UnityEngine;

public class SaveSlotItem : MonoBehaviour
{
    [SerializeField] int saveSlotNumber;
    [SerializeField] TMP_Text nightText, locationText, dateText, difficultyText;

    ISaveSlot info;

    public int SaveSlotNumber => saveSlotNumber;

    // The panel sorts its buttons by this date, newest first; an empty slot has the earliest date.
    public DateTime DateTime { get; set; }

    public void SetSaveSlotInfo(ISaveSlot slotInfo)
    {
        info = slotInfo;
        nightText.text = slotInfo.night;
        locationText.text = slotInfo.location;
        dateText.text = slotInfo.date;
        difficultyText.text = slotInfo.difficulty;
    }

    public void ClearSlot()
    {
        info = null;
        DateTime = default;
        nightText.text = locationText.text = dateText.text = difficultyText.text = string.Empty;
    }
}
