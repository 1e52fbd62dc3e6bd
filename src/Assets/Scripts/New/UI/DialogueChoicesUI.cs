/*
 * Shows a question in TextBox with a list of choices and reports the picked index through a
 * callback. Display fills one layout child per option, deactivates the rest, greys out disabled
 * ones and starts a countdown slider for timed options that disables the choice when it runs out.
 * While IsInView, move and select input goes to the selection manager and interact input picks the
 * selected choice. Hide clears the view and cancels the countdown tweens, and the static Show
 * forwards to the singleton only if one exists.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

using MoreLinq;

using NoxLibrary;

using TMPro;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using RenveDor.Localization;
using Febucci.UI;

public class DialogueChoicesUI : SingletonInputListener<DialogueChoicesUI>
{
	#region Variables.

	[SerializeField] protected SelectionManager selectionManager;
	[SerializeField] protected SelectionFrame selectionFrame;
    [SerializeField] protected LayoutGroupNavigation layoutGroupNavigation;
    [SerializeField] protected MixedAudioClip selectionClip;
    [SerializeField] protected MixedAudioClip disabledSelectionClip;

    public override int      Priority                => 200000;
	/// <summary>
	/// Input is consumed by default only while the choices are on screen.
	/// </summary>
	public override bool     DefaultInputConsumption => IsInView;

    public static bool IsInView { get; protected set; }

    /// <summary>
    /// The enabled flag can change after Display when a countdown ends, so interact reads it from
    /// here rather than from the original arguments.
    /// </summary>
    protected (string key, string description, bool enabled, float time)[] Options { get; set; }
    protected Action<int>  Callback { get; set; }

    #endregion

    #region Methods.

    public void Display(TextBox.Message question, Action<int> onChoiceSelected, params (string key, string message, bool enabled, float time)[] options)
	{
        TextBox.Show(question, hasChoice: true);

        TextBox.SkipTypewriter();

        IsInView = true;
        Callback = onChoiceSelected;
        Options  = options;

        layoutGroupNavigation.gameObject.SetActive(true);
        selectionManager.gameObject.SetActive(true);
        selectionFrame.gameObject.SetActive(true);

		// The loop walks the layout's children, not the options, so option i always lands on child
		// i and any option past the child count is never shown.
		for(int i = 0; i < layoutGroupNavigation.transform.childCount; i++)
        {
			if(!Mathn.IsIndexOf(i, options))
            {
				layoutGroupNavigation.transform.GetChild(i).gameObject.SetActive(false);
				continue;
            }

            var (name, message, enabled, time) = options[i];
			var choiceTransform = layoutGroupNavigation.transform.GetChild(i);

			choiceTransform.gameObject.SetActive(true);

			if(choiceTransform.TryFind("Name", out var nameObj) && nameObj.TryGetComponent(out TextAnimatorPlayer nameTextAnimator))
				nameTextAnimator.ShowText(name);

			if(choiceTransform.TryFind("Message", out var messageObj) && messageObj.TryGetComponent(out TextAnimatorPlayer messageTextAnimator))
				messageTextAnimator.ShowText(LocalizationManager.Get(message));

			if(choiceTransform.TryFind("TimeSlider", out var slider) && slider.TryGetComponent(out Slider timeSlider))
            {
				slider.SetActive(time > 0f && enabled);

                // Keeps the slider range positive when time is zero or negative; the slider is
                // hidden in that case anyway.
                timeSlider.maxValue = time.AtLeast(0.01f);
				timeSlider.value    = time;

				if(time > 0f && enabled)
				{
					// The lambda captures this copy, because the for variable i is shared across
					// iterations and would hold the final count by the time the tween completes.
					int index = i;

					// Drains the slider from time to 0 over time seconds; with time 5 it empties
					// after 5 s, then the option is disabled and greyed, so a later interact plays
					// the disabled clip.
					LeanTween.value(timeSlider.gameObject, time, 0, time).setOnUpdate(f =>
					{
						timeSlider.value = f;
					}).setOnComplete(() =>
					{
						Options[index].enabled = false;

						choiceTransform.GetComponentsInChildren<TextMeshProUGUI>().ForEach(tmp => tmp.color = Color.grey);
						choiceTransform.GetComponentsInChildren<Image>().ForEach(img => img.color = Color.grey);
					});
				}
            }

            // This runs right away, before any countdown completes, so the later grey from the
            // completion callback is not overwritten.
            choiceTransform.GetComponentsInChildren<TextMeshProUGUI>().ForEach(tmp => tmp.color = enabled ? Color.white : Color.grey);
            choiceTransform.GetComponentsInChildren<Image>().ForEach(img => img.color = enabled ? Color.white : Color.grey);
        }

		// Navigation is refreshed only after every child has been activated or deactivated.
		layoutGroupNavigation.UpdateChildNavigation();
        layoutGroupNavigation.ResetLastSelected();

		selectionManager.Select(layoutGroupNavigation.MySelectable);
	}

    public void Hide(bool alsoHideTextBox = true)
    {
        if(alsoHideTextBox && SingletonMB<TextBox>.Instance)
            SingletonMB<TextBox>.Instance.Hide();

		IsInView = false;

		layoutGroupNavigation.gameObject.SetActive(false);
		selectionManager.gameObject.SetActive(false);
		selectionFrame.gameObject.SetActive(false);

		for(int i = 0; i < layoutGroupNavigation.transform.childCount; i++)
        {
            // Only children that held an option get their tween cancelled, which stops a running
            // countdown from disabling an option after the choices close.
            if(!Mathn.IsIndexOf(i, Options))
                continue;

            if(layoutGroupNavigation.transform.GetChild(i).TryFind("TimeSlider", out var slider) && slider.TryGetComponent(out Slider timeSlider))
            {
                timeSlider.gameObject.SetActive(false);
                LeanTween.cancel(timeSlider.gameObject);
            }
        }
	}

	public override bool OnInteractInput(InputAction.CallbackContext ctx)
	{
		if(!IsInView)
			return false;

		// Other phases of the same press are consumed without acting, so one press picks at most
		// once.
		if(!ctx.started)
			return true;

		// The sibling index equals the option index because Display puts option i on child i.
		int index = selectionManager.Selected.transform.GetSiblingIndex();

		if(Mathn.IsIndexOf(index, Options) && Options[index].enabled)
		{
			// Hiding before the callback means a callback that opens new choices is not undone by
			// this Hide.
			Hide();
			selectionClip?.PlayOneShot(transform);

			Callback?.Invoke(index);
		}
		else
        {
            disabledSelectionClip?.PlayOneShot(transform);
        }

		return true;
	}

	/// <summary>
	/// When not in view these return false, so the input is left for other listeners.
	/// </summary>
	public override bool OnMoveInput(InputAction.CallbackContext ctx) => (IsInView && selectionManager.OnMoveInput(ctx));
	public override bool OnSelectInput(InputAction.CallbackContext ctx) => (IsInView && selectionManager.OnSelectInput(ctx));

	#endregion

	#region Static methods.

	public static void Show(TextBox.Message question, Action<int> onChoiceSelected, params (string key, string message, bool enabled, float time)[] options)
    {
        // Without an instance nothing is shown and the callback is never invoked.
        if(SingletonMB<DialogueChoicesUI>.Instance)
			SingletonMB<DialogueChoicesUI>.Instance.Display(question, onChoiceSelected, options);
    }

    #endregion
}
