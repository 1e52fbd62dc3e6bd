/*
 * Relays minigame inputs to UnityEvents and judges a timed round. StartMinigame clears the miss
 * count, opens input and fires the start event. Update then runs the Duration timer, and when it
 * stops, closes input and fires win or fail by comparing misses with AllowedMisses. HeartMissed is
 * the counter callers bump for each missed heart.
 */
using UnityEngine;
using UnityEngine.Events;
using LazyMagic.LazyClasses;
using UnityEngine.InputSystem;

public class FNAFMinigame :  BaseMinigame
{
	public bool InputReady = false;
    public Timer Duration = new Timer(30f);
	/// <summary>
	/// Inclusive limit: 10 misses still win and 11 fail.
	/// </summary>
	public int AllowedMisses = 10;
	public int TotalMisses = 0;

	public UnityEvent OnDPadUpEvent; 
	public UnityEvent OnDPadDownEvent;
	public UnityEvent OnDPadLeftEvent;
	public UnityEvent OnDPadRightEvent;
	
	public UnityEvent OnDPadUpReleaseEvent; 
	public UnityEvent OnDPadDownReleaseEvent;
	public UnityEvent OnDPadLeftReleaseEvent;
	public UnityEvent OnDPadRightReleaseEvent;

	public UnityEvent OnButtonNorthEvent;
	public UnityEvent OnButtonSouthEvent;
	public UnityEvent OnButtonWestEvent;
	public UnityEvent OnButtonEastEvent;

	public UnityEvent OnMinigameStart;
	public UnityEvent OnMinigameWin;
	public UnityEvent OnMinigameFailed;

	public override int Priority => 900000;
    public override bool DefaultInputConsumption => true;

	/// <summary>
	/// Counts every call, whether or not the round is running.
	/// </summary>
	public void HeartMissed()
	{
		TotalMisses++;
	}

	public void StartMinigame()
	{
		TotalMisses = 0;
		InputReady = true;
		OnMinigameStart?.Invoke();
	}

    void Update()
    {
        // Because && short-circuits, Duration.Run() is only called, and the timer only advances,
        // while InputReady is true.
        if(InputReady && !Duration.Run())
		{
			InputReady = false;	// THIS IS REUQUIRED TO ENSURE WE DONT MISS 2 HEARTS AT THE END AND THUS UPLOCK THE PLAYER

			
			// TEST FOR WHETHER THEY SUCCEEDED
			
			if(TotalMisses <= AllowedMisses)
			{
				// PLAYER WON
				OnMinigameWin?.Invoke();
			}
			else
			{
				// PLAYER FAILED
				OnMinigameFailed?.Invoke();
			}
		}
    }

	/// <summary>
	/// Left-side handlers fire a press event on started and a release event on canceled; every
	/// handler reports the input as consumed.
	/// </summary>
	public override bool OnMinigameLNorthInput(InputAction.CallbackContext ctx)
	{
		if(ctx.started)
		{
			OnDPadUpEvent?.Invoke();
		}
		else if(ctx.canceled)
		{
			OnDPadUpReleaseEvent?.Invoke();
		}

		return true;
	}

	public override bool OnMinigameLSouthInput(InputAction.CallbackContext ctx)
	{
		if(ctx.started)
		{
			OnDPadDownEvent?.Invoke();
		}
		else if(ctx.canceled)
		{
			OnDPadDownReleaseEvent?.Invoke();
		}

		return true;
	}

	public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx)
	{
		if(ctx.started)
		{
			OnDPadRightEvent?.Invoke();
		}
		else if(ctx.canceled)
		{
			OnDPadRightReleaseEvent?.Invoke();
		}

		return true;
	}	

	public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx)
	{
		if(ctx.started)
		{
			OnDPadLeftEvent?.Invoke();
		}
		else if(ctx.canceled)
		{
			OnDPadLeftReleaseEvent?.Invoke();
		}

		return true;
	}


	/// <summary>
	/// Right-side handlers react only to the press, not the release.
	/// </summary>
	public override bool OnMinigameRNorthInput(InputAction.CallbackContext ctx)
	{
		if(ctx.started)
		{
			OnButtonNorthEvent?.Invoke();
		}

		return true;
	}	

	public override bool OnMinigameRSouthInput(InputAction.CallbackContext ctx)
	{
		if(ctx.started)
		{
			OnButtonSouthEvent?.Invoke();
		}

		return true;
	}

	public override bool OnMinigameREastInput(InputAction.CallbackContext ctx)
	{
		if(ctx.started)
		{
			OnButtonEastEvent?.Invoke();
		}

		return true;
	}

	public override bool OnMinigameRWestInput(InputAction.CallbackContext ctx)
	{
		if(ctx.started)
		{
			OnButtonWestEvent?.Invoke();
		}

		return true;
	}
}
