using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using System.Collections.Generic;
using LazyMagic.LazyClasses;

/// <summary>
/// Runs quick-time events on two paths. Gameplay inputs feed a static FIFO of IQuickTimeHandle, and
/// only the head entry receives input. Update separately drives one button-smash event, whose score
/// rises on input and decays over time until the event is consumed. UnityEvents for start and end
/// keep the static HasActiveQuickTime flag in step.
/// </summary>
public class QuickTimeController : SingletonInputListener<QuickTimeController>
{
	[Tooltip("Higher priority will let this superceed the breathing minigame.")]
	public bool IsHigherPriority;

	public SingletonMB<QuickTimeController>.OnDuplicateBehavior onSingeltonDuplicate;

	public UnityEvent OnQuickTimeStarted;

	public UnityEvent OnQuickTimeEnded;

	private bool m_hasActiveQuickTime;
	/// <summary>
	/// A higher value lets this listener outrank others; IsHigherPriority gives 900000 instead of
	/// 500000.
	/// </summary>
	public override int Priority => IsHigherPriority ? 900000 : 500000;

	public override bool DefaultInputConsumption => false;

	/// <summary>
	/// False when there is no instance.
	/// </summary>
	public static bool HasActiveQuickTime => SingletonMB<QuickTimeController>.Instance?.m_hasActiveQuickTime ?? false;

	protected override void Awake()
	{
		// Must run before base.Awake so that the singleton's duplicate handling uses the inspector
		// choice.
		OnDuplicate = onSingeltonDuplicate;
		base.Awake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_ActiveQTESmash = null;
		// Listeners are added on each enable and cleared on disable, so one pair is attached per
		// enable cycle. RemoveAllListeners drops only runtime listeners, not ones set up in the
		// inspector.
		OnQuickTimeStarted.AddListener(delegate
		{
			QuickTimeStarted();
		});
		OnQuickTimeEnded.AddListener(delegate
		{
			QuickTimeEnded();
		});
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		m_ActiveQTESmash = null;
		OnQuickTimeStarted.RemoveAllListeners();
		OnQuickTimeEnded.RemoveAllListeners();
	}

	public void DestroyInstance()
	{
		OnDestroyInstance();
	}

	protected virtual void QuickTimeStarted()
	{
		m_hasActiveQuickTime = true;
	}

	protected virtual void QuickTimeEnded()
	{
		m_hasActiveQuickTime = false;
	}

	[Serializable]
	public struct QTESmashData
	{
		public float duration;
		public float score;
		public float max;
		public float acceptable;
		public float increment;
		public float decay;
		public bool consumeOnAccepted;
		public bool noRadialTimer;
		[SerializeField]
		private bool postDur_consumeOnlyOnAcceptable;

		public bool IsConsumableOnAcceptable => postDur_consumeOnlyOnAcceptable;

		/// <summary>
		/// Arguments map in order onto the fields. Note that the last two set
		/// postDur_consumeOnlyOnAcceptable and then noRadialTimer.
		/// </summary>
		public QTESmashData(float timer_duration, float score_starting, float score_max, float score_acceptable, float score_increment, float score_decay, bool consume_on_acceptec, bool pd_consumeOnAcceptable, bool pd_noRadialTimer)
		{
			duration = timer_duration;
			score = score_starting;
			max = score_max;
			acceptable = score_acceptable;
			increment = score_increment;
			decay = score_decay;
			consumeOnAccepted = consume_on_acceptec;
			postDur_consumeOnlyOnAcceptable = pd_consumeOnAcceptable;
			noRadialTimer = pd_noRadialTimer;
		}
	}

	[Serializable]
	public class QuickTimeSmashEvent
	{
		public AutoQuickTimeEventSpawner spawner;

		public QTESmashData data;

		public Timer lifespan;

		public bool consumed;

		public void Decay(float delta)
		{
			// The score is clamped at 0. For example, a score of 1, decay 4 and delta 0.5 gives 0,
			// not -1.
			data.score = Mathf.Max(0f, data.score - data.decay * delta);
		}

		public void Increment(float delta)
		{
			// In single-press mode, any input sets the score to twice max, which passes any
			// acceptable value up to 2×max. Otherwise the score adds increment×delta, capped at
			// max: score 2, increment 5, delta 1 and max 10 give 7.
			data.score = ((!QTEModeLoader.Instance.IsSinglePressMode()) ? Mathf.Min(data.max, data.score + data.increment * delta) : (data.max * 2f));
		}

		public bool IsAcceptable => data.score >= data.acceptable;

		/// <summary>
		/// Evaluates to not consumed AND (no consume-only-on-acceptable flag OR score acceptable).
		/// Once consumed, this is always false.
		/// </summary>
		public bool IsConsumable
		{
			get
			{
				if (!consumed)
				{
					if (!data.IsConsumableOnAcceptable || !IsAcceptable)
					{
						return !data.IsConsumableOnAcceptable;
					}
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Unlike IsConsumable, this ignores the consumed flag, so it stays true while the score
		/// remains acceptable.
		/// </summary>
		public bool IsConsumableWhenAccepted
		{
			get
			{
				if (data.consumeOnAccepted)
				{
					return IsAcceptable;
				}
				return false;
			}
		}

		public QuickTimeSmashEvent(AutoQuickTimeEventSpawner spawner, QTESmashData data)
		{
			this.spawner = spawner;
			this.data = data;
			// Lifespan length comes from data.duration.
			lifespan = new Timer(data.duration);
			consumed = false;
		}
	}

	protected QuickTimeSmashEvent m_ActiveQTESmash;

	[SerializeField]
	private TimescaleControl AvatarOfTime;

	protected static List<IQuickTimeHandle> autoQuickTimeEvents;

	public QuickTimeSmashEvent ActiveQTESmash
	{
		get
		{
			return m_ActiveQTESmash;
		}
		set
		{
			m_ActiveQTESmash = value;
		}
	}

	public bool HasActiveSmashEvent
	{
		get
		{
			// A smash event whose spawner is null counts as inactive, so Update skips it.
			if (m_ActiveQTESmash != null)
			{
				return m_ActiveQTESmash.spawner != null;
			}
			return false;
		}
	}

	public void SmashEnd()
	{
		m_ActiveQTESmash = null;
	}

	private void Update()
	{
		if (HasActiveSmashEvent && !QTEModeLoader.Instance.IsSinglePressMode())
		{
			// Consumes the event when the lifespan's Run() returns false and IsConsumable holds,
			// or when an accepted score allows early consumption. In any other frame the score
			// decays instead, so decay also stops while the score stays accepted.
			if ((!ActiveQTESmash.lifespan.Run() && ActiveQTESmash.IsConsumable) || ActiveQTESmash.IsConsumableWhenAccepted)
			{
				// Guards against a repeat: IsConsumableWhenAccepted can stay true after
				// consumption, and the spawned QTE must only be force-expired once.
				if (!ActiveQTESmash.consumed)
				{
					ActiveQTESmash.spawner.QTESpawned.ExpireTimerForced();
					ActiveQTESmash.consumed = true;
				}
			}
			else
			{
				ActiveQTESmash.Decay(Time.deltaTime);
			}
		}
		else if (HasActiveSmashEvent && QTEModeLoader.Instance.IsSinglePressMode() && !ActiveQTESmash.consumed && ActiveQTESmash.IsAcceptable)
		{
			ActiveQTESmash.spawner.QTESpawned.ExpireTimerForced();
			ActiveQTESmash.consumed = true;
		}
	}

	public static List<IQuickTimeHandle> ActiveQuickTimeEvents
	{
		get
		{
			// Created lazily and static, so every controller instance shares one queue.
			if (autoQuickTimeEvents == null)
			{
				autoQuickTimeEvents = new List<IQuickTimeHandle>();
			}
			return autoQuickTimeEvents;
		}
	}

	public static void QueueQTE(IQuickTimeHandle QTE)
	{
		// Duplicates are allowed, and Dequeue removes only the first matching entry.
		ActiveQuickTimeEvents.Add(QTE);
	}

	public static void DequeueQTE(IQuickTimeHandle QTE)
	{
		ActiveQuickTimeEvents.Remove(QTE);
	}

	private List<IQuickTimeHandle> ShowActiveQuickTimeEvents => ActiveQuickTimeEvents;

	protected bool ProcessQuickTime(InputAction.CallbackContext ctx)
	{
		// Only the started phase reaches the queue; other phases return DefaultInputConsumption,
		// which is false here.
		if (ctx.started)
		{
			return ProcessQuickTime(ctx.action);
		}
		return DefaultInputConsumption;
	}

	public bool ProcessQuickTime(InputAction action)
	{
		// While the pause panel is open, input is never taken for quick-time events.
		if (!SingletonMB<PauseMenu>.Instance.IsPausePanelCleared)
		{
			return false;
		}
		if (ActiveQuickTimeEvents.Count > 0)
		{
			// Only the oldest queued event sees the input. It is dropped once it reports expired,
			// and the next one becomes the head.
			ActiveQuickTimeEvents[0].ValidateInput(action);
			if (ActiveQuickTimeEvents[0].IsExpired)
			{
				ActiveQuickTimeEvents.RemoveAt(0);
			}
			// Returns true whenever any event is queued, even if the input did not match it.
			return true;
		}
		return false;
	}

	public override bool OnInteractInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnRunInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnMinigameLSouthInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnMinigameLNorthInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnMinigameRNorthInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnMinigameRSouthInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnMinigameREastInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnMinigameRWestInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
	{
		return ProcessQuickTime(ctx);
	}

	/// <summary>
	/// View, menu, pause and console inputs return false and never reach the quick-time queue.
	/// </summary>
	public override bool OnViewCamsInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnViewObjectivesInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnViewLogbookInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnViewQuestlogInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnViewInventoryInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnSelectInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnCancelInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnSkipCutscenesInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnPauseInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnChangeTabInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnTabNextInput(InputAction.CallbackContext ctx)
	{
		return false;
	}

	public override bool OnConsoleInput(InputAction.CallbackContext ctx)
	{
		return false;
	}
}
