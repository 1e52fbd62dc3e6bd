/*
 * Drives the in-game HUD. Each frame the whole canvas group fades in or out depending on which
 * dialogs are open. The items, objectives and noise gauge panels are shown or hidden through
 * buffered visibility commands. Setters never animate directly: they add or edit one command per
 * panel, and Update runs and empties the buffer each frame once Ready is set. Initial panel
 * visibility comes from the saved HUD state when there is one, otherwise from the loaded night
 * config once it exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MainHUDHandler : MonoBehaviour
{
	private CanvasGroup cgroup;
	[SerializeField]
	private CanvasGroup[] acgroups;

	/// <summary>
	/// Set once LocationManager has a visible room. Until then Update returns early, so queued
	/// commands wait in the buffer.
	/// </summary>
	private bool Ready;
	private bool Initialized;

	private static MainHUDHandler instance;
	/// <summary>
	/// Points at the last instance whose Awake ran.
	/// </summary>
	public static MainHUDHandler Instance => instance;

	public bool IsReady => Ready;
	public bool IsInitialized => Initialized;

	[SerializeField]
	private CanvasGroup items;

	[SerializeField]
	private CanvasGroup objectives;

	[SerializeField]
	private CanvasGroup gauges;

	[SerializeField]
	private CanvasGroup noiseGauge;

	[SerializeField]
	private CanvasGroup[] swappablePanel;

	private bool useMinimap = false;

	[SerializeField]
	private bool useEvents = false;

	[SerializeField]
	private UnityEvent OnMinimapShow;

	[SerializeField]
	private UnityEvent OnMinimapHide;

	/// <summary>
	/// These flags hold the visibility last requested through the buffer, not the panels' current
	/// alpha.
	/// </summary>
	public bool ItemIsVisible = false;
	public bool ObjectiveIsVisible = false;
	public bool NoiseIsVisible = false;

	/// <summary>
	/// Alpha change per unscaled second, so a full fade takes about 1/12 of a second.
	/// </summary>
	private readonly float fadeSpeed = 12f;

	private void Start()
	{
		cgroup = GetComponent<CanvasGroup>();
		cgroup.alpha = 0f;

		if (acgroups != null)
		{
			foreach (CanvasGroup g in acgroups)
			{
				g.alpha = 0f;
			}
		}

		this.InvokeDelayed(new WaitUntil(() => SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom), () =>
		{
			Ready = true;
		});


		// Panels start transparent and inactive, so the first show command fades them in from
		// zero.
		items.alpha = 0f;
		objectives.alpha = 0f;
		noiseGauge.alpha = 0f;

		items.gameObject.SetActive(false);
		objectives.gameObject.SetActive(false);
		noiseGauge.gameObject.SetActive(false);

		// A saved HUD state takes precedence over the night config, and Initialized is set at once
		// instead of waiting for the config.
		if (GameSave.Current.GetSavedHUDState() != null)
		{
			SetItemsVisibility(GameSave.Current.GetSavedHUDState().Items);
			SetObjectivesVisibility(GameSave.Current.GetSavedHUDState().Objectives);
			SetNoiseVisibility(GameSave.Current.GetSavedHUDState().Noise);

			Initialized = true;
			return;
		}
		
		this.InvokeDelayed(new WaitUntil(() => LocationManager.HasNightConfig() && LocationManager.LoadedNightConfig), () =>
		{
			var state = LocationManager.LoadedNightConfig.HudState;

			SetItemsVisibility(state.Items);
			SetObjectivesVisibility(state.Objectives);
			SetNoiseVisibility(state.Noise);

			Initialized = true;
		});
	}

	public void ReadyUI()
	{
		if(LocationManager.HasNightConfig() && LocationManager.LoadedNightConfig)
		{
			var state =  LocationManager.LoadedNightConfig.HudState;

			SetItemsVisibility(state.Items);
			SetObjectivesVisibility(state.Objectives);
			SetNoiseVisibility(state.Noise);

			return;
		}

		SetItemsVisibility(true);
		SetObjectivesVisibility(true);
		SetNoiseVisibility(true);
	}

	public void SetHudState(in NightInfoDataScript.HUDState hudstate)
	{
		SetItemsVisibility(hudstate.Items);
		SetObjectivesVisibility(hudstate.Objectives);
		SetNoiseVisibility(hudstate.Noise);
	}

	/// <summary>
	/// ShowMapButton is always reported as false.
	/// </summary>
	public (bool Items, bool Objectives, bool Noise, bool ShowMapButton) GetStateVisibility() => (ItemIsVisible, ObjectiveIsVisible, NoiseIsVisible, false);

	private void Awake()
	{
		// AddOrEditVisibilityCommand also creates the buffer lazily, so whichever runs first
		// creates it.
		instance = this;
		if (COMMAND_BUFFER == null)
			COMMAND_BUFFER = new List<ICOMMAND>(10);
	}

	#region Commands

	//Interface for commands
	private interface ICOMMAND
	{
		void Execute();
	}

	//Visibility command

	[System.Serializable]
	private class HUD_VISIBLITY_COMMAND : ICOMMAND
	{
		private CanvasGroup hudpart;
		private bool visible;
		private float duration;

		//Execution
		public void Execute()
		{
			// Cancelling any running tween on this panel first keeps an earlier fade from
			// competing with this one.
			LeanTween.cancel(hudpart.gameObject);

			if (visible)
			{
				hudpart.gameObject.SetActive(true);
				// Ignoring time scale lets the fade run while the game is paused.
				LeanTween.alphaCanvas(hudpart, 1f, duration).setIgnoreTimeScale(true);
			}
			else
			{
				// The panel is deactivated only when the fade-out completes, so it stays visible
				// while fading.
				LeanTween.alphaCanvas(hudpart, 0f, duration).setIgnoreTimeScale(true).setOnComplete(() =>
				{
					hudpart.gameObject.SetActive(false);
				});
			}
		}

		public bool IsVisible() => visible;
		public bool HasHUDPart(CanvasGroup hudpart) => this.hudpart == hudpart;

		public HUD_VISIBLITY_COMMAND(CanvasGroup hudpart, bool visible, float duration)
		{
			this.hudpart = hudpart;
			this.visible = visible;
			this.duration = duration;
		}

		public void SetHUDPart(CanvasGroup hudpart)
		{
			this.hudpart = hudpart;
		}

		public void SetVisible(bool visible)
		{
			this.visible = visible;
		}

		public void SetDuration(float duration)
		{
			this.duration = duration;
		}
	}

	#endregion

	#region Execution

	//Main Execution

	private List<ICOMMAND> COMMAND_BUFFER;
	/// <summary>
	/// Fade length captured by each command when it is added or edited. Changing it affects only
	/// commands created or edited later.
	/// </summary>
	private float duration = 0.25f;

	private void Update()
	{
		if (!Ready)
			return;

		// This branch is checked first, so phone dialing keeps the HUD visible even when a text
		// box, prompt blocker or pause panel is showing.
		if (SingletonMB<MechanicPhoneDialing>.Instance != null)
		{
			cgroup.alpha = Mathf.MoveTowards(cgroup.alpha, 1f, Time.unscaledDeltaTime * fadeSpeed);
		}
		else if ((SingletonMB<TextBox>.Instance is TextBox box && box.IsInView) || (SingletonMB<GlobalPromptDisable>.Instance != null && SingletonMB<GlobalPromptDisable>.Instance.gameObject.activeSelf) || (SingletonMB<PausePanel>.Instance != null && SingletonMB<PausePanel>.Instance.gameObject.activeSelf))
		{
			cgroup.alpha = Mathf.MoveTowards(cgroup.alpha, 0f, Time.unscaledDeltaTime * fadeSpeed);
		}
		else
		{
			cgroup.alpha = Mathf.MoveTowards(cgroup.alpha, 1f, Time.unscaledDeltaTime * fadeSpeed);
		}

		//auxiliar cgroups
		if (acgroups != null)
		{
			foreach (CanvasGroup cg in acgroups)
			{
				// Auxiliary groups copy the main group's alpha rather than fading on their own.
				cg.alpha = cgroup.alpha;
			}
		}

		// Commands run in the order they were first added, and clearing afterwards means each
		// request executes once.
		foreach (ICOMMAND command in COMMAND_BUFFER)
		{
			command.Execute();
		}

		COMMAND_BUFFER.Clear();
	}

	#endregion

	public static void SetVisibilityChangeDuration(float value)
	{
		if (Instance)
		{
			Instance.duration = value;
		}
	}

	//Add/Edit commands
	public void SetItemsVisibility(bool isVisible)
	{
		AddOrEditVisibilityCommand(items, isVisible);
	}


	public void SetObjectivesVisibility(bool isVisible)
	{
		AddOrEditVisibilityCommand(objectives, isVisible);
	}

	public void SetGaugesVisibility(bool isVisible)
	{
		SetNoiseVisibility(isVisible);
	}

	public void SetNoiseVisibility(bool isVisible)
	{
		AddOrEditVisibilityCommand(noiseGauge, isVisible);
	}

	//Information queryers
	public bool GetNoiseVisibility()
	{
		// True only after a fade-in has fully reached alpha 1, so it reads false partway through a
		// fade.
		return noiseGauge.alpha == 1f;
	}

	//Two-in-one function: add or edit
	private void AddOrEditVisibilityCommand(CanvasGroup hudpart, bool isVisible)
	{
		if (COMMAND_BUFFER == null)
			COMMAND_BUFFER = new List<ICOMMAND>(10);

		// At most one command per panel sits in the buffer. A later request in the same frame
		// overwrites the earlier one's visibility and duration.
		if (COMMAND_BUFFER.Find(cmd => cmd is HUD_VISIBLITY_COMMAND && (cmd as HUD_VISIBLITY_COMMAND).HasHUDPart(hudpart)) is HUD_VISIBLITY_COMMAND visCmd && visCmd != null)
		{
			visCmd.SetHUDPart(hudpart);
			visCmd.SetVisible(isVisible);
			visCmd.SetDuration(duration);
		}
		else
		{
			// A new command is skipped when the panel is already fully at the requested alpha. For
			// example, hiding at alpha 0 does nothing, while hiding at alpha 0.5 queues a fade.
			if ((hudpart.alpha == 1f & isVisible) || (hudpart.alpha == 0f && !isVisible))
				return;

			COMMAND_BUFFER.Add(new HUD_VISIBLITY_COMMAND(hudpart, isVisible, duration));
		}

		// The early return above also skips this loop, so a skipped request leaves its visibility
		// flag unchanged.
		foreach (ICOMMAND command in COMMAND_BUFFER)
		{
			if (command is HUD_VISIBLITY_COMMAND panelvis)
			{
				if (panelvis.HasHUDPart(items))
				{
					ItemIsVisible = panelvis.IsVisible();
				}
				else if (panelvis.HasHUDPart(objectives))
				{
					ObjectiveIsVisible = panelvis.IsVisible();
				}
				else if (panelvis.HasHUDPart(noiseGauge))
				{
					NoiseIsVisible = panelvis.IsVisible();
				}
			}
		}
	}
}
