/*
 * Plays item-specific interactions from the inventory above the paused canvas. Interact finds the
 * entry whose name contains the item name. It raises the text box priority, can move the text box
 * off-screen and swap its animator, and draws the paused canvas at sort order 20. It then fades in
 * an optional image and starts the interaction and looping music. FinishInventoryInteraction must
 * follow, restoring the saved values, fading the image out and stopping the music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventorySystemInteractions : MonoBehaviour
{
    [Serializable]
    public class InventoryInteraction
    {
        /// <summary>
        /// Matched by substring, so it must contain the name passed to Contains or Interact.
        /// </summary>
        public string itemName;
        public Interaction interaction;
        public bool hasImage;
        public Sprite image;
    }

    [SerializeField]
    private List<InventoryInteraction> inventoryInteractions;

    public List<InventoryInteraction> InventoryInteractions => inventoryInteractions;

    [SerializeField]
    private InputBlocker inputBlocker;

    [SerializeField]
    private Image inventoryInteractionImage;

    [SerializeField]
    private float inventoryInteractionImageFadeDuration = 0.5f;

    [SerializeField]
    private bool isTextBoxInverted = true;

    [SerializeField]
    private RuntimeAnimatorController invertedRuntimeAnimatorController;

    [SerializeField]
    public MixedAudioPlayer Music;

    /// <summary>
    /// Saved by Interact and restored by FinishInventoryInteraction; a second Interact before
    /// finishing overwrites them with already-changed values.
    /// </summary>
    private int initialCanvasSortOrder;

    private int initialTextBoxPriority;

    private float initialAnchoredPositionY;

    private RuntimeAnimatorController initialRuntimeAnimatorController;

    private void OnDisable()
    {
        inventoryInteractionImage.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// True when any entry's name contains the trimmed query, e.g. "Key " matches an entry named
    /// "Old Key"; matching is case-sensitive.
    /// </summary>
    public bool Contains(string itemName)
    {
        // Remove all trailing whitespace
        return inventoryInteractions.Find(x => x.itemName.Contains(itemName.TrimEnd())) != null;
    }

    public void Interact(string itemName)
    {
        CanvasUpdateOnPausedTag canvasUpdateOnPausedTag = FindObjectOfType<CanvasUpdateOnPausedTag>();

        // Deactivate the ability for the player to exit
        initialTextBoxPriority = TextBox.Instance.TextBoxPriority;
        // Saved before any change so FinishInventoryInteraction can restore them.
        initialCanvasSortOrder = canvasUpdateOnPausedTag.targetCanvas.sortingOrder;
        // The priority is set between deregistering and registering events, so registration
        // happens with the new value.
        TextBox.Instance.DeregisterEvents();
        TextBox.Instance.TextBoxPriority = 1500000;
        TextBox.Instance.RegisterEvents();

        if (isTextBoxInverted)
        {
            RectTransform textBoxRectTransform = TextBox.Instance.GetComponent<RectTransform>();
            initialAnchoredPositionY = textBoxRectTransform.anchoredPosition.y;
            // Saves the old y, moves the box to y = -1000, and swaps in the inverted animator
            // controller.
            textBoxRectTransform.anchoredPosition = new Vector2(textBoxRectTransform.anchoredPosition.x, -1000f);
            initialRuntimeAnimatorController = TextBox.Instance.TextBoxAnimator.runtimeAnimatorController;
            TextBox.Instance.TextBoxAnimator.runtimeAnimatorController = invertedRuntimeAnimatorController;
        }

        // The tag component is switched off and its canvas switched on directly, then drawn at
        // sort order 20.
        canvasUpdateOnPausedTag.enabled = false;
        canvasUpdateOnPausedTag.targetCanvas.enabled = true;
        canvasUpdateOnPausedTag.targetCanvas.sortingOrder = 20;
        // Remove all trailing whitespace
        InventoryInteraction inventoryInteraction = inventoryInteractions.Find(x => x.itemName.Contains(itemName.TrimEnd()));
        if (inventoryInteraction.hasImage)
        {
            inventoryInteractionImage.sprite = inventoryInteraction.image;
            inventoryInteractionImage.transform.parent.gameObject.SetActive(true);
            StartCoroutine(FadeImageCoroutine(0f, 1f));
        }

        // The interaction runs with a null argument, and the music starts without waiting for the
        // fade.
        inventoryInteraction.interaction.Execute(null);
        Music.PlayLoop();
    }

    public void FinishInventoryInteraction()
    {
        // The fade-out starts first; the restoration below happens in the same frame while the
        // image is still fading.
        StartCoroutine(FinishInventoryInteractionCoroutine());
        CanvasUpdateOnPausedTag canvasUpdateOnPausedTag = FindObjectOfType<CanvasUpdateOnPausedTag>();

        // Reactivate the ability for the player to exit
        TextBox.Instance.DeregisterEvents();
        TextBox.Instance.TextBoxPriority = initialTextBoxPriority;
        TextBox.Instance.RegisterEvents();

        if (isTextBoxInverted)
        {
            RectTransform textBoxRectTransform = TextBox.Instance.GetComponent<RectTransform>();
            // Restores what Interact saved; this matches only if isTextBoxInverted had the same
            // value then.
            textBoxRectTransform.anchoredPosition = new Vector2(textBoxRectTransform.anchoredPosition.x, initialAnchoredPositionY);
            TextBox.Instance.TextBoxAnimator.runtimeAnimatorController = initialRuntimeAnimatorController;
        }

        // The canvas's enabled state is left as Interact set it.
        canvasUpdateOnPausedTag.enabled = true;
        canvasUpdateOnPausedTag.targetCanvas.sortingOrder = initialCanvasSortOrder;
        Music.DestroyActiveSound();
    }

    private IEnumerator FadeImageCoroutine(float initialAlpha, float targetAlpha)
    {
        // Input is blocked for the whole fade and unblocked at its end.
        inputBlocker.enabled = true;
        Color initial = new Color(inventoryInteractionImage.color.r, inventoryInteractionImage.color.g, inventoryInteractionImage.color.b, initialAlpha);
        Color target = new Color(inventoryInteractionImage.color.r, inventoryInteractionImage.color.g, inventoryInteractionImage.color.b, targetAlpha);
        float elapsedTime = 0f;
        while (elapsedTime < inventoryInteractionImageFadeDuration)
        {
            // Unscaled time lets the fade progress when Time.timeScale is 0; with duration 0.5,
            // alpha is halfway after 0.25 s.
            elapsedTime += Time.unscaledDeltaTime;
            inventoryInteractionImage.color = Color.Lerp(initial, target, elapsedTime / inventoryInteractionImageFadeDuration);
            yield return null;
        }

        // Ensure that the final color is set if the elapsed time exceeds the fade duration
        inventoryInteractionImage.color = target;
        inputBlocker.enabled = false;
    }

    private IEnumerator FinishInventoryInteractionCoroutine()
    {
        StartCoroutine(FadeImageCoroutine(1f, 0f));
        // Waits the fade duration in real time, then hides the panel.
        yield return new WaitForSecondsRealtime(inventoryInteractionImageFadeDuration);
        inventoryInteractionImage.transform.parent.gameObject.SetActive(false);
    }
}
