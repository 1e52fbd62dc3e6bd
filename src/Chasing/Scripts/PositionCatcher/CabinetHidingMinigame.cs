/*
 * Runs the bar-catching minigame as a hiding mechanic: each press of the hold-breath input pushes
 * the BarCatcher. UpdateCode fails the game once the passing character is on screen, the target is
 * outside the bar and the starting grace has passed. Initialize records the start time and
 * deactivates the whole object when HidingLocationManager reports Bonnie already nearby.
 */
using UnityEngine;

public class CabinetHidingMinigame : MechanicHidingMinigame
{
	public HidingGameHousekeeping Controller;
	public BarCatcher Catcher;
	public AudioVisualFeedbackManager Effects;

	[Tooltip("Seconds failures won't count at first")]
	public float startGameGrace = 3;

	public GameObject UI;
	
	public HidingGameTiming BonniePasses;

	private float startTime;

	protected override void Initialize()
	{
		startTime = Time.time;

		if (SingletonMB<HidingLocationManager>.Instance != null && SingletonMB<HidingLocationManager>.Instance.IsBonnieNearby()) //no chasing when Bonnie is already nearby
		{			
			gameObject.SetActive(false);
			
			return;
		}
	}

	public override bool OnHoldBreathInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx) 
	{
		OnGameInput(ctx);
		if(ctx.started)
		{
			Catcher.Push();
		}
		return DefaultInputConsumption;
	}

	public override void Clear() 
	{
		UI.SetActive(false);
		Effects.StopAllEffects();
	}

	public override void OnApplicationFocus(bool hasFocus)
	{
	}

	protected override void UpdateCode() 
	{
		// All three conditions must hold. Time.time - startTime is measured from Initialize, so
		// misses are ignored for the first startGameGrace seconds.
		if (BonniePasses.IsBonnieOnScreen && !Catcher.IsTargetInRange() && Time.time - startTime >= startGameGrace) // only check target hit when Bonnie is nearby
		{
			Fail();
		}
	}
	#region Difficulty Levels

	protected override void DifficultyLevel1()
	{
	}

	protected override void DifficultyLevel2()
	{
	}

	protected override void DifficultyLevel3()
	{ 
	}
	#endregion
}
