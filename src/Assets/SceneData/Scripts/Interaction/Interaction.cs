/*
 * Defines a serializable interaction made of conditions, optional dialogue and choices, and
 * rewards. Conditions are checked against the current save and scene singletons, and rewards write
 * back to the save, quests and timers. Execute shows the dialogue once a TextBox exists and waits
 * for it to close. It then runs any choices and starts a coroutine that applies rewards in a fixed
 * order: each quest-objective reward with the rewards after it, then the rest except Experience,
 * then Experience. After that it fires AfterRewards and the caller's callback, may save, and may
 * fade to another scene. Conditions and rewards share identifier formats such as scene/object and
 * three slash-separated quest parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Interaction
{
	/// <summary>
	/// A single requirement. Requires chooses which check Fulfilled runs, Identifier and Amount
	/// supply its arguments, and Not inverts the result.
	/// </summary>
	[Serializable]
	public class Condition
	{
		public enum Type
		{
			Nothing,
			HasInteractedWith,
			OwnsItem,
			CurrentQuestObjective,
			QuestObjectiveCompleted,
			PreviousScene,
			HighScore,
			EventCompleted,
			HasSeen,
			TaskCompleted,
			SecretDiscovered,
			CurrentLevel,
			CurrentLocation,
			OwnsItemAmount,
			IsChased,
			BonnieIsSearching,
			BonnieIsIdle,
			BonnieCurrentRoom,
			BonnieIsInRoom,
			AnimatronicIsInRoom,
			HasBattery,
			IsNextCinematicRoom,
			IsNightmareDifficulty,
			GeneratorIsActive,
            CurrentRoom,
			OwnsGreaterAmount
		}

		public Type Requires;
		/// <summary>
		/// The meaning depends on Requires. Quest checks expect three parts split on '/', HighScore
		/// expects two parts ("name/score"), and the drag helpers write "sceneName/objectName".
		/// </summary>
		public string Identifier;
		/// <summary>
		/// Not is applied only after the save check in Fulfilled. With no current save the result
		/// stays false even when Not is set.
		/// </summary>
		[Tooltip("Reverses the condition")]
		public bool Not;

		/// <summary>
		/// Protected and without SerializeField, so Unity does not save it with the asset. Only the
		/// Identifier that OnQuickDragObject writes from it persists.
		/// </summary>
		[Tooltip("Allows you to quickly get an identifier from any interactable on any scene.\n\nThis field is not serialized!")]
		protected Component quickDragObject;

		/// <summary>
		/// True for the types whose Fulfilled branch reads only runtime state and never looks at
		/// Identifier.
		/// </summary>
		public bool IdentifierNotNeeded
		{
			get
			{
				return Requires == Type.BonnieIsSearching || 
					   Requires == Type.IsChased ||
					   Requires == Type.BonnieIsIdle ||
					   Requires == Type.BonnieIsInRoom ||
					   Requires == Type.AnimatronicIsInRoom ||
					   Requires == Type.GeneratorIsActive;
			}
		}

		public bool RequiresNothing	=> Requires == Type.Nothing;
		public bool IdentifierEmpty => string.IsNullOrEmpty(Identifier);

		/// <summary>
		/// True for the two ownership types whose Fulfilled branch compares against Amount: exact
		/// equality for OwnsItemAmount, at least Amount for OwnsGreaterAmount.
		/// </summary>
		public bool ShowAmount => Requires == Type.OwnsItemAmount || Requires == Type.OwnsGreaterAmount;

		protected bool ShowQuickDragObject =>
			Requires == Type.HasInteractedWith ||
			Requires == Type.EventCompleted ||
			Requires == Type.TaskCompleted ||
			Requires == Type.HasSeen;

		/// <summary>
		/// Builds "scene/object" from the dragged component's GameObject. For example, an object
		/// "Door" in scene "Hall" gives "Hall/Door", the same form the HasSeen and
		/// HasInteractedWith checks look up.
		/// </summary>
		protected void OnQuickDragObject()
		{
			if (quickDragObject)
			{
				Identifier = $"{quickDragObject.gameObject.scene.name}/{quickDragObject.gameObject.name}";
			}
			else
			{
				// A destroyed Unity object still compares false. Assigning null clears that
				// reference. Identifier is left unchanged.
				quickDragObject = null;
			}
		}

		[Tooltip("Allows you to quickly get an identifier from any quest.\n\nThis field is not serialized!")]
		protected Quest quickDragQuest;

		protected bool ShowQuickDragQuest =>
			Requires == Type.CurrentQuestObjective ||
			Requires == Type.QuestObjectiveCompleted;

		/// <summary>
		/// Writes the quest identifier followed by '/' so the objective picker can append the
		/// objective part. It also clears the old objective choice because that choice belonged to
		/// the previous quest.
		/// </summary>
		protected void OnQuickDragQuest()
		{
			if (quickDragQuest)
			{
				Identifier = $"{quickDragQuest.Identifier}/";
			}
			else
			{
				quickDragQuest = null;
			}

			quickDragQuestObjective = null;
		}

		[Tooltip("Allows you to quickly get an identifier from any quest objective.\n\nThis field is not serialized!")]
		protected string quickDragQuestObjective;

		/// <summary>
		/// Objective identifiers of the dragged quest, used as choices for quickDragQuestObjective.
		/// Null when no quest is dragged or the quest has no objective list.
		/// </summary>
		protected List<string> QuestObjectives => quickDragQuest
			? quickDragQuest.AllObjectives
				?.Select(o => o.Identifier)
				.ToList()
			: null;

		/// <summary>
		/// Completes the identifier as "quest/objective". If the quest reference is gone,
		/// Identifier keeps its previous value.
		/// </summary>
		protected void OnQuickDragQuestObjective()
		{
			if (quickDragQuest)
			{
				Identifier = $"{quickDragQuest.Identifier}/{quickDragQuestObjective}";
			}
			else
			{
				quickDragQuest = null;
			}
		}

		[Tooltip("Allows you to quickly select between correct name of the playable locations. \n\nNot serialized!")]
		protected string quickDropdownLevels;

		/// <summary>
		/// Level names offered for CurrentLevel. They are compared directly with
		/// GameSave.Current.LevelIdentifier.
		/// </summary>
		protected List<string> LevelIdentifiers => ZALRIVAN.LevelConstants.StringsCollection.ToList();

		protected bool ShowQuickDropdownLevels => Requires == Type.CurrentLevel;

		protected void OnQuickDropdownLevels()
		{
			Identifier = quickDropdownLevels;
		}

		[Tooltip("Allows you to quickly select between correct name of the playable locations. \n\nNot serialized!")]
		protected string quickDropdownLocations;

		/// <summary>
		/// Only the Values of the location collection are offered. Their keys are not used, and the
		/// chosen value is compared with GameSave.Current.Location.
		/// </summary>
		protected List<string> PlayableLocations => ZALRIVAN.LocationConstants.StringsCollection.Values.ToList();

		protected bool ShowQuickDropdownLocations => Requires == Type.CurrentLocation;

		protected void OnQuickDropdownLocations()
		{
			Identifier = quickDropdownLocations;
		}

		/// <summary>
		/// Evaluated fresh on each read. Nothing is cached, so results follow live save and
		/// singleton state.
		/// </summary>
		public bool Fulfilled
		{
			get
			{
				bool Get()
				{
					switch (Requires)
					{
						case Type.Nothing: return true;
						// Set lookups on the save. The identifier must match the string a Reward
						// wrote exactly, usually "scene/object".
						case Type.HasSeen: return GameSave.Current.SeenObjects.Contains(Identifier);
						case Type.HasInteractedWith: return GameSave.Current.InteractedObjects.Contains(Identifier);
						// Exact comparison. With Amount 1, owning 2 of the item fails here,
						// whereas OwnsGreaterAmount would pass.
						case Type.OwnsItemAmount: return GameSave.Current.GetOwnedAmount(Identifier) == Amount;
						case Type.OwnsItem:
							return Identifier == string.Empty 
								? false 
								: GameSave.Current != null && GameSave.Current.GetOwnedAmount(Identifier) > 0;
						// Identifier "a/b/c" looks up the quest from the first two parts, then
						// passes only if the quest's current objective is "c". Any other part
						// count, such as "a/b", fails at once.
						case Type.CurrentQuestObjective:
							var j = Identifier.Split('/');
							return j.Length == 3 
								&& QuestManager.TryGetQuest(j[0], j[1], out Quest questJ) 
								&& questJ.TryGetCurrentObjective(out var step) 
								&& step.Identifier == j[2];
						// Passes once the quest has moved past the named objective. If the
						// objective is at step 2, CurrentStep 3 passes and CurrentStep 2 does not.
						// Reward.GiveQuestReward moves the quest to step s + 1, which makes this
						// pass.
						case Type.QuestObjectiveCompleted:
							var i = Identifier.Split('/');
							return i.Length == 3 
								&& QuestManager.TryGetQuest(i[0], i[1], out Quest questI) 
								&& questI.TryGetObjectiveStep(i[2], out int objectiveStep) 
								&& questI.CurrentStep > objectiveStep;
						case Type.PreviousScene:
							return Identifier == SceneFader.PreviousSceneName;
						case Type.HighScore:
							// For "arcade/100", the saved high score for "arcade" must be at least
							// 100. A non-numeric score part or a missing slash fails.
							var h = Identifier.Split('/');
							return h.Length == 2 
								&& int.TryParse(h[1], out var i2) 
								&& GameSave.Current.GetHighScore(h[0]) >= i2;
						case Type.EventCompleted: return GameSave.Current.EventsCompleted.Contains(Identifier);
						case Type.SecretDiscovered: return GameSave.Current.DiscoveredSecrets.Contains(Identifier);
						case Type.TaskCompleted: return GameSave.Current.TasksCompleted.Contains(Identifier);
						case Type.CurrentLevel: return GameSave.Current.LevelIdentifier == Identifier;
						case Type.CurrentLocation: return GameSave.Current.Location == Identifier;
						case Type.IsChased: 
							// Each singleton is null-checked with Unity's boolean conversion
							// first, so the check is false rather than throwing when no
							// GameManager is in the scene.
							return SingletonMB<GameManager>.Instance 
								&& SingletonMB<GameManager>.Instance.BonnieController.IsChasingMode;
						case Type.BonnieIsSearching:
							return SingletonMB<GameManager>.Instance
								&& SingletonMB<GameManager>.Instance.BonnieController.IsSearchingMode;
						case Type.BonnieIsIdle:
							return SingletonMB<GameManager>.Instance
								&& SingletonMB<GameManager>.Instance.BonnieController.IsIdleMode;
						case Type.BonnieCurrentRoom:
							return SingletonMB<GameManager>.Instance
								   && SingletonMB<GameManager>.Instance.SpringBonnie
								   && SpringBonnie.CurrentRoom == Identifier;
						case Type.BonnieIsInRoom:
							// Compares the static SpringBonnie.CurrentRoom with the name of the
							// room the LocationManager reports as current. The instance null
							// checks run first.
							return SingletonMB<GameManager>.Instance
								   && SingletonMB<GameManager>.Instance.SpringBonnie
								   && SingletonMB<LocationManager>.Instance
								   && SpringBonnie.CurrentRoom == SingletonMB<LocationManager>.Instance.CurrentRoom.name;
						case Type.AnimatronicIsInRoom:
							// True if either animatronic is present and shares the current room.
							// Each side checks its own instance, so a missing Chica does not block
							// a SpringBonnie match.
							return SingletonMB<GameManager>.Instance
								   && SingletonMB<LocationManager>.Instance
								   && ((SingletonMB<GameManager>.Instance.SpringBonnie
								   && SpringBonnie.CurrentRoom == SingletonMB<LocationManager>.Instance.CurrentRoom.name)
								   || (SingletonMB<GameManager>.Instance.Chica
								   && Chica.CurrentRoom == SingletonMB<LocationManager>.Instance.CurrentRoom.name));
						case Type.HasBattery: return SingletonMB<BatterySystem>.Instance.HasBattery;
						case Type.IsNextCinematicRoom: return AIControllerUtility.NextCinematicRoom == Identifier;
						// Compares the difficulty's integer value, so any level with value 3 or
						// above counts.
						case Type.IsNightmareDifficulty: return (int)GameSave.Current.Difficulty_Level >= 3;
						case Type.GeneratorIsActive: return GeneratorSystem.IsActive;
                        case Type.CurrentRoom:
                            return SingletonMB<LocationManager>.Instance
                                   && SingletonMB<LocationManager>.Instance.CurrentRoomName == Identifier;
						case Type.OwnsGreaterAmount: return GameSave.Current.GetOwnedAmount(Identifier) >= Amount;
						// Enum values without a case log a warning and read as false. With Not
						// set, that false becomes true.
						default:
							Log.Warning($"Interaction.Condition.Fulfilled reached unhandled state: {Requires}");
							return false;
					}
				}

				// Returns before Get runs, so no branch can dereference a null GameSave.Current.
				// Some branches still call it directly without their own check.
				if (GameSave.Current == null)
				{
					return false;
				}

				// Get runs exactly once per read in either branch.
				return Not ? !Get() : Get();
			}
		}

		/// <summary>
		/// Read only by the two ownership-amount checks.
		/// </summary>
		public int Amount = 1;
	}

	/// <summary>
	/// One effect of an interaction. Give picks the action, Identifier names its target, and Amount
	/// scales item, experience and interacted-with changes.
	/// </summary>
	[Serializable]
	public class Reward
    {
        public enum Type
        {
            Nothing,
            QuestObjective,
            Item,
            Experience,
            Character,
            Event,
            HasInteractedWith,
            Task,
            QuestBranch,
            Secret,
            HasSeen,
            NextCinematicRoom,
            SubObjective,
            SpecialSaveEvent,
			SpeedrunCheckpoint,
            SpeedrunPause,
            SpeedrunContinue,
        }

        public Type Give;
        public string Identifier;

        [Tooltip("Allows you to quickly get an identifier from any interactable on any scene.\n\nThis field is not serialized!")]
        protected Component quickDragObject;
        /// <summary>
        /// Serialized despite being protected. It is read by both quest reward paths after the
        /// quest step is set.
        /// </summary>
        [Tooltip("If enabled, sets this as the active (tracking) quest.")]
        [SerializeField] protected bool setAsTracking;

        [Tooltip("Allows you to quickly get an identifier from any quest.\n\nThis field is not serialized!")]
        protected Quest quickDragQuest;

        [Tooltip("Allows you to quickly get an identifier from any quest objective.\n\nThis field is not serialized!")]
        protected string quickDragQuestObjective;

        [Tooltip("Allows you to quickly get an identifier from an item database.\n\nThis field is not serialized!")]
        public string Item;

        /// <summary>
        /// True when a quest-type reward's identifier cannot be resolved to a quest and an
        /// objective step through TryGetQuestStep.
        /// </summary>
        public bool InvalidIdentifier =>
            (Give == Type.QuestObjective || Give == Type.QuestBranch) &&
            !TryGetQuestStep(out _, out _);
        /// <summary>
        /// True when the objective step this reward completes offers a branch choice.
        /// </summary>
        public bool BranchingQuestObjective => Give == Type.QuestObjective && TryGetQuestStep(out Quest q, out int s) && q.HasBranchChoice(s);
        /// <summary>
        /// True for a QuestBranch whose target objective is the first step, or comes right after a
        /// step with a branch choice. For example, s = 3 checks whether step 2 has a branch choice.
        /// </summary>
        public bool NonBranchedQuestBranch => Give == Type.QuestBranch && TryGetQuestStep(out Quest q, out int s) && (s == 0 || q.HasBranchChoice(s - 1));
        public bool GivesNothing => Give == Type.Nothing;
        public bool IdentifierEmpty => string.IsNullOrEmpty(Identifier);
        public bool AmountEmpty => Amount == 0;

        /// <summary>
        /// Types that read Identifier when the reward is given. Experience, Character,
        /// SpeedrunPause and SpeedrunContinue are not listed.
        /// </summary>
        public bool ShowIdentifier =>
            Give == Type.QuestObjective ||
            Give == Type.Item ||
            Give == Type.Event ||
            Give == Type.HasSeen ||
            Give == Type.HasInteractedWith ||
            Give == Type.Task ||
            Give == Type.QuestBranch ||
            Give == Type.Secret ||
            Give == Type.NextCinematicRoom ||
            Give == Type.SubObjective ||
            Give == Type.SpecialSaveEvent ||
            Give == Type.SpeedrunCheckpoint;

        public bool ShowAmount =>
            Give == Type.Item ||
            Give == Type.Experience ||
            Give == Type.HasInteractedWith;

        protected bool ShowQuickDragObject =>
            Give == Type.Event ||
            Give == Type.HasInteractedWith ||
            Give == Type.Task ||
            Give == Type.HasSeen ||
            Give == Type.Item;

        /// <summary>
        /// Same "scene/object" format as the condition helper. Here the dragged reference is
        /// cleared after use, so each drag writes once.
        /// </summary>
        protected void OnQuickDragObject()
        {
            if (quickDragObject)
            {
                Identifier = $"{quickDragObject.gameObject.scene.name}/{quickDragObject.gameObject.name}";
                quickDragObject = null;
            }
            else
            {
                quickDragObject = null;
            }
        }

        protected bool ShowQuickDragQuest =>
            Give == Type.QuestObjective ||
            Give == Type.QuestBranch;

        protected void OnQuickDragQuest()
        {
            if (quickDragQuest)
            {
                Identifier = $"{quickDragQuest.Identifier}/";
            }
            else
            {
                quickDragQuest = null;
            }

            quickDragQuestObjective = null;
        }

        protected List<string> QuestObjectives => quickDragQuest
            ? quickDragQuest.AllObjectives
                ?.Select(o => o.Identifier)
                .ToList()
            : null;

        protected void OnQuickDragQuestObjective()
        {
            if (quickDragQuest)
            {
                Identifier = $"{quickDragQuest.Identifier}/{quickDragQuestObjective}";
            }
            else
            {
                quickDragQuest = null;
            }
        }

        public bool ShowItems => Give == Type.Item;

        protected List<string> ItemLists => ShowItems && SingletonSO<ItemIconDatabase>.Instance
            ? SingletonSO<ItemIconDatabase>.Instance.GetSpriteNames.ToList()
            : null;

        /// <summary>
        /// Splits Identifier into quest part, quest part and objective. Only a three-part
        /// identifier with a known quest and objective succeeds. The outputs are reset first, so
        /// callers ignoring the return value see null and 0.
        /// </summary>
        public bool TryGetQuestStep(out Quest quest, out int step)
        {
            quest = null;
            step = 0;
            var parentQuest = Identifier.Split('/');
            return parentQuest.Length == 3 && QuestManager.TryGetQuest(parentQuest[0], parentQuest[1], out quest) && quest.TryGetObjectiveStep(parentQuest[2], out step);
        }

        /// <summary>
        /// Dispatches on Give. Listeners on ManagedInteractable.OnUpdateInteraction are notified
        /// after every call, including Nothing and unhandled types.
        /// </summary>
        public void GiveReward()
        {
            switch (Give)
            {
                case Type.HasSeen:
                    GiveSeenReward();
                    break;
                case Type.QuestObjective:
                    GiveQuestReward();
                    break;
                case Type.Item:
                    GiveItemReward();
                    break;
                case Type.Event:
                    GiveEventReward();
                    break;
                case Type.HasInteractedWith:
                    GiveInteractedWithReward();
                    break;
                case Type.Task:
                    GiveTaskReward();
                    break;
                case Type.Secret:
                    GiveSecretReward();
                    break;
                case Type.QuestBranch:
                    GiveQuestBranch();
                    break;
                case Type.NextCinematicRoom:
                    GiveNextCinematicRoom();
					break;
                case Type.SubObjective:
                    GiveSubObjective();
                    break;
                case Type.SpecialSaveEvent:
                    GiveSpecialSaveEvent();
                    break;
                case Type.SpeedrunCheckpoint:
                    GiveSpeedrunCheckpoint();
                    break;
                case Type.SpeedrunPause:
                    GiveSpeedrunPause();
                    break;
                case Type.SpeedrunContinue:
                    GiveSpeedrunContinue();
                    break;
                case Type.Nothing:
                    break;
                default:
                    Log.Error($"Interaction.Reward.GiveReward reached unhandled state: {Give}");
                    break;
            }

            // Runs after the state change so listeners read the updated save and quest data.
            ManagedInteractable.OnUpdateInteraction?.Invoke();
        }

        /// <summary>
        /// Completing the objective at step s moves the quest to s + 1. Per Condition, that step
        /// then counts as completed and the next step becomes current.
        /// </summary>
        private void GiveQuestReward()
        {
            if (TryGetQuestStep(out Quest q, out int s))
            {
                q.SetCurrentStep(s + 1);

                if (setAsTracking)
				{
                    QuestManager.TrackingQuest = q;
                }
            }
        }

        private void GiveSeenReward()
        {
            GameSave.Current.SeenObjects.Add(Identifier);
            
            // If editor debug is enabled, add to Objective lists.
            QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.SeenObjects, Identifier);
        }

        /// <summary>
        /// Adds Amount, which may be negative, and then checks achievements against the new totals.
        /// A NullReferenceException anywhere in the block is caught and logged as a missing save.
        /// </summary>
        private void GiveItemReward()
        {
            try
            {
                GameSave.Current.AddOwnedAmount(Identifier, Amount, Item);

                // Any identifier containing the phrase counts, but the total is read for the exact
                // key. It must equal 5, so jumping from 4 to 6 does not award it.
                if (Identifier.Contains("Hidden Dad Item"))
                {
                    if (GameSave.Current.GetOwnedAmount("Hidden Dad Item") == 5)
                    {
                        AchievementHook.SetAchievementAcquired("Gimme Five!", 1);
                    }
                }

                if (Identifier.Equals("Ticket"))
                {
                    if (GameSave.Current.GetOwnedAmount("Ticket") >= 404)
                    {
                        AchievementHook.SetAchievementAcquired("Achievement Not Found", 1);
                        Debug.Log($"Alex: Achievement Not Found");
                    }
                }

                // Noise depends on the sign. Amount -1 makes CollectItemNegative noise, while 0 or
                // more makes CollectItem noise.
                if (Item != string.Empty && SingletonMB<NoiseSystem>.Instance)
                {                    
                    NoiseType noiseType = Amount < 0
                        ? NoiseType.CollectItemNegative
                        : NoiseType.CollectItem;

                    SingletonMB<NoiseSystem>.Instance.AddNoise(noiseType);
                }
            }
            catch (NullReferenceException)
            {
                Debug.LogWarning($"Could not save inventory update because GameSave.Current is null.");
            }

            // Outside the try, so listeners are notified even when saving the amount failed.
            if (!string.IsNullOrEmpty(Item))
            {
                onGiveReward(Item, Amount);
            }
        }

        private void GiveEventReward()
        {
            GameSave.Current.EventsCompleted.Add(Identifier);
            
            // If editor debug is enabled, add to Objective lists.
            QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, Identifier);
        }

        /// <summary>
        /// A positive Amount marks the object. Zero or a negative Amount removes the mark, so the
        /// same reward type can undo an interaction.
        /// </summary>
        private void GiveInteractedWithReward()
        {
            if (Amount > 0)
            {
                GameSave.Current.InteractedObjects.Add(Identifier);

                // If editor debug is enabled, add to Objective lists.
                QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.InteractedObjects, Identifier);
            }
            else
            {
                GameSave.Current.InteractedObjects.Remove(Identifier);
            }
        }        

        private void GiveTaskReward()
        {
            GameSave.Current.TasksCompleted.Add(Identifier);

            // If editor debug is enabled, add to Objective lists.
            QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, Identifier);
        }

        private void GiveSecretReward()
        {
            GameSave.Current.DiscoveredSecrets.Add(Identifier);

			// If editor debug is enabled, add to Objective lists.
			QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.DiscoveredSecrets, Identifier);
		}
        
        /// <summary>
        /// Unlike GiveQuestReward, this sets the quest to the objective's own step s, making it the
        /// current objective rather than a completed one.
        /// </summary>
        private void GiveQuestBranch()
        {
            if (TryGetQuestStep(out Quest q, out int s))
            {
                q.SetCurrentStep(s);

                if (setAsTracking)
                {
                    QuestManager.TrackingQuest = q;
                }
            }
        }

        private void GiveNextCinematicRoom()
        {
            AIControllerUtility.NextCinematicRoom = Identifier;
        }

        private void GiveSubObjective()
        {
            GameSave.Current.CurrentSubObjective = Identifier;
        }

        private void GiveSpecialSaveEvent()
        {
            GameLoader.PartialSaveEvent(Identifier);
        }

        private void GiveSpeedrunCheckpoint()
        {
            // These speedrun rewards call SpeedrunTimerMB.Instance directly, without the null
            // check used for other singletons here.
            SpeedrunTimerMB.Instance.Checkpoint(Identifier);
        }

        private void GiveSpeedrunPause()
        {
            SpeedrunTimerMB.Instance.Pause();
        }

        private void GiveSpeedrunContinue()
        {
            SpeedrunTimerMB.Instance.Continue();
        }
        public int Amount = 1;
	}

	public DialogueChoices Choices;
	public bool DisableConditions { get; set; }
	public List<Condition> Conditions = new List<Condition>();
	public List<Reward> Rewards = new List<Reward>();
	public List<TextBox.Message> Dialogue = new List<TextBox.Message>();
    public string FadeToScene;
    public bool FadeUnpaused;
	public bool ToLastPosition;

	/// <summary>
	/// Null and empty lists both count as fulfilled, because All on an empty list is true.
	/// DisableConditions bypasses every check.
	/// </summary>
	public bool ConditionsFulfilled => DisableConditions || Conditions == null || Conditions.All(c => c.Fulfilled);
	/// <summary>
	/// True when conditions are bypassed or every condition is of type Nothing.
	/// </summary>
	public bool NoConditions => DisableConditions || Conditions == null || Conditions.All(c => c.RequiresNothing);
	public bool HasChoices => Choices;
	public bool FadesToScene => !string.IsNullOrEmpty(FadeToScene);

	public UnityEvent BeforeDialogue;
	public UnityEvent AfterDialogue;
    public UnityEvent AfterRewards;

	protected EasyCoroutine rewardCoroutine;

	public bool DoNotTryToOpenDoor;
	public bool SaveAfter;

	/// <summary>
	/// Serialized privately. It lets SaveAfter save even when the frequent-checkpoint difficulty
	/// option is off.
	/// </summary>
	[SerializeField] private bool IncludeInHardMode;

    /// <summary>
    /// Static and shared by all interactions. It is invoked with the item name and amount after
    /// each item reward that names an Item.
    /// </summary>
    public static Action<string, int> onGiveReward;

    /// <summary>
    /// Control passes through delayed callbacks when there is dialogue, so callbackWhenDone fires
    /// later, from the reward coroutine, after AfterRewards.
    /// </summary>
    public void Execute(Action callbackWhenDone = null)
	{
		BeforeDialogue?.Invoke();

		if (Dialogue != null && Dialogue.Count > 0)
		{
			// The TextBox may not exist yet, for example while a scene is loading, so showing the
			// dialogue waits until the singleton is present.
			WaitUntil waitForView = new WaitUntil(() => SingletonMB<TextBox>.Instance);
			EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(waitForView, () =>
			{
                if (SingletonMB<NoiseSystem>.Instance)
                {
                    SingletonMB<NoiseSystem>.Instance.AddNoise(NoiseType.Interaction);
                }

                AdventurePC.Instance?.Stop();
                SingletonMB<MenuController>.Instance?.CloseMenu();
                
                TextBox.Show(Dialogue);

                WaitWhile waitForExit = new WaitWhile(() => SingletonMB<TextBox>.Instance.IsInView);
                // Choices and rewards wait until the text box leaves view, which holds them back
                // until the dialogue has been closed.
                EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(waitForExit, () =>
				{
                    if (Choices)
                    {
                        // The last dialogue message is passed to the choices along with
                        // ExecuteMessages as the continuation. Rewards then start only after a
                        // choice has been handled.
                        Choices.Execute(Dialogue.Last(), ExecuteMessages);
                    }
                    else
                    {
                        ExecuteMessages();
                    }
				});
			});
		}
		else
		{
			if (Choices)
			{
				// With no dialogue, LastOrDefault passes null, or the null-conditional does when
				// Dialogue itself is null.
				Choices.Execute(Dialogue?.LastOrDefault(), ExecuteMessages);
			}
			else
			{
				ExecuteMessages();
			}
		}

        // Shared continuation for both paths. It starts the reward coroutine, checks the dialogue
        // speakers, and then raises AfterDialogue.
        void ExecuteMessages()
        {
            // Interlude message achievement "Social Butterfly"
            EasyCoroutine.StartNew(ref rewardCoroutine, GiveRewards());
            // Stops at the first message whose speaker is set and whose name lacks the checked
            // string. Messages without a speaker are skipped.
            if (Dialogue != null)
            {
                if (Dialogue.Count > 0)
                {
                    for (int i = 0; i < Dialogue.Count; i++)
                    {
                        if (Dialogue[i].speaker != null && Dialogue[i].speaker.name.Contains("Oswald") == false)
                        {
                            AchievementHook.SetAchievementAcquired("Social Butterfly");
                            break;
                        }
                    }
                }
            }            

            AfterDialogue?.Invoke();
        }

		// All reward work happens before the single yield, so it runs in one step once the
		// coroutine starts.
		System.Collections.IEnumerator GiveRewards()
        {
            // Series of reward events
            if (Rewards != null)
            {
                // Rebound below to filters that exclude handled rewards. The later passes
                // enumerate this filtered view, and the quest loop enumerates the list as it stood
                // when the loop began.
                IEnumerable<Reward> rewards = Rewards.AsEnumerable();

                // Find and apply all quest rewards before others to fire dependent interactions.
                foreach (Reward questReward in rewards.Where(r => r.Give == Reward.Type.QuestObjective))
                {
                    // A quest reward whose identifier does not resolve is not removed. It is given
                    // again in the general pass, where GiveQuestReward does nothing.
                    if (questReward.TryGetQuestStep(out Quest quest, out int step))
                    {
                        // Add all steps that immediately follow this quest reward to add them after.
                        IEnumerable<Reward> subRewards = Rewards.SkipUntil(r => r == questReward)
                            .TakeWhile(r => r.Give != Reward.Type.QuestObjective);

                        // Remove these sub rewards from the remainder loop so we don't run them twice.
                        rewards = rewards.Where(r => r != questReward && !subRewards.Contains(r));

                        // The quest step changes before its following rewards run. For rewards
                        // [Q1, A, B, Q2, C], Q1 is given, then A and B, then Q2 and C.
                        questReward.GiveReward();
                        // Following rewards are given in list order whatever their type, including
                        // Experience entries that sit between two quest rewards.
                        subRewards.ForEach(r => r.GiveReward());

                        // Refreshes interactable states after each quest group, so later groups
                        // see the effects of earlier ones.
                        AdventureInteractable.UpdateAllStates();
                    }
                }

                // Add the remaining rewards (except experience).
                rewards.Where(r => r.Give != Reward.Type.Experience).ForEach(reward => reward.GiveReward());
                // Refreshes states before Experience so those rewards apply after all other data
                // has changed.
                AdventureInteractable.UpdateAllStates();

                // Finally, add experience points so they can be calculated after all data is updated.
                foreach (Reward reward in rewards.Where(r => r.Give == Reward.Type.Experience))
                {
                    reward.GiveReward();
                }
            }
            // Runs even when Rewards is null, so states are refreshed after every execution.
            AdventureInteractable.UpdateAllStates();
            
            AfterRewards?.Invoke();
            // Fires before any save or scene fade below.
            callbackWhenDone?.Invoke();

            // A save point registered for this interaction takes precedence. SaveAfter is
            // considered only when none is found, and the save point's ShouldSave flag alone then
            // decides whether to save.
            if (SingletonSO<SavePointsManagerSO>.Instance.TryGetSavePointForInteraction(this, out SavePoint sp))
            {
                if (sp.ShouldSave)
                {
                    GameLoader.SaveGame();
                }
            }
            else if (SaveAfter)
            {
                // SaveAfter saves only under the frequent-checkpoint difficulty or when
                // IncludeInHardMode is set.
                if (GameSave.Current.Difficulty_FrequentCheckpoints || IncludeInHardMode)
                {
                    GameLoader.SaveGame();
                }
            }

            if (FadesToScene && SingletonMB<SceneFader>.Instance)
            {
                // Unpause is a static flag read by the fade, so it is set just before the call to
                // apply this interaction's FadeUnpaused setting.
                SceneFader.Unpause = FadeUnpaused;

                if (ToLastPosition)
                {
                    SingletonMB<SceneFader>.Instance.FadeToSceneLastPos(FadeToScene);
                }
                else
                {
                    SingletonMB<SceneFader>.Instance.FadeToScene(FadeToScene);
                }

                // Reset right after the call, so the setting does not carry over to fades started
                // elsewhere.
                SceneFader.Unpause = false;
            }

            // The single yield ends the coroutine after one frame, with every effect above already
            // applied.
            yield return null;
        }
	}
}
