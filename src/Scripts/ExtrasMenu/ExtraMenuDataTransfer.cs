/*
 * UI entry points: one copies extras progress from the current game save into the global save, the
 * other hides this object until the completion flag exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class ExtraMenuDataTransfer : MonoBehaviour
{
    public void CallTransferExtraDataToPlayerPrefs()
    {
        ExtraMenuManager.TransferExtraDataToPlayerPrefs(GameSave.Current);
    }

    public void CheckIfGameIsCompletedBefore()
    {
        if (!GlobalSave.Current.HasInt("ExtraMenuManager: IsGameCompleted"))
        {
            this.gameObject.SetActive(false);
        }
    }

}
