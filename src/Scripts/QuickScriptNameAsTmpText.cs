/*
 * Copies the GameObject's name into its TMP_Text, also in edit mode, and then removes this
 * component so the copy happens only once.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class QuickScriptNameAsTmpText : MonoBehaviour
{
    private void Start()
    {
        var tmp = GetComponent<TMP_Text>();
        if (tmp != null)
        {
            tmp.text = this.name;
        }
        GameObject.DestroyImmediate(this);
    }
}
