/*
 * Rewrites a TMP text so that input prompts show sprite icons for the current control scheme. On
 * enable it can first write a button tag from a target key map or a per-scheme override. It caches
 * the text through a localization lookup once, optionally parses, and registers so that
 * control-scheme changes rerun Parse. Parse restores the cached text, picks the sprite asset for
 * the scheme, then uses one of three modes: several sprite-name replacements, a single sprite-name
 * replacement, or a scan that turns each button tag into a sprite tag named by the icon database.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;
using RenveDor.Localization;

public class ConvertStringInputScript : MonoBehaviour, IControlsChangedHandle
{
    [SerializeField]
    private InputActionAsset AssetReference;
    [SerializeField]
    private bool AutoConvertOnEnable;
    [SerializeField]
    private bool UseTargetGameInput;
    [SerializeField]
    private bool DoReplaceMultiple;
    [SerializeField]
    private ReplaceInfo[] ReplaceValues;
    [SerializeField]
    private bool DoReplace;
    [SerializeField]
    private string FromString;
    [SerializeField]
    public GameInput.KeyMap ReplaceGameInput;
    [SerializeField]
    public bool IsCustom;
    [SerializeField]
    public string CustomID;
    [SerializeField]
    private GameInput.KeyMap TargetGameInput;
    [SerializeField]
    private AutoQuickTimeEventSpawner.SingleExlicitInfo[] TargetGameInputOverrides;
    /// <summary>
    /// Once true, CachedString is written back before every Parse, so each Parse starts from the
    /// same source text and never from text that was already converted.
    /// </summary>
    private bool IsCached;
    private string CachedString;

    private void OnEnable()
    {
        if (UseTargetGameInput)
        {
            TMP_Text text = GetComponent<TMP_Text>();
            if (text != null)
            {
                // With overrides, the button is taken from the first entry whose scheme matches
                // the current control scheme.
                if (TargetGameInputOverrides == null || TargetGameInputOverrides.Length == 0)
                {
                    text.text =
                        $"<button={TargetGameInput}>";
                }
                else
                {
                    text.text =
                        $"<button={TargetGameInputOverrides.Where(binfo => binfo.AssociatedScheme.Equals(GameInput.CurrentControlScheme)).FirstOrDefault().Button}>";
                }
            }
        }

        // Only the first enable caches, so a button tag written just above becomes part of the
        // cached source; the trimmed text is the localization key, and its result replaces the
        // cache.
        if (!IsCached)
        {
            IsCached = true;
            // Without a TMP_Text, the fallback string is cached and looked up instead.
            CachedString = GetComponent<TMP_Text>()?.text ?? "NEED FIXED";
            string localization = LocalizationManager.Get(CachedString.Trim());
            CachedString = localization;
        }
        if(AutoConvertOnEnable)
            Parse();
        // Paired with Deregister in OnDisable; while registered, OnControlsChanged reruns Parse.
        GameInput.Register(this);
    }

    private void OnDisable()
    {
        GameInput.Deregister(this);
    }

    /// <summary>
    /// Only OnEnable reads the target, so it is written to the text on the next enable; after that,
    /// Parse still writes back CachedString whenever a cache exists.
    /// </summary>
    public void SetTargetInput(GameInput.KeyMap newInput)
    {
        UseTargetGameInput = true;
        TargetGameInput = newInput;
    }

    public void SetTargetInputOverrides(AutoQuickTimeEventSpawner.SingleExlicitInfo[] overrides)
    {
        UseTargetGameInput = true;
        TargetGameInputOverrides = overrides;
    }

    public void SetCachedText(string text)
    {
        CachedString = text;

        string compareText = CachedString.Trim();

        string localization = LocalizationManager.Get(compareText);
        Debug.Log("LOC: " + compareText + " " + localization);
        CachedString = localization;

        IsCached = true;
    }

    public void OnControlsChanged()
    {
        Parse();
    }

    /// <summary>
    /// Unlike SetCachedText, this stores the text as it is, with no localization lookup, and leaves
    /// IsCached unchanged, so it only affects Parse once a cache exists.
    /// </summary>
    public void SetNewCache()
    {
        var text = GetComponent<TMP_Text>();
        if (text != null)
        {
            CachedString = text.text;
        }
    }

    public void Parse()
    {
        var text = GetComponent<TMP_Text>();
        if (text != null)
        {
            if (IsCached)
            {
                text.text = CachedString;
            }

            // Keeps the current sprite asset if the database is missing or has no asset for this
            // scheme.
            text.spriteAsset = SingletonSO<DynamicInputIconDatabaseScript>.Instance?.GetSpriteAsset(GameInput.CurrentControlScheme) ?? text.spriteAsset;
            // The modes are exclusive and checked in this order: multiple replacement first, then
            // single replacement, then the button-tag scan.
            if (DoReplaceMultiple && ReplaceValues != null && ReplaceValues.Length > 0)
            {
                foreach (var it in ReplaceValues)
                {
                    var Setup = it;
                    string inputName = Setup.ReplaceGameInput.ToString();
                    var Action = AssetReference.FindAction(inputName, false);
                    if (Action != null)
                    {
                        var DisplayString = Action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontUseShortDisplayNames, GameInput.CurrentControlScheme);
                        // The binding's display string is only a lookup key; the sprite name comes
                        // from the icon the database returns. This mode ignores IsCustom.
                        DisplayString = SingletonSO<DynamicInputIconDatabaseScript>.Instance.GetIcon(GameInput.CurrentControlScheme, DisplayString).GetName();

                        // For example, with FromString Key, every <sprite name="Key"> in the text
                        // becomes a sprite tag carrying the icon's name.
                        var Sequence = "<sprite name=\"" + Setup.FromString + "\">";
                        var ToSequence = "<sprite name=\"" + DisplayString + "\">";

                        text.text = text.text.Replace(Sequence, ToSequence);
                    }
                }
            }

            // perform the replacement in the incoming string and store it in a string.
            else if (DoReplace)
            {
                string inputName = ReplaceGameInput.ToString();
                var Action = AssetReference.FindAction(inputName, false);
                if (Action != null)
                {
                    var DisplayString = Action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontUseShortDisplayNames, GameInput.CurrentControlScheme);
                    // When IsCustom is set, CustomID replaces the binding string as the icon
                    // lookup key.
                    DisplayString = SingletonSO<DynamicInputIconDatabaseScript>.Instance.GetIcon(GameInput.CurrentControlScheme, IsCustom? CustomID : DisplayString).GetName();

                    var Sequence = "<sprite name=\"" + FromString + "\">";
                    var ToSequence = "<sprite name=\"" + DisplayString + "\">";

                    text.text = text.text.Replace(Sequence, ToSequence);
                }
            }

            else
            {
                // Trace for "Press <button=Use> now": the tag is found, Use is read up to the next
                // '>', and the tag is replaced if an action named Use exists. The scan then
                // resumes at the next '>', and it ends when IndexOf returns -1.
                int curIndex = 0;
                while (curIndex != -1 && (curIndex = text.text.IndexOf("<button=", curIndex)) >= 0)
                {
                    //button is found, we need to seperate the string for the button.
                    string btn = "";
                    // The action name is every character between "<button=" and the first '>'
                    // after the tag start; with no '>' nothing is read and the scan stops.
                    for (int i = curIndex + ("<button=").Length; i < text.text.IndexOf('>', curIndex); i++)
                    {
                        btn += text.text[i];
                    }

                    var Action = AssetReference.FindAction(btn, false);
                    if (Action != null)
                    {
                        var DisplayString = Action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontUseShortDisplayNames, GameInput.CurrentControlScheme);
                        DisplayString = SingletonSO<DynamicInputIconDatabaseScript>.Instance.GetIcon(GameInput.CurrentControlScheme, IsCustom? CustomID : DisplayString).GetName();
                        // Replace swaps every identical tag at once, so repeated prompts for the
                        // same action are converted in one pass.
                        text.text = text.text.Replace("<button=" + btn + ">", "<sprite name=\"" + DisplayString + "\">");
                    }

                    // When the action is missing, this skips past the unconverted tag's '>', so
                    // that tag stays as it is and the scan still moves forward.
                    curIndex = text.text.IndexOf('>', curIndex);
                }
            }
        }
    }
    /// <summary>
    /// One sprite-name and input pair used by the multiple-replacement mode.
    /// </summary>
    [System.Serializable]
    private struct ReplaceInfo
    {
        public string FromString;
        public GameInput.KeyMap ReplaceGameInput;
    }
}
