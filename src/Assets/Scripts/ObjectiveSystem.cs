/*
 * Polls the tracked quest each frame for its current objective. When the name changes, the
 * objective is saved to the quest log, listeners are told, and Oswald's heartbeat drops by 0.1. A
 * coroutine then fades the label out and slides the new objective in from the right.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using System;
	
public class ObjectiveSystem : SingletonMB<ObjectiveSystem>
{
	[SerializeField] TMP_Text textRef;
	
	[SerializeField] string StrHideText = "Hide!";

	[SerializeField] bool enableHideText;

	public string currentObjective => CurrentObjective;
	private string CurrentObjective = string.Empty;

	public Action<string> OnObjectiveChanged;

	public UnityEvent OnNewObjectivePopped;
	public UnityEvent<string> OnObjectiveTextUpdate;

	public void SetEnableHideText(bool flag)
    {
		enableHideText = flag;
    }
	public void SetHideText(string text)
    {
		StrHideText = text;
    }

	public Quest ActiveQuest => QuestManager.TrackingQuest;

	protected void Start()
    {
        CurrentObjective = string.Empty;
        textRef.text = string.Empty;

		OnObjectiveTextUpdate?.Invoke(textRef.text);
    }

	protected void Update()
    {

        // While the label is inactive, changes are not detected, so they are picked up once it
        // shows again.
        if (!textRef.gameObject.activeInHierarchy)
        {
            return;
        }

        if (ActiveQuest != null && ActiveQuest.TryGetCurrentObjective(out var objective))
		{
			// Empty names never replace the current objective; an unchanged name instead restores
			// a label left showing the hide text.
			if (objective.Name != CurrentObjective && objective.Name != string.Empty)
			{
				ObjectiveChanged(objective.Name);
			}
			else if (textRef.text == StrHideText)
			{
				textRef.text = CurrentObjective;
				OnObjectiveTextUpdate?.Invoke(textRef.text);
			}
		}
	}
	
	protected void ObjectiveChanged(string newObjective)
	{	
		CurrentObjective = newObjective;


		GameSave.Current.AddQuestlogs(CurrentObjective);
		Debug.LogError($"[ObjectiveSystem] Quest Updated: {CurrentObjective}");

		OnObjectiveChanged?.Invoke(CurrentObjective);

		UpdateUIText(CurrentObjective);
		SingletonMB<GameManager>.Instance.Oswald.Heartbeat -= 0.1f;

	}
	
	protected void UpdateUIText(string new_objective)
	{
		if(RunningPopup != null)
        {
			// Stopping the earlier popup keeps one animation driving the label; a quick second
			// change restarts from the delay.
			StopCoroutine(RunningPopup);
        }
		RunningPopup = StartCoroutine(PopNewObjective());

	}

	Coroutine RunningPopup;
	IEnumerator PopNewObjective()
	{

		//First wait a bit before it's shown - just gives a tiny bit of a delay to the objective update for dialogue scenes
		yield return new WaitForSeconds(1f);

		// Holds the popup while a scene loads, a text box is in view, a cinematics controller
		// exists, or no room is visible.
		yield return new WaitWhile(() => SingletonMB<SceneFader>.Instance?.LoadingScene == true || SingletonMB<TextBox>.Instance?.IsInView == true || SingletonMB<CinematicsController>.Instance || !SingletonMB<LocationManager>.Instance.VisibleRoom);


        textRef.CrossFadeAlpha(0f, 0.2f, false);
		yield return new WaitForSeconds(0.3f);

		Vector2 hidePos = Vector2.right * 500f;
		textRef.GetRectTransform().anchoredPosition = hidePos;
		textRef.CrossFadeAlpha(1f, 0f, false);
		textRef.text = CurrentObjective;

		OnObjectiveTextUpdate?.Invoke(textRef.text);
		OnNewObjectivePopped?.Invoke();

		float lerp = 0f;
		// lerp grows by frame time, so the slide from 500 units right to the anchor takes about
		// one second.
		while (lerp < 1f)
		{
			lerp += Time.deltaTime;

			textRef.GetRectTransform().anchoredPosition = Vector2.Lerp(hidePos, Vector2.zero, LeanTween.easeOutQuart(0f, 1f, lerp));
			yield return new WaitForEndOfFrame();
		}
	}
}
