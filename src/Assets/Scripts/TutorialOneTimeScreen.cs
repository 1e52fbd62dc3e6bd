/*
 * Holds the game on a one-time prompt until a chosen input arrives. On enable it clears the
 * character's stumble, then either sets the time scale to 0 or stops the character, can disable
 * the pause menu, and starts accepting input only after Delay unscaled seconds. Every input
 * callback goes through IsActionMatched, which fires OnActionMatched and can open a pause-menu
 * panel when it sees the configured action, or any action. On destroy it stops the character,
 * restores the time scale under conditions, can copy fallback movement into the player controller
 * and re-enables the pause menu.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using MoreMountains.Feedbacks;
using static GameInput;

public class TutorialOneTimeScreen : SingletonInputListener<TutorialOneTimeScreen>
{
	
	public float Delay = 1f;
	public int MatchCountAllowable = 1;
	public bool ConsumeAction;
	/// <summary>
	/// When set, IsActionMatched takes a separate path that returns false for a matched input in
	/// any phase and ignores ConsumeAction.
	/// </summary>
	public bool TrulyDontConsumeActionWhenMatched; 
	public bool AnyAction;
	public bool UseFallbackInput;
	public bool ShouldPause;
	public KeyMap ActionToListen;
	public ConvertStringInputScript Prompt;
	
	/// <summary>
	/// False until Delay unscaled seconds after each enable; no input can match before then.
	/// </summary>
	private bool InputAllowed;
	private int _MatchCountAllowable;
	public UnityEvent OnActionMatched;

	[SerializeField] private bool hidesMenuControl;

	/// <summary>
	/// When not empty, this path is passed to PauseMenuUtils.TryOpenPausePanel each time the action
	/// matches.
	/// </summary>
	[Header("Check 'PauseMenuUtilities in PauseMenu' for the paths")]
	[SerializeField] private string pathToOpen;
	
	public override int Priority => 1500000;
	public override bool DefaultInputConsumption => false;
	
	/// <summary>
	/// Sets the listened action and the prompt's replacement input to the same key, then reparses
	/// the prompt.
	/// </summary>
	public void AssignNewAction(KeyMap action)
	{
		Prompt.ReplaceGameInput = ActionToListen = action;
		Prompt.Parse();
	}
	/// <summary>
	/// Matching compares the KeyMap value's name with the triggering action's name, or accepts any
	/// action when AnyAction is set; both require InputAllowed. In the normal path only the started
	/// phase matches, OnActionMatched fires and ConsumeAction is returned. Any input that doesn't
	/// match returns true.
	/// </summary>
	public bool IsActionMatched(InputAction.CallbackContext ctx)
	{
		if (TrulyDontConsumeActionWhenMatched)
		{
			if ((ctx.action != null && InputAllowed && ActionToListen.ToString().Equals(ctx.action.name)) || (AnyAction && InputAllowed))
			{
				// The false return ignores the phase, but the events fire only on started, so one
				// press triggers them once.
				if (ctx.started)
				{
                    OnActionMatched?.Invoke();
					if (!string.IsNullOrEmpty(pathToOpen))
					{
						PauseMenuUtils.TryOpenPausePanel(pathToOpen);
					}
                }
				return false;
			}
			return true;
        }
		if ((ctx.started && (ctx.action != null && InputAllowed && ActionToListen.ToString().Equals(ctx.action.name))) || (AnyAction && InputAllowed && ctx.started))
		{
			OnActionMatched?.Invoke();
			if (!string.IsNullOrEmpty(pathToOpen))
			{
				PauseMenuUtils.TryOpenPausePanel(pathToOpen);
			}
			return ConsumeAction;
		}

		return true;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// The stumble state is cleared before the time-scale or movement changes below.
		if (SingletonMB<GameManager>.Instance.Oswald.IsStumbling)
		{
			SingletonMB<GameManager>.Instance.Oswald.ResetStumbleState();
		}

		if (ShouldPause)
		{
			Time.timeScale = 0f;
		}
		else
		{
			SingletonMB<GameManager>.Instance.Oswald?.Stop();
		}
		_MatchCountAllowable = MatchCountAllowable;
		if (hidesMenuControl && SingletonMB<PauseMenu>.Instance)
		{
            SingletonMB<PauseMenu>.Instance.enabled = false;
        }
		// Unscaled, so the delay still elapses when ShouldPause has set the time scale to 0.
		this.InvokeDelayedUnscaled(Delay, () => InputAllowed = true);
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (AdventurePC.Instance && SingletonMB<GameManager>.Instance && !SingletonMB<GameManager>.Instance.Oswald.IsOnFlashlightTransition)
		{
			AdventurePC.Instance.Stop();
			Debug.Log("[TutorialOneTimeScreen] Force Stop Oswald");

		}

		// Time resumes only when no pause panel is open and the phone isn't being opened.
		if (SingletonMB<PauseMenu>.Instance.IsPausePanelCleared && !MechanicPhoneDialing.IsOpeningPhone)
			Time.timeScale = 1f;

		// Copies the fallback's move input and run state into the player controller and the
		// character; this happens only when all three singletons are the expected types.
		if (UseFallbackInput)
		{
			if (SingletonMB<PlayerController>.Instance is OswaldController oswaldController
				&& SingletonMB<GameManager>.Instance is GameManager gameManager
				&& SingletonMB<OswaldControllerFallback>.Instance is OswaldControllerFallback oswaldFallback)
			{
				oswaldController.MoveInput = new AbsoluteDirection(oswaldFallback.MoveInput);
				gameManager.Oswald.IsRunning = oswaldFallback.PlayerRun;
			}
		}
		if (hidesMenuControl)
		{
			EnableMenuControl();
		}
	}

	public void EnableMenuControl(string path = null)
	{
		if (!SingletonMB<PauseMenu>.Instance.enabled)
		{
            SingletonMB<PauseMenu>.Instance.enabled = true;
        }
	}

	/// <summary>
	/// Every input callback below returns the result of IsActionMatched.
	/// </summary>
	public override bool OnMoveInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnInteractInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnRunInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
    }

	public override bool OnViewCamsInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnViewObjectivesInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnViewInventoryInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnViewSketchbookInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnSelectInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnCancelInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnSkipCutscenesInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnPauseInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnChangeTabInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnTabNextInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnConsoleInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnMinigameLNorthInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnMinigameLSouthInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnMinigameRNorthInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnMinigameRSouthInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnMinigameREastInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnMinigameRWestInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
	}

	public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
	{
		return IsActionMatched(ctx);
    }

    public override bool OnHoldBreathInput(InputAction.CallbackContext ctx)
    {
        return IsActionMatched(ctx);
    }

    public void SetPhoneStartingPosition()
	{
		InventorySystemScript.ActivatePhoneTutorial();
	}

	public void SetSketchbookStartingPosition()
	{
		InventorySystemScript.ActivateSketchbookTutorial();
	}
}
