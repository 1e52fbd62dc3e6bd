/*
 * Cycles through the localization languages, shows the selected name, switches the language and
 * then tells AccessibilityHandler to adapt options to the new index.
 */
using System.Collections;
using RenveDor.Localization;
using TMPro;
using UnityEngine;

public class LanguageHandler : MonoBehaviour
{
    public AccessibilityHandler AccessibilityHandler;
    public TMP_Text Text;
    public int index;

    #region INIT
    public void Initialize()
    {
        Text.text = LocalizationManager.Language;
        index = LocalizationManager.Languages.IndexOf(LocalizationManager.Language);
    }
    #endregion

    #region CYCLE LANGUAGES
    public void Next()
    {
        // Wraps around the list; with 13 languages, index 12 goes to (12 + 1 + 13) % 13 = 0.
        index = (index + 1 + LocalizationManager.Languages.Count) % LocalizationManager.Languages.Count;
        StopCoroutine(ChangedLanguageSetting());
        StartCoroutine(ChangedLanguageSetting());
    }

    public void Previous()
    {
        index = (index - 1 + LocalizationManager.Languages.Count) % LocalizationManager.Languages.Count;
        StopCoroutine(ChangedLanguageSetting());
        StartCoroutine(ChangedLanguageSetting());
    }
    #endregion

    /// <summary>
    /// The label updates at once; UpdateOptions runs only after SetLanguage has finished.
    /// </summary>
    public IEnumerator ChangedLanguageSetting()
    {
        Text.text = LocalizationManager.Languages[index];
        yield return LocalizationManager.SetLanguage(LocalizationManager.Languages[index]);
        AccessibilityHandler.UpdateOptions(index);
    }
    
    /// <summary>
    /// Initialize recomputes index from the active language; a name not in the list gives -1.
    /// </summary>
    public IEnumerator RevertSettings(string value)
    {
        yield return LocalizationManager.SetLanguage(value);
        Initialize();
    }
}
