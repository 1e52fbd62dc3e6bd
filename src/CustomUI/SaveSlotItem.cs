// The game's save slot button in the save slot panel: which slot it stands for, the summary it shows and the slot's save date.
using System;
using UnityEngine;

public class SaveSlotItem : MonoBehaviour
{
    [SerializeField] int saveSlotNumber;

    ISaveSlot info;

    public int SaveSlotNumber => saveSlotNumber;

    // The panel sorts its buttons by this date, newest first; an empty slot has the earliest date.
    public DateTime DateTime { get; set; }

    public void SetSaveSlotInfo(ISaveSlot slotInfo) => info = slotInfo;

    public void ClearSlot()
    {
        info = null;
        DateTime = default;
    }
}
