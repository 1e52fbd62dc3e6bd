/*
 * Shows queued, paged tutorial cards over a paused game and steps the player through them.
 * LoadTutorialData resets the page and image pointers from an asset. DisplayTutorialData clears
 * the image slots, fills them with the asset's picture-card prefabs, shows the first description
 * page and fades the container in, then ignores input for two unscaled seconds. Select advances
 * pages; past the last one, CloseTutorial fades out and then either shows the next queued asset or
 * deactivates the object. Enabling the object sets the time scale to 0 and disabling it restores
 * 1, so all timing here runs unscaled.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;
using System;

public class TutorialScreen : SingletonInputListener<TutorialScreen>
{
    [SerializeField] private TutorialScriptableObjects LoadedTutorial;
    /// <summary>
    /// Copies waiting to be shown after the current tutorial closes; CloseTutorial takes them from
    /// the front, one per close.
    /// </summary>
    [SerializeField] private List<TutorialScriptableObjects> QueuedTutorial;
    [SerializeField] private CanvasGroup Container;
    [SerializeField] private Image[] images;
    [SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text description;
    [SerializeField] private GameObject ImageHolder;
    [SerializeField] private GameObject PressAnyKeyPrompt;
    [SerializeField] private HorizontalLayoutGroup ImageGroup;

    [SerializeField] private UnityEvent OnTutorialLoaded;
    [SerializeField] private UnityEvent OnTutorialFinished;
    [SerializeField] private UnityEvent OnAllTutorialsFinished;

    [SerializeField] private Image tab1;
    [SerializeField] private Image tab2;
    [SerializeField] private Image tab3;

    [SerializeField] private Sprite activeTabImage;
    [SerializeField] private Sprite inactiveTabImage;

    [SerializeField] private Image leftArrow;
    [SerializeField] private Image rightArrow;

    /// <summary>
    /// imageCount and descriptionCount come from the loaded asset. The two pointers index the
    /// current image slot and description page, and both are reset to 0 on each load and close.
    /// </summary>
    private int imageCount;
    private int descriptionCount;
    private int imagePointer;
    private int descriptionPointer;
    public override int Priority => 800000;
    public override bool DefaultInputConsumption => true;
    /// <summary>
    /// False from the start of each display until the two-second unscaled delay ends, and again
    /// once closing begins. While it is false, select, move and image changes do nothing.
    /// </summary>
    private bool readyToInput;

    /// <summary>
    /// Marks one of the three tabs as active and dims the arrow on the side that can go no further.
    /// Every tab is reset first, so an index outside 0–2 leaves all tabs inactive and the arrows
    /// untouched. Index 0 sets the left arrow's alpha to 0.3 and the right to 1, index 2 does the
    /// reverse, and index 1 sets both to 1.
    /// </summary>
    private void SetActiveTab(int index)
    {
        tab1.sprite = inactiveTabImage;
        tab2.sprite = inactiveTabImage;
        tab3.sprite = inactiveTabImage;

        if (!(index >= 0 && index < 3)) return;

        Color leftArrowColor = leftArrow.color;
        Color rightArrowColor = rightArrow.color;
        leftArrowColor.a = 1;
        rightArrowColor.a = 1;

        if (index == 0)
        {
            leftArrowColor.a = 0.3f;
        }
        else if (index == 2)
        {
            rightArrowColor.a = 0.3f;
        }
        leftArrow.color = leftArrowColor;
        rightArrow.color = rightArrowColor;

        Image[] tabs = new Image[] { tab1, tab2, tab3 };
        tabs[index].sprite = activeTabImage;
    }

    public void QueueTutorialData(TutorialScriptableObjects dat)
    {
        QueuedTutorial ??= new List<TutorialScriptableObjects>();
        // The asset is instantiated, so the queued entry is a separate object from the one passed
        // in.
        var loadedCopy = Instantiate(dat);
        QueuedTutorial.Add(loadedCopy);
    }

    /// <summary>
    /// Order matters here: loading resets the pointers that DisplayTutorialData reads, and the tab
    /// is set to 0 to match the image strip's reset position.
    /// </summary>
    public void LoadAndDisplayTutorialData(TutorialScriptableObjects dat)
    {
        LoadTutorialData(dat);
        DisplayTutorialData();
        SetActiveTab(0);
    }
    public void LoadTutorialData(TutorialScriptableObjects dat)
    {
        // Activating the object runs OnEnable, which pauses time and hides the container until
        // DisplayTutorialData shows it.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        LoadedTutorial = dat;
        imageCount = dat.maxImages;
        descriptionCount = dat.maxDescriptions;
        imagePointer = 0;
        descriptionPointer = 0;
        // Moves the image strip back to its first card.
        ImageGroup.GetRectTransform().anchoredPosition = Vector2.zero;
    }
    public void DisplayTutorialData()
    {

        Log.Warning("Displaying new tutorial data...");
        PressAnyKeyPrompt?.SetActive(false);
        readyToInput = false;


        // Cleanup frees every image slot first, so the loop below can claim them in order.
        Cleanup();
        Log.Warning("Loading...");

        AdventurePC.Instance?.Stop();

        //Images
        if (LoadedTutorial.pictureCards.Length > 0)
        {
            ImageHolder.SetActive(true);
            for (int i = 0; i < LoadedTutorial.pictureCards.Length; i++)
            {
                // Each card takes the first image slot that is still disabled; when there are more
                // cards than slots, the extra cards are skipped.
                var img = images.Where(i => !i.enabled).FirstOrDefault();
                if (img != null)
                {
                    Instantiate(LoadedTutorial.pictureCards[i], img.rectTransform.position, Quaternion.identity, img.rectTransform);
                    img.enabled = true;
                    img.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            ImageHolder.SetActive(false);
        }

        //Texts
        title.text = LoadedTutorial.title;
        // The description is set only through ConvertStringInputScript on the description object;
        // without that component the text stays empty after Cleanup.
        if (LoadedTutorial.TryGetDescription(descriptionPointer, out string descForDisplay))
        {
            var convtstrscript = description.GetComponent<ConvertStringInputScript>();
            if (convtstrscript != null)
            {
                convtstrscript.SetCachedText(descForDisplay);
                convtstrscript.Parse();
            }
        }

        //Animations
        if (descriptionPointer == 0)
        {
            // Runs only on the first page, and loading resets descriptionPointer, so each newly
            // loaded tutorial fades in. The tween ignores time scale because time is paused while
            // this screen is enabled.
            Container.alpha = 0f;
            LeanTweenExt.LeanAlpha(Container, 1f, 1f).setIgnoreTimeScale(true);
        }


        SetVisiblity(true);
        // Input unlocks and the prompt appears after two real-time seconds, even though the time
        // scale is 0.
        this.InvokeDelayedUnscaled(2f, () =>
        {
            readyToInput = true;
            PressAnyKeyPrompt?.SetActive(true);
        });
        OnTutorialLoaded?.Invoke();
    }
    public void CloseTutorial()
    {
        readyToInput = false;

        OnTutorialFinished?.Invoke();

        PressAnyKeyPrompt?.SetActive(false);

        descriptionPointer = 0;
        imagePointer = 0;

        Log.Warning("Closing tutorial...");
        try
        {
            // The fade-out runs unscaled over one second. Handling the queue and deactivation in
            // the completion callback means the next tutorial starts only after the fade ends.
            LeanTweenExt.LeanAlpha(Container, 0f, 1f).setIgnoreTimeScale(true).setOnComplete(() =>
            {
                SetVisiblity(false);
                LoadedTutorial = null;
                if (QueuedTutorial?.Count > 0)
                {
                    Log.Warning("There is a queued tutorial data and will be loaded! - tutorial will not be closed");
                    // The front entry is shown first and only then removed from the queue.
                    LoadAndDisplayTutorialData(QueuedTutorial[0]);
                    QueuedTutorial.RemoveAt(0);
                }
                else
                {
                    OnAllTutorialsFinished?.Invoke();
                    // Deactivating triggers OnDisable, which sets the time scale back to 1.
                    gameObject.SetActive(false);
                }
            });
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
    }
    public void SetVisiblity(bool isVisible)
    {
        
        Container?.gameObject?.SetActive(isVisible);
    }
    public void Cleanup()
    {
        // Destroys the instantiated cards under each slot, then disables the Image component and
        // its object in one expression, which frees the slot for DisplayTutorialData.
        foreach (Image img in images)
        {
            img.sprite = null;
            foreach (Transform child in img.transform)
            {
                Destroy(child.gameObject);
            }
            img.gameObject.SetActive(img.enabled = false);
        }
        description.text = string.Empty;
    }

    protected override void OnEnable()
    {
		// Time stops while the screen is enabled; the container stays hidden until a tutorial is
		// displayed.
		Time.timeScale = 0f;
		base.OnEnable();
        Container?.gameObject?.SetActive(false);
    }
    protected override void OnDisable()
    {
        Time.timeScale = 1f;
        base.OnDisable();
        Container?.gameObject?.SetActive(false);
    }


    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        return DoAction(ctx);
    }

    /// <summary>
    /// Only the horizontal direction matters: a positive x moves right, a negative x moves left,
    /// and zero does nothing. Nothing happens with one image or none, before input unlocks, or on
    /// phases other than started; every case returns true.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && readyToInput && imageCount > 1)
        {
            var dir = ctx.ReadValue<Vector2>();
            if (dir.x > 0)
            {
                ChangeImageRight();
            }
            else if (dir.x < 0)
            {
                ChangeImageLeft();
            }
        }
        return true;
    }

    public override bool OnTabNextInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            NextDescription();
        }
        return base.OnTabNextInput(ctx);
    }

    public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            PreviousDescription();
        }
        return base.OnTabNextInput(ctx);
    }

    public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            NextDescription();
        }
        return base.OnMinigameJumpInput(ctx);
    }

    public void NextDescription()
    {
        IncrementDescriptionPointer(1);
        return;
    }

    public void PreviousDescription()
    {
        IncrementDescriptionPointer(-1);
        return;
    }

    /// <summary>
    /// Wraps the page index in both directions, and adding descriptionCount keeps the sum
    /// non-negative before the modulo. With 3 pages, going back from 0 gives (0 - 1 + 3) % 3 = 2,
    /// and going forward from 2 gives (2 + 1 + 3) % 3 = 0. With one page or none it returns early,
    /// which also avoids a modulo by zero.
    /// </summary>
    private void IncrementDescriptionPointer(int incrementValue)
    {
        if (descriptionCount <= 1)
            return;

        descriptionPointer = (descriptionPointer + incrementValue + descriptionCount) % descriptionCount;
        if (LoadedTutorial.TryGetDescription(descriptionPointer, out string descForDisplay))
        {
            var convtstrscript = description.GetComponent<ConvertStringInputScript>();
            if (convtstrscript != null)
            {
                convtstrscript.SetCachedText(descForDisplay);
                convtstrscript.Parse();
            }
        }
    }

    /// <summary>
    /// Shifts the image strip left by one card width plus twice the spacing per step. The pointer
    /// stops at 2 to match the three tabs, and the modulo wraps it when there are fewer images:
    /// with 2 images, moving right from 1 gives (1 + 1 + 2) % 2 = 0. With a spacing of 20 and a
    /// width of 500, pointer 2 places the strip at 2 * (-40 - 500) = -1080.
    /// </summary>
    public void ChangeImageRight()
    {
        if (readyToInput)
        {
            if (imagePointer < 2)
            {
                imagePointer = (imagePointer + 1 + imageCount) % imageCount;
                ImageGroup.GetRectTransform().anchoredPosition = new Vector2(imagePointer * ((-2 * ImageGroup.spacing) - ImageGroup.GetRectTransform().GetWidth()), 0f);
                SetActiveTab(imagePointer);
            }
        }
    }

    /// <summary>
    /// Moves only while the pointer is above 0, so the modulo never wraps here and the result is
    /// simply one less.
    /// </summary>
    public void ChangeImageLeft() {
        if (readyToInput)
        {
            if (imagePointer > 0)
            {
                imagePointer = (imagePointer - 1 + imageCount) % imageCount;
                ImageGroup.GetRectTransform().anchoredPosition = new Vector2(imagePointer * ((-2 * ImageGroup.spacing) - ImageGroup.GetRectTransform().GetWidth()), 0f);
                SetActiveTab(imagePointer);
            }
        }
    }

    /// <summary>
    /// Select pages forward without wrapping. The pointer is incremented before the check, so with
    /// 2 pages the first press shows page 1 and the second press makes it 2, which reaches the
    /// count and closes the tutorial. Exceptions are logged, and the return value is always
    /// DefaultInputConsumption.
    /// </summary>
    private bool DoAction(InputAction.CallbackContext ctx)
    {
        try
        {
            if (ctx.started && readyToInput)
            {
                if (++descriptionPointer < descriptionCount)
                {
                    if (LoadedTutorial.TryGetDescription(descriptionPointer, out string descForDisplay))
                    {
                        var convtstrscript = description.GetComponent<ConvertStringInputScript>();
                        if (convtstrscript != null)
                        {
                            convtstrscript.SetCachedText(descForDisplay);
                            convtstrscript.Parse();
                        }
                    }
                }
                else
                {
                    PressAnyKeyPrompt?.SetActive(false);
                    readyToInput = false;
                    CloseTutorial();
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
        return DefaultInputConsumption;
    }
}
