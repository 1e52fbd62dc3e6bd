/*
 * Chooses the OpenDyslexic or default font for one text from FontLoader's stored toggle, and does
 * so only when the object is enabled.
 */
using TMPro;
using UnityEngine;

public class TextContentFontLoader : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _textComponent;

    [SerializeField]
    private TMP_FontAsset _defaultFont;
    [SerializeField]
    private TMP_FontAsset _openDyslexicFont;

    private void OnEnable()
    {
        _textComponent.font = SingletonMB<FontLoader>.Instance.GetFont() ?
            _openDyslexicFont :
            _defaultFont;
    }
}
