/*
 * A pooled logbook entry that holds its text field and the Selectable the logbook chains for
 * navigation.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LogbookBox : MonoBehaviour
{
    [SerializeField] protected TMP_Text contentText;
    [SerializeField] public Selectable selectable;
    public void SetTexts(string content) { contentText.text = content; }

}
