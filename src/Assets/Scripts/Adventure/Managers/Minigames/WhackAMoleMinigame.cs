/*
 * Runs a timed whack-a-mole round. Start hides the adventure characters and HUD and maps each
 * hole's name to its mole. It then chains ShowInstructions, BeginMinigame, ShowGameOverScreen and
 * EndMinigame as one coroutine. BeginMinigame pops random idle moles for 15 seconds. Each
 * MoleInformation tweens its image up and down and reports back through OnMoleHidden, which it
 * reaches through the BaseMinigame singleton. The directional input handlers call WhackTarget,
 * which shares lives, kill counts and the minigameEnding flag with the spawn loop. An escaped
 * enemy mole or a whacked child mole costs a life; a whack that brings lives to exactly zero stops
 * the round early, and finishing with no lives left makes it a failure.
 */
using LazyMagic;
using LazyMagic.LazyClasses;
using NoxLibrary;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WhackAMoleMinigame : BaseMinigame
{
	public override int Priority => 9000;
	public override bool DefaultInputConsumption => true;

	[SerializeField] private Sprite[] MoleSprites;
	[SerializeField] private Sprite[] CMoleSprites;

	/// <summary>
	/// Gate for WhackTarget; cleared when a whack leaves lives at zero, so no further hits are
	/// counted after that.
	/// </summary>
	private bool inputReadyToProcess;

	/// <summary>
	/// Key is a combination of the -'s. i.e. it's be "Left-N".
	/// </summary>
	private Dictionary<string, MoleInformation> PlayerInputIdentifier;
	/// <summary>
	/// fillAmount runs from 1 down to 0 as the 15-second round elapses.
	/// </summary>
	[SerializeField] private UnityEngine.UI.Image ImageTimer;

	[SerializeField] private MoleInformation[] MoleInformations;

	private bool minigameEnding;

	/// <summary>
	/// Only moles without a child count toward these two totals.
	/// </summary>
	private int enemyMoleSpawnedTotal;
	private int enemyMoleKilled;

	/// <summary>
	/// Starts at one life per heart image in LivesUI. Nothing clamps it at zero, and UpdateHeartUI
	/// and ShowGameOverScreen both handle negative values.
	/// </summary>
	private int lives;
	[SerializeField] private Image[] LivesUI;

	/// <summary>
	/// Shown if lives reach zero or enemies wiped out.
	/// </summary>
	[SerializeField] private CanvasGroup gameOverScreenCG;
	/// <summary>
	/// Shown to tell <see cref="enemyMoleSpawnedTotal"/> and <see cref="enemyMoleKilled"/> between <see cref="gameOverScreenCG"/> and <see cref="alphaControl"/>.
	/// </summary>
	[SerializeField] private TMP_Text gameOverDesc;

	[SerializeField, TextArea] private string StrWipedAll;
	[SerializeField, TextArea] private string StrNotEnough;
	[SerializeField, TextArea] private string StrChildHurt;
	[SerializeField, TextArea] private string StrOutOfLives;

	[SerializeField] private CanvasGroup alphaControl;

	/// <summary>
	/// Set by ShowGameOverScreen when no lives remain; EndMinigame reads it to choose between
	/// failure and success.
	/// </summary>
	private bool failed;
	/// <summary>
	/// Set by OnSelectInput to release the WaitUntil in ShowInstructions.
	/// </summary>
	private bool startGame;

	// Flags.
	private bool startGamePromptActive;

	// Events.
	public UnityEvent OnPromptConsumed;
	/// <summary>
	/// Raised after every whack that TryWhacking accepts, whether the mole was an enemy or carried
	/// a child.
	/// </summary>
	public UnityEvent OnMoleWhacked;

	private IEnumerator Start()
	{
		// Set minigame name.
		if (SingletonMB<LocationManager>.Instance)
		{
			EVENT_IDENTIFIER = "Arcade/Whackamole";
		}
		// Without a GameManager, these characters and the HUD are left untouched.
		if (SingletonMB<GameManager>.Instance)
		{
			if (SingletonMB<BonnieController>.Instance)
			{
				SingletonMB<BonnieController>.Instance.enabled = false;
			}
			SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
			SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);
			SingletonMB<GameManager>.Instance.DisableHUD();
		}

		ImageTimer.fillAmount = 1;

		lives = LivesUI.Length;
		UpdateHeartUI();

		PlayerInputIdentifier = new Dictionary<string, MoleInformation>();
		foreach (MoleInformation moleInfo in MoleInformations)
		{
			// The parent name must split on '-' into at least three parts. For a parent named
			// X-Left-N the key is Left-N, which matches the strings sent by the input handlers.
			// Dictionary.Add throws if two holes produce the same key.
			string[] keys = moleInfo.Image.transform.parent.name.Split('-');
			PlayerInputIdentifier.Add(keys[1] + "-" + keys[2], moleInfo);
		}

		// Set only after the dictionary exists, because WhackTarget reads PlayerInputIdentifier
		// once this flag is true.
		inputReadyToProcess = true;

		// The instructions must finish before spawning starts; both run in sequence inside this
		// coroutine.
		yield return ShowInstructions();
		yield return BeginMinigame();
	}

	private IEnumerator ShowInstructions()
	{

		// Slides and fades the instruction panel in over 0.77 s; the wait below matches the tween
		// length.
		LeanTween.moveLocalY(alphaControl.gameObject, 0f, .77f);
		LeanTween.alphaCanvas(alphaControl, 1f, .77f);
		yield return new WaitForSeconds(.77f);

		// From here OnSelectInput accepts one press, which sets startGame.
		startGamePromptActive = true;
		yield return new WaitUntil(() => startGame);
		OnPromptConsumed?.Invoke();

		LeanTween.moveLocalY(alphaControl.gameObject, 10f, .77f);
		LeanTween.alphaCanvas(alphaControl, 0f, .77f);
		yield return new WaitForSeconds(.77f);

		yield return new WaitForSeconds(1f);
	}

	private IEnumerator BeginMinigame()
	{
		// The gap between spawns is re-rolled between 0.3 and 1 s after each successful spawn.
		FloatRange cooldownDurationRange = new FloatRange(0.3f, 1f);
		Timer minigameDuration = new Timer(15f, 1f, false);
		Timer cooldownDuration = new Timer(cooldownDurationRange.Random(), 1f, false);

		enemyMoleKilled = 0;
		enemyMoleSpawnedTotal = 0;

		yield return new WaitForSeconds(2f);
		// The loop ends when minigameDuration.Run() returns false or when a whack that leaves zero
		// lives sets minigameEnding.
		do
		{
			yield return new WaitForEndOfFrame();
			minigameDuration.Run();
			cooldownDuration.Run();

			if (!cooldownDuration.isRunning)
			{
				// Picks at random among moles that are not currently up. A null result means every
				// hole is busy, so the loop backs off 0.2 s and tries again.
				var mole = MoleInformations.Where(mole => !mole.IsActive).Random(Random.value);
				if (mole != null)
				{
					// About half of the spawns carry a child; these use the CMoleSprites art and
					// cost a life when whacked.
					mole.HasChild = Random.Range(0f, 1f) <= 0.50f;
					mole.Image.sprite = mole.HasChild ? CMoleSprites.Random(Random.value) : MoleSprites.Random(Random.value);
					mole.Show(new FloatRange(.75f, 1.2f));

					if (!mole.HasChild)
					{
						enemyMoleSpawnedTotal++;
					}

					cooldownDuration = new Timer(cooldownDurationRange.Random(), 1f, false);
				}
				else
				{
					yield return new WaitForSeconds(.2f);
				}
			}
			// Remaining fraction of the round; for example, 6 s elapsed out of 15 gives (15 - 6) /
			// 15 = 0.6.
			ImageTimer.fillAmount = (minigameDuration.maxSeconds - minigameDuration.elapsedSeconds) / minigameDuration.maxSeconds;
		} while (minigameDuration.Run() && !minigameEnding);

		yield return new WaitForSeconds(2f);

		yield return ShowGameOverScreen();

		EndMinigame();
	}

	/// <summary>
	/// Fades in the game-over panel, then picks the text. Zero or fewer lives marks the round
	/// failed and shows StrOutOfLives; any other count shows StrWipedAll.
	/// </summary>
	private IEnumerator ShowGameOverScreen()
	{
		LeanTween.alphaCanvas(gameOverScreenCG, 1f, .77f);
		yield return new WaitForSeconds(.77f);

		if (lives <= 0)
		{
			failed = true;
			gameOverDesc.text = StrOutOfLives;
		}
		else
		{
			gameOverDesc.text = StrWipedAll;
		}

		yield return MoveTextAlphaTo(gameOverDesc, 1f, .77f);
		yield return new WaitForSeconds(.77f);

		yield return new WaitForSeconds(2f);
	}

	/// <summary>
	/// Steps alpha toward target by Time.deltaTime / duration on each pass. MoveTowards never
	/// overshoots, so alpha lands exactly on target and the != test ends the loop.
	/// </summary>
	private IEnumerator MoveTextAlphaTo(TMP_Text text, float target, float duration)
	{
		do
		{
			text.alpha = Mathf.MoveTowards(text.alpha, target, Time.deltaTime / duration);
			yield return new WaitForSeconds(Time.deltaTime / duration);
		} while (text.alpha != target);
	}

	#region Mole Stuff

	/// <summary>
	/// Called when a mole finishes dropping, either from Hide or from TryWhacking. After 0.1 s, an
	/// enemy mole that was never whacked costs a life. The mole is then marked idle and unwhacked
	/// so the spawn loop can pick it again. Images that match no mole are ignored.
	/// </summary>
	public void OnMoleHidden(Image imgRef)
	{
		var mole = MoleInformations.Where(moleInfo => moleInfo.Image == imgRef).FirstOrDefault();
		if (mole != null)
		{
			this.InvokeDelayed(new WaitForSeconds(.1f), () =>
			{
				// Did not get hosed.
				if (!mole.IsWhacked && !mole.HasChild)
				{
					lives--;
					UpdateHeartUI();
				}

				mole.IsActive = false;
				mole.IsWhacked = false;
			});
		}
	}

	/// <summary>
	/// Absolute targets for the mole image tweens, 46 units above and below zero on y.
	/// </summary>
	public static Vector3 ShowPosition = new Vector3(0f, 46f, 0f);
	public static Vector3 HidePosition = new Vector3(0f, -46f, 0f);

	/// <summary>
	/// Hide draws its tween duration from HideDuration; ShowDuration is used only for the delay in
	/// Hide.
	/// </summary>
	public static FloatRange ShowDuration = new FloatRange(.25f, .75f);
	public static FloatRange HideDuration = new FloatRange(.50f, 1f);

	[System.Serializable]
	private class MoleInformation
	{
		public bool IsActive;
		public Image Image;

		[SerializeField] AutoPositionTween showTween;
		[SerializeField] AutoPositionTween hideTween;
		[SerializeField] AutoPositionTween whackTween;

		[SerializeField] private MixedAudioPlayer goodWhackSound;
		[SerializeField] private MixedAudioPlayer badWhackSound;

		/// <summary>
		/// Rolled on each spawn. A child mole costs a life when whacked and nothing when it
		/// escapes.
		/// </summary>
		public bool HasChild;

		/// <summary>
		/// Prevent multiple calls to <see cref="TryWhacking(out WhackResult)"/> before animation completes.
		/// </summary>
		public bool IsWhacked;

		public void Show(FloatRange durationRange) => Show(durationRange.Random());
		/// <summary>
		/// Cancels any tween still on the image before rising, so a quickly reused mole doesn't
		/// fight an old hide. On completion it chains straight into Hide, so a shown mole goes back
		/// down unless TryWhacking cancels it first.
		/// </summary>
		public void Show(float duration)
		{
			IsActive = true;

			LeanTween.cancel(Image.GetComponent<RectTransform>());
			LeanTween.move(Image.GetComponent<RectTransform>(), ShowPosition, duration).setOnComplete(() =>
			{
				Hide(HideDuration);
			});
		}

		/// <summary>
		/// Returns false with a default result if the mole is already whacked. Otherwise it marks
		/// IsWhacked, replaces the current tween with a 0.1 s drop, and plays the good or bad sound
		/// depending on HasChild.
		/// </summary>
		public bool TryWhacking(out WhackResult result)
		{
			result = new WhackResult();

			if (IsWhacked)
			{
				return false;
			}

			LeanTween.cancel(Image.GetComponent<RectTransform>());
			LeanTween.move(Image.GetComponent<RectTransform>(), HidePosition, 0.1f).setOnComplete(() =>
			{
				/// Manually invoke the <see cref="WhackAMoleMinigame.OnMoleHidden(Image)"/> event since we stopped the 
				/// <see cref="LeanTween"/> as soon as the input was detected.
				/// <see cref="IsWhacked"/> prevents subsequent calls from the <see cref="LeanTween"/>.
				(SingletonMB<BaseMinigame>.Instance as WhackAMoleMinigame).OnMoleHidden(Image);
			});

			result.HasChild = HasChild;
			result.Whacked = IsWhacked = true;
			if (HasChild)
			{
				badWhackSound.PlayAudio();
			}
			else
			{
				goodWhackSound.PlayAudio();
			}

			return true;
		}

		public void Hide(FloatRange durationRange) => Hide(durationRange.Random());
		/// <summary>
		/// Waits half of ShowDuration cast to float, drops the mole, then hands the image to
		/// OnMoleHidden so lives and IsActive get updated.
		/// </summary>
		public void Hide(float duration)
		{
			LeanTween.cancel(Image.GetComponent<RectTransform>());
			LeanTween.move(Image.GetComponent<RectTransform>(), HidePosition, duration).setDelay((float)ShowDuration * 0.5f).setOnComplete(() =>
			{
				(SingletonMB<BaseMinigame>.Instance as WhackAMoleMinigame).OnMoleHidden(Image);
			});
		}

		/// <summary>
		/// Searches the image's parent for the named children only when showTween or hideTween is
		/// missing. Success needs just those two, so a missing whackTween doesn't cause failure.
		/// Returns false when no Image is set.
		/// </summary>
		public bool TryFindTweenReferences()
		{

			if (Image)
			{
				if (!showTween || !hideTween)
				{
					var showTweenTransform = Image.transform.parent.Find("Position: Show");
					if (showTweenTransform != null)
					{
						showTween = showTweenTransform.GetComponent<AutoPositionTween>();
					}

					var hideTweenTransform = Image.transform.parent.Find("Position: Hide");
					if (hideTweenTransform != null)
					{
						hideTween = hideTweenTransform.GetComponent<AutoPositionTween>();
					}

					var whackTweenTransform = Image.transform.parent.Find("Action: Whack");
					if (whackTweenTransform != null)
					{
						whackTween = whackTweenTransform.GetComponent<AutoPositionTween>();
					}
				}

				return showTween && hideTween;
			}

			return false;
		}

		public struct WhackResult
		{
			public bool Whacked;
			public bool HasChild;
		}
	}

	#endregion // Mole Stuff.

	/// <summary>
	/// The failed flag picks the outcome. Without a GameManager, scene loading is switched to
	/// single mode and this scene's name is stored in QueuedCinematics before the base teardown.
	/// </summary>
	public override void EndMinigame()
	{
		if (failed)
		{
			MinigameFailure();
		}
		else
		{
			MinigameSuccess();
		}

		if (!SingletonMB<GameManager>.Instance)
		{
			SceneFader.LoadSceneMode = LoadSceneMode.Single;
			QueuedCinematics = gameObject.scene.name;
		}

		base.EndMinigame();
	}

	/// <summary>
	/// The minigameEnding guard stops a second call from registering the win and adding
	/// EVENT_IDENTIFIER to TasksCompleted again.
	/// </summary>
	protected virtual void MinigameSuccess()
	{
		if (minigameEnding) { return; }

		ActiveMinigameSuccess = true;

		registerWin(false);

		GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);
		QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);

		minigameEnding = true;
	}

	protected virtual void MinigameFailure()
	{
		if (minigameEnding) { return; }

		minigameEnding = true;
	}

	#region Generate Mole Information

	/// <summary>
	/// Rebuilds MoleInformations from the children of Container/Body/Holes and places each hole by
	/// its name. A name containing Left sits at x = -200 and any other at +200; N, E, S or W then
	/// shifts it 70 units. For X-Right-S that gives (200, 0, 0) + (0, -70, 0) = (200, -70, 0).
	/// </summary>
	protected virtual void BTN_UI_GENERATE_MOLE_INFO()
	{
		if (transform.FindDeepChild("Container/Body/Holes") is var holes && holes != null)
		{
			MoleInformations = new MoleInformation[holes.childCount];

			for (int i = 0; i < MoleInformations.Length; i++)
			{
				MoleInformations[i] = new MoleInformation();

				if (holes.GetChild(i) is var holeObj && holeObj != null)
				{
					string[] key = holeObj.name.Split('-');
					if (key.Contains("Left"))
					{
						holeObj.localPosition = new Vector3(-200f, 0f, 0f);
					}
					else
					{
						holeObj.localPosition = new Vector3(200f, 0f, 0f);
					}

					if (key.Contains("N"))
					{
						holeObj.localPosition += Vector3.up * 70f;
					}
					else if (key.Contains("E"))
					{
						holeObj.localPosition += Vector3.right * 70f;
					}
					else if (key.Contains("S"))
					{
						holeObj.localPosition += Vector3.down * 70f;
					}
					else if (key.Contains("W"))
					{
						holeObj.localPosition += Vector3.left * 70f;
					}

					if (holeObj.Find("Mole") is var moleObj && moleObj != null)
					{
						MoleInformations[i].Image = moleObj.GetComponent<Image>();
					}
				}

				MoleInformations[i].TryFindTweenReferences();
			}
		}
	}

	#endregion

	#region Inputs

	/// <summary>
	/// Only the first started press while the prompt is up is consumed; clearing the flag lets
	/// later presses fall through.
	/// </summary>
	public override bool OnSelectInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started && startGamePromptActive)
		{
			startGamePromptActive = false;
			startGame = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Ignored unless input is enabled, the location maps to a mole and that mole is up;
	/// TryWhacking blocks repeat hits on the same mole.
	/// </summary>
	public void WhackTarget(string location)
	{
		if (inputReadyToProcess)
		{
			if (PlayerInputIdentifier.TryGetValue(location, out MoleInformation info))
			{
				if (info.IsActive)
				{
					if (info.TryWhacking(out MoleInformation.WhackResult result))
					{
						if (result.HasChild)
						{
							lives--;
						}
						else
						{
							enemyMoleKilled++;
						}

						// Ends the round and blocks input when lives are exactly zero. For
						// example, one life plus a child hit gives 0, so minigameEnding becomes
						// true and inputReadyToProcess false.
						inputReadyToProcess = !(minigameEnding = lives == 0);
						UpdateHeartUI();

						OnMoleWhacked?.Invoke();
					}
				}
			}
		}
	}

	/// <summary>
	/// Each directional handler acts only on the started phase and returns DefaultInputConsumption
	/// whether or not a mole was hit.
	/// </summary>
	public override bool OnMinigameLNorthInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started)
		{
			WhackTarget("Left-N");
		}
		return DefaultInputConsumption;
	}

	public override bool OnMinigameLSouthInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started)
		{
			WhackTarget("Left-S");
		}
		return DefaultInputConsumption;
	}

	public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started)
		{
			WhackTarget("Left-E");
		}
		return DefaultInputConsumption;
	}

	public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started)
		{
			WhackTarget("Left-W");
		}
		return DefaultInputConsumption;
	}

	public override bool OnMinigameRNorthInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started)
		{
			WhackTarget("Right-N");
		}
		return DefaultInputConsumption;
	}

	public override bool OnMinigameRSouthInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started)
		{
			WhackTarget("Right-S");
		}
		return DefaultInputConsumption;
	}

	public override bool OnMinigameREastInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started)
		{
			WhackTarget("Right-E");
		}
		return DefaultInputConsumption;
	}

	public override bool OnMinigameRWestInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started)
		{
			WhackTarget("Right-W");
		}
		return DefaultInputConsumption;
	}

	#endregion

	/// <summary>
	/// Heart i is shown while i + 1 &lt;= lives. With four hearts and two lives, hearts 0 and 1
	/// stay visible; zero or negative lives hide them all.
	/// </summary>
	protected void UpdateHeartUI()
	{
		// Toggle heart UI.
		for (int i = 0; i < LivesUI.Length; i++)
		{
			LivesUI[i].gameObject.SetActive(i + 1 <= lives);
		}
	}

	/// <summary>
	/// Refills missing tween references whenever the component is edited.
	/// </summary>
	protected virtual void OnValidate()
	{
		// Setup mole info.
		foreach (MoleInformation moleInfo in MoleInformations)
		{
			moleInfo.TryFindTweenReferences();
		}
	}
}
