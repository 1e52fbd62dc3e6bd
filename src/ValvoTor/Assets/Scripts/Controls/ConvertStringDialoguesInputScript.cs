/*
 * Rewrites the dialogue text of the AutoInteraction on this object, replacing sprite tags with
 * button tags for configured actions. Each message is first localized from its original text. It
 * reruns on enable when AutoConvertOnEnable is set, and whenever GameInput reports a control
 * scheme change.
 */
using RenveDor.Localization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ConvertStringDialoguesInputScript : MonoBehaviour, IControlsChangedHandle
{
    [System.Serializable]
    public struct ButtonActionPair
    {
        public string stringButton;
        public GameInput.KeyMap action;
    }

    [SerializeField] InputActionAsset AssetReference;
    [SerializeField] bool AutoConvertOnEnable;
    [SerializeField] ButtonActionPair[] ButtonActionPairs;

    /// <summary>
    /// Holds each message's untransformed text, keyed by the message object. Later passes start
    /// from the original, not from already rewritten text.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<object, string> originalTexts = new System.Collections.Generic.Dictionary<object, string>();

    private void OnEnable()
    {
        // With auto-convert on and no pairs, this returns before registering, so scheme changes
        // are not received.
        if (AutoConvertOnEnable)
        {
            if (ButtonActionPairs == null || ButtonActionPairs.Length < 1)
            {
                Log.Error("Unable to parse, empty button pairs");
                return;
            }
        }

        if (AutoConvertOnEnable) Parse();
        GameInput.Register(this);
    }

    public void OnControlsChanged()
    {
        Parse();
    }

    public void Parse()
    {
        if (ButtonActionPairs == null || ButtonActionPairs.Length < 1)
        {
            Log.Error("Unable to parse, empty button pairs");
            return;
        }


        // Nothing happens when the object has no AutoInteraction.
        if (GetComponent<AutoInteraction>() is { } interaction)
        {
            foreach (Interaction item in interaction.Interactions)
            {
                foreach (var message in item.Dialogue)
                {
                    if (!originalTexts.TryGetValue(message, out string unTransformedText))
                    {
                        unTransformedText = message.text;
                        originalTexts[message] = unTransformedText;
                    }
                    // Localization runs before tag replacement, so the tags must appear in the
                    // localized text.
                    message.text = LocalizationManager.Get(unTransformedText);
                    foreach (ButtonActionPair pair in ButtonActionPairs)
                    {
                        // For a pair with stringButton X and action Y, every <sprite name="X">
                        // becomes <button=Y>.
                        var v1 = $"<sprite name=\"{pair.stringButton}\">";
                        var v2 = $"<button={pair.action}>";
                        message.text = message.text.Replace(v1, v2);
                    }
                }
            }
        }
    }
}
