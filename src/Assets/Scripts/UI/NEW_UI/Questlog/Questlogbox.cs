/*
 * UI box that shows a quest name and its text; Questlog chains navigation between boxes through
 * the exposed selectable.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Questlogbox : MonoBehaviour
{
    [SerializeField] protected TMP_Text questNameText;
    [SerializeField] protected TMP_Text contentText;
    [SerializeField] public Selectable selectable;

    public void SetTexts(string questName, string content)
    {
        questNameText.text = questName;
        contentText.text = content;
    }
}
