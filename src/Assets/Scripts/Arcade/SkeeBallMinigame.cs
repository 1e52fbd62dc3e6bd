/*
 * Runs a skee-ball round in which each interact press moves a ball from a power-charge phase to an
 * aim phase and then throws it. The throw's force comes from powerLevel and its direction from the
 * aim rotator's tilt. Life objects are hidden one at a time as balls reload, and an idle timer
 * forces a reload if none follows a throw. When the balls run out, ReloadBall or ConsumeLife set
 * Success or Failure. Start waits for that state, shows the game-over panel and then calls
 * TriggerEnding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using LazyMagic.LazyClasses;
using RenveDor.Localization;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SkeeBallMinigame : BaseMinigame
{
	/// <summary>
	/// Used only in Solo mode; the other modes compare the player's score against MikeScore
	/// instead.
	/// </summary>
	[SerializeField] private int _ScoreNeededToWin = 150;
	[SerializeField] GameObject ArcadeEndscreen;
	[SerializeField] UnityEngine.Events.UnityEvent _OnEndMiniGame;
	[SerializeField] private CanvasGroup _FooterUI;

	[SerializeField] private CanvasGroup _GameOverPanel;
	[SerializeField, TextArea]
	private String _GameOverText_Fail;
	[SerializeField, TextArea]
	private String _GameOverText_Win;
	[SerializeField, TextArea]
	private String _WinDescription;
	[SerializeField, TextArea]
	private String _LoseDescription;
	[SerializeField] private TMPro.TMP_Text _GameOverText_Tmp;
	[SerializeField] private TMPro.TMP_Text _GameOverDescr_Tmp;

	[SerializeField] private Color _LoseColour;

	/// <summary>
	/// True while a ball is ready to throw; interact presses are ignored while false, and it counts
	/// as one ball in remainingLife.
	/// </summary>
	bool ballLoaded = true;
	public bool canInteract = true;
	public float idleDuration = 7.0f;

	#region NEW STUFF

	[SerializeField] RespawnTarget Respawner;
	[SerializeField] RespawnRigidbody3D Respawner3D;
	[SerializeField] Transform Ball3D;
	[SerializeField] Transform Ball2D;
	/// <summary>
	/// Each active object stands for one spare ball, and the last active one in the array is spent
	/// first.
	/// </summary>
	[SerializeField] GameObject[] Lives;
	[SerializeField] float AimSpeed = 20f;
	/// <summary>
	/// ShootBall maps 1 to PowerGauge.Min, 2 to the midpoint and 3 to Max; Lerp clamps, so values
	/// outside 1 to 3 stay at the ends.
	/// </summary>
	[SerializeField] int powerLevel = 1;
	[SerializeField] FloatRange PowerGauge = new(13, 20);
	#endregion

	public UnityEngine.Events.UnityEvent OnShoot;
	public UnityEngine.Events.UnityEvent OnStartMinigame_;
	public UnityEngine.Events.UnityEvent<int> OnScored;

	/// <summary>
	/// Reads ActiveMinigameSuccess, which Start sets from the final state just before calling this;
	/// without a GameManager it also sets Single scene loading and queues this scene's name.
	/// </summary>
	protected void TriggerEnding()
	{
		if (!BaseMinigame.ActiveMinigameSuccess)
			MinigameFailure(true);
		else
			MinigameSuccess(true);

		if (!SingletonMB<GameManager>.Instance)
		{
			SceneFader.LoadSceneMode = LoadSceneMode.Single;
			BaseMinigame.QueuedCinematics = gameObject.scene.name;
		}

		_OnEndMiniGame?.Invoke();
		ArcadeEndscreen.SetActive(true);
	}

	#region READIBLE CODE

	/// <summary>
	/// A loaded ball counts as one, plus every active life object; a loaded ball and two active
	/// lives give 3.
	/// </summary>
	int remainingLife => (ballLoaded ? 1 : 0) + (Lives.Where(obj => (obj.activeSelf)).Count());

	Timer idleTimer;

	public void SetCanInteract(bool flag) => canInteract = flag;

	public void ConsumeBall()
	{
		ballLoaded = false;
	}

	public void MagicalReload()
	{
		ballLoaded = true;
	}

	/// <summary>
	/// Does nothing once the round has a result or while a ball is still loaded.
	/// </summary>
	public void ReloadBall()
	{
		if (gameState == MiniGameState.Success || gameState == MiniGameState.Failure)
			return;
		if (ballLoaded)
		{
			return;
		}

		var activeLife = Lives.Where(obj => (obj.activeSelf)).LastOrDefault();
		if (activeLife != null)
		{
			// Cleared so that Update does not start a second reload for the same throw.
			idleTimer = null;
			OnReload?.Invoke();
			if (Ball3D.TryGetComponent(out Rigidbody r))
				r.isKinematic = true;

			// The ball counts as loaded only after BallLoader has turned on and then off again, so
			// the reload follows that object's whole show-and-hide cycle.
			this.InvokeDelayed(new WaitUntil(() => BallLoader.activeSelf), () =>
			{
				this.InvokeDelayed(new WaitUntil(() => !BallLoader.activeSelf), () =>
				{
					ballLoaded = true;
					activeLife.SetActive(false);
					if (Ball3D.TryGetComponent(out Rigidbody r))
						r.isKinematic = false;
					BallRifle.position = Respawner3D.transform.position;
					Respawner3D?.Respawn();
					DoCharge();
				});
			});
		}
		else
		{
			Debug.Log("No more balls available");
			Respawner3D?.Despawn();
			OnRanOutOfBalls?.Invoke();
			// Solo needs at least _ScoreNeededToWin (150 by default); other modes need at least
			// MikeScore, so a tie counts as a win.
			if (skeeballGameMode == SkeeBallGameMode.Solo)
			{
				if (Score >= _ScoreNeededToWin)
				{
					gameState = MiniGameState.Success;
				}
				else
				{
					gameState = MiniGameState.Failure;
				}
				return;
			}
			if (Score >= MikeScore)
			{
				gameState = MiniGameState.Success;
			}
			else
			{
				gameState = MiniGameState.Failure;
			}
		}
	}

	/// <summary>
	/// Hides the last active life, and once remainingLife is at most one, ends the round with the
	/// same outcome rules as ReloadBall.
	/// </summary>
	public void ConsumeLife()
	{
		var activeLife = Lives.Where(obj => (obj.activeSelf)).LastOrDefault();
		if (activeLife != null)
		{
			activeLife.SetActive(false);
			Lives.ToList().Remove(activeLife);
		}

		//limit to 1 as first one is not counted (ballLoaded bool)
		if (remainingLife <= 1)
		{
			Debug.Log("No more balls available");
			Respawner3D?.Despawn();
			OnRanOutOfBalls?.Invoke();
			if (skeeballGameMode == SkeeBallGameMode.Solo)
			{
				if (Score >= _ScoreNeededToWin)
				{
					gameState = MiniGameState.Success;
				}
				else
				{
					gameState = MiniGameState.Failure;
				}
				return;
			}
			if (Score >= MikeScore)
			{
				gameState = MiniGameState.Success;
			}
			else
			{
				gameState = MiniGameState.Failure;
			}
		}
	}


	bool isAiming;
	float MoveDirection;
	[SerializeField] Transform BallSight;
	[SerializeField] Transform BallRifle;
	[SerializeField] Transform BallAimRotator; // responsible for the rotation when shooting
	[SerializeField] Transform BallAimRotatorHelper; // responsible for the preview rotation when shooting
	[SerializeField] Transform LeftBorder;
	[SerializeField] Transform RightBorder;


	/// <summary>
	/// Second phase of each ball: the sight is shown and the power bar hidden, and the next
	/// interact press throws.
	/// </summary>
	public void TakeAim()
	{
		InteractPrompt.text = "Shoot";
		isCharging = false;
		isAiming = true;
		BallSight.gameObject.SetActive(true);
		PowerContainer.gameObject.SetActive(false);
	}

	bool isCharging;
	[SerializeField] GameObject PowerContainer;
	[SerializeField] GameObject PowerBar;
	[SerializeField] Image PowerCursor;
	[SerializeField] Throw3D ThrowerPower;

	/// <summary>
	/// First phase of each ball: the power bar is shown and the sight hidden, and the next interact
	/// press calls TakeAim.
	/// </summary>
	public void DoCharge()
	{
		InteractPrompt.text = "Aim";
		isCharging = true;
		isAiming = false;
		BallSight.gameObject.SetActive(false);
		PowerContainer.gameObject.SetActive(true);
	}

	/// <summary>
	/// Fifth-power ease-in-out on 0 to 1: x = 0.25 gives 0.015625, 0.5 gives 0.5, and 0.75 gives
	/// 0.984375.
	/// </summary>
	float easeInOutExpo(float x)
	{
		return x < 0.5 ? 16 * x * x * x * x * x : 1 - Mathf.Pow(-2 * x + 2, 5) / 2;
	}

	public void SetPowerValue(int power)
	{
		powerLevel = power;
	}

	public void ShootBall()
	{
		isCharging = false;
		isAiming = false;
		HideAimingBar();
		ConsumeBall();
		OnBallShoot?.Invoke();
		isCharging = false;
		BallSight.gameObject.SetActive(false);
		PowerContainer.gameObject.SetActive(false);
		// Reset first, so the yaw below is set from scratch rather than added to the previous
		// throw's yaw.
		BallAimRotatorHelper.rotation = Quaternion.identity;

		// eulerAngles.z lies in 0 to 360; half the tilt becomes a yaw with its sign flipped, so z
		// = 30 turns -15 degrees and z = 330 turns +15.
		if (BallAimRotator.rotation.eulerAngles.z < 180)
			BallAimRotatorHelper.Rotate(Vector3.up, -BallAimRotator.rotation.eulerAngles.z * 0.5f);
		else
			BallAimRotatorHelper.Rotate(Vector3.up, (360 - BallAimRotator.rotation.eulerAngles.z) * 0.5f);
		// With the default gauge of 13 to 20, power 2 gives a force of 16.5 along the helper's
		// forward axis.
		var direction = BallAimRotatorHelper.forward * Mathf.Lerp(PowerGauge.Min, PowerGauge.Max, (powerLevel - 1) / 2f);
		ThrowerPower.SetForce(direction);
		ThrowerPower.enabled = true;
		// Arms the idle reload for idleDuration seconds of scaled time.
		idleTimer = new(idleDuration, from: 1f, UseUnscaledTime: false);

		OnShoot?.Invoke();
	}

	public void HideAimingBar() => PowerContainer.SetActive(false);
	#endregion


	[SerializeField] GameObject[] Red;
	[SerializeField] GameObject[] Yellow;
	[SerializeField] GameObject[] Green;

	[SerializeField] GameObject RedAutoEvent;
	[SerializeField] GameObject YellowAutoEvent;
	[SerializeField] GameObject GreenAutoEvent;
	[SerializeField] GameObject BallLoader;
	[SerializeField] UnityEngine.Events.UnityEvent OnReload;
	[SerializeField] UnityEngine.Events.UnityEvent OnBallShoot;
	[SerializeField] UnityEngine.Events.UnityEvent OnRanOutOfBalls;


	bool firstTimeConsumed = false;
	[SerializeField] GameObject FirstTimeWindow;
	/// <summary>
	/// Replaces each serialized text with its LocalizationManager result in place; with a
	/// GameManager present, it also disables the controller's AI and hides two characters and the
	/// HUD for the round.
	/// </summary>
	private void InitializeMiniGame()
	{
		_GameOverText_Fail = LocalizationManager.Get(_GameOverText_Fail);
		_GameOverText_Win = LocalizationManager.Get(_GameOverText_Win);
		_LoseDescription = LocalizationManager.Get(_LoseDescription);
		_WinDescription = LocalizationManager.Get(_WinDescription);

		if (SingletonMB<LocationManager>.Instance)
		{
			EVENT_IDENTIFIER = $"Arcade/SkeeBall";
		}
		if (SingletonMB<GameManager>.Instance)
		{
			if (SingletonMB<BonnieController>.Instance)
			{
				SingletonMB<BonnieController>.Instance.DisableAI();
			}
			SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
			SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);
			SingletonMB<GameManager>.Instance.DisableHUD();
		}
	}

	[SerializeField] GameObject ShootButton;
	[SerializeField] GameObject EscapeButton;

	private IEnumerator Start()
	{
		gameState = MiniGameState.Active;
		InitializeMiniGame();

		OnStartMinigame_?.Invoke();

		ShootButton.GetComponent<CanvasGroup>().LeanAlpha(1f, 0.25f);
		EscapeButton.GetComponent<CanvasGroup>().LeanAlpha(1f, 0.25f);
		DoCharge();
		yield return new WaitForSeconds(1f);
		allowEarlyExit = true;

		yield return new WaitUntil(() => gameState == MiniGameState.Active);
		// Holds until ReloadBall or ConsumeLife set Success or Failure.
		yield return new WaitUntil(() => gameState != MiniGameState.Active);

		if (gameState == MiniGameState.Success)
		{
			_GameOverText_Tmp.text = _GameOverText_Win;
			// The win text ends with the player's score, for example the description, a space,
			// then 180.
			_GameOverDescr_Tmp.text = _WinDescription + " " + Score.ToString();
			_GameOverText_Tmp.color = Color.green;

			LeanTween.alphaCanvas(_GameOverPanel, 1, 1);
			ActiveMinigameSuccess = true;
		}
		else if (gameState == MiniGameState.Failure)
		{
			_GameOverText_Tmp.text = _GameOverText_Fail;
			_GameOverDescr_Tmp.text = _LoseDescription;
			_GameOverText_Tmp.color = _LoseColour;
			LeanTween.alphaCanvas(_GameOverPanel, 1, 1);
			ActiveMinigameSuccess = false;
		}

		yield return new WaitForSeconds(1f);
		TriggerEnding();
	}

	private void Update()
	{
		// When Run returns false the idle time is over, which forces a reload.
		if (idleTimer != null && !idleTimer.Run())
		{
			ReloadBall();
			idleTimer = null;
		}

		if (Ball2D && Ball3D)
		{
			// The 2D ball mirrors the 3D ball's table plane: 3D x stays x and 3D z becomes
			// negative y, while the 2D z is kept.
			Ball2D.localPosition = new Vector3(Ball3D.localPosition.x, -Ball3D.localPosition.z, Ball2D.localPosition.z);
			if (Ball2D.gameObject.activeSelf != Ball3D.gameObject.activeSelf)
			{
				Ball2D.gameObject.SetActive(Ball3D.gameObject.activeSelf);
			}
		}
	}

	/// <summary>
	/// In versus modes canInteract decides whose turn it is: true adds to Score and raises
	/// OnScored, while false adds to MikeScore.
	/// </summary>
	public void AddScore(int score)
	{
		if (skeeballGameMode == SkeeBallGameMode.Solo)
			SetScore(Score + score);
		else
		{
			if (canInteract)
			{
				OnScored?.Invoke(score);
				SetScore(Score + score);
			}
			else
			{
				// SetScore also checks canInteract, so this stores into MikeScore; for example, 60
				// plus 40 makes it 100.
				SetScore(MikeScore + score);
			}
		}
	}

	/// <summary>
	/// Only Solo and VsAI store anything; any other mode leaves both scores unchanged.
	/// </summary>
	public void SetScore(int score)
	{
		if (skeeballGameMode == SkeeBallGameMode.Solo)
		{
			Score = score;
			OnScoreUpdate?.Invoke(Score);
		}
		else
		{
			if (skeeballGameMode == SkeeBallGameMode.VsAI)
			{
				if (canInteract)
				{
					Score = score;
					OnScoreUpdate?.Invoke(Score);
				}
				else
				{
					MikeScore = score;
					OnScoreUpdate?.Invoke(MikeScore);
				}
			}
		}
	}

	private int Score;
	private int MikeScore;
	[SerializeField] TMPro.TMP_Text InteractPrompt;

	[SerializeField]
	public UnityEngine.Events.UnityEvent<int> OnScoreUpdate;

	public SkeeBallGameMode skeeballGameMode;


	#region INPUT CONSUMPTION
	public override bool OnSkipCutscenesInput(InputAction.CallbackContext ctx)
	{
		// Raises OnRanOutOfBalls when the press starts, without changing gameState itself.
		if (ctx.started)
			OnRanOutOfBalls?.Invoke();

		return true;
	}
	public override bool OnPauseInput(InputAction.CallbackContext context)
	{
		return OnSelectInput(context);
	}

	public override bool OnSelectInput(InputAction.CallbackContext context)
	{
		return DefaultInputConsumption;
	}

	public override bool OnInteractInput(InputAction.CallbackContext ctx)
	{
		// Each press advances charge to aim to throw, but only while canInteract is set and a ball
		// is loaded.
		if (ctx.started && canInteract && ballLoaded)
		{
			if (isAiming)
				ShootBall();
			else if (isCharging)
				TakeAim();
		}

		return true;
	}

	#endregion
}
