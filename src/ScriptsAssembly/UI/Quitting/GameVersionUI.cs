/*
 * On Awake, writes "Ver." plus the application version into the assigned text, or into one found
 * on this GameObject.
 */
using TMPro;
using UnityEngine;

public class GameVersionUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI versionText;

    private void Awake()
    {
        if (versionText || TryGetComponent(out versionText))
        {
            versionText.text = "Ver." + Application.version;
        }
    }
}
