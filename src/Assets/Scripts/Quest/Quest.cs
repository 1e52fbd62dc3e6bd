/*
 * Defines a quest asset holding a flat list of objectives and a set of branches, each branch an
 * ordered list of indices into that objective list. Progress lives in GameSave.Current under the
 * quest identifier, so the branch and step properties need a loaded save. Setting a step can move
 * the quest onto another branch that shares the current step. The QuestImporter methods rebuild
 * the asset's contents.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NoxLibrary;

[System.Serializable]
public class Quest : ScriptableObject
{
    [System.Serializable]
    public struct Objective
    {
        public string Identifier, Name, Scene;

        public Objective(string identifier, string name, string scene)
        {
            Identifier = identifier;
            Name = name;
            Scene = scene;
        }

        public override string ToString()
        {
            return Identifier;
        }
    }

    [System.Serializable]
    public struct Branch
    {
        /// <summary>
        /// Each entry is an index into allObjectives; the same index can appear in several
        /// branches, which is how branches share their early steps.
        /// </summary>
        public List<int> GetSteps;
        public Branch(List<int> getSteps)
        {
            GetSteps = getSteps ?? throw new System.ArgumentNullException(nameof(getSteps));
        }

        public override string ToString()
        {
            // Produces text such as "{ 0, 1, 2 }"; Aggregate throws InvalidOperationException on
            // an empty list.
            return
                "{ " +
                    GetSteps?.SelectToString().Aggregate((a, b) => a + ", " + b) +
                " }";
        }
    }

    [SerializeField] protected string identifier;
    [SerializeField] protected string questName;
    [SerializeField] protected string clientName;
    [SerializeField] protected Sprite clientPortrait;
    [SerializeField] protected string description;

    [SerializeField] protected List<Objective> allObjectives = new List<Objective>();
    [SerializeField] protected List<Branch> branches = new List<Branch>();

    public string Identifier => identifier;

    public string Name => questName;

    public string ClientName => clientName;

    public Sprite ClientPortrait => clientPortrait;

    public string Description => description;

    public IEnumerable<Objective> AllObjectives => allObjectives;

    public IEnumerable<Branch> GetBranches => branches;

    public List<int> GetSteps => CurrentBranch.GetSteps;

    public IEnumerable<Objective> GetObjectives
    {
        get
        {
            // Maps the current branch's indices to objectives, so a branch of { 0, 2, 5 } yields
            // objectives 0, 2 and 5 in that order.
            return CurrentBranch.GetSteps
                .Select(index => allObjectives[index]);
        }
    }

    /// <summary>
    /// For "Town/Fetch" this gives "Town" and the next line gives "Fetch"; without a '/', IndexOf
    /// returns -1, so Remove throws while Substring returns the whole identifier.
    /// </summary>
    public string AreaIdentifier => Identifier.Remove(Identifier.IndexOf('/'));
    public string QuestIdentifier => Identifier.Substring(Identifier.IndexOf('/') + 1);

    public int CurrentBranchIndex
    {
        get => GameSave.Current.GetQuestBranch(Identifier);
        protected set => GameSave.Current.SetQuestBranch(Identifier, value);
    }

    public Branch CurrentBranch => branches?[CurrentBranchIndex] ?? default;

    public int CurrentStep
    {
        get
        {
            if (GameSave.Current == null) return -1;

            return GameSave.Current.GetQuestStep(Identifier);
        }
        set => SetCurrentStep(value);
    }

    public void SetCurrentStep(int newStep)
    {
        // The search reads CurrentStep, which still holds the old step, so it must run before the
        // new step is saved. Example: with branches { 0, 1, 2 } and { 0, 1, 3 }, on branch 0 at
        // step 1, SetCurrentStep(3) finds 3 missing from branch 0 and picks branch 1 because it
        // holds both 1 and 3. It then saves step 3.
        if (!CurrentBranch.GetSteps.Contains(newStep) && branches.TryFindIndex(CurrentBranchIndex, branch => branch.GetSteps.Contains(CurrentStep) && branch.GetSteps.Contains(newStep), out int newBranch))
        {
            CurrentBranchIndex = newBranch;
        }

        GameSave.Current.SetQuestStep(Identifier, newStep);
    }

    /// <summary>
    /// Step 0 means not yet accepted and step 1 means just accepted; CurrentStep is -1 when no save
    /// is loaded.
    /// </summary>
    public bool IsAccepted => CurrentStep > 0;

    public bool IsOngoing => CurrentStep > 0 && !IsComplete;

    public bool IsNew => CurrentStep == 1;

    public int StepCount => GetSteps.Count;

    public int MaxStepCount => GetBranches.Max(b => b.GetSteps.Count);

    public bool IsComplete => CurrentStep >= StepCount;

    public bool IsMain => ClientName == "Main Story";

    public bool TryGetCurrentObjective(out Objective objective)
    {
        // Uses CurrentStep directly as an index into allObjectives, not as a position in the
        // current branch.
        if (CurrentStep.IsIndexOf(allObjectives))
        {
            objective = allObjectives[CurrentStep];
            return true;
        }

        objective = default;
        return false;
    }

    public string GetTargetScene()
    {
        TryGetCurrentObjective(out Objective res);
        return res.Scene;
    }

    public bool TryGetObjectiveStep(string objectiveIdentifier, out int step)
    {
        return (step = allObjectives.FindIndex(o => o.Identifier == objectiveIdentifier)) >= 0;
    }

    public bool HasBranchChoice(int step)
    {
        // Groups the branches that contain step by the index that follows it, using 0 when step is
        // last. With the branches above, step 1 is followed by 2 and by 3, so there is a choice;
        // step 0 is followed by 1 in both, so there is not.
        return GetBranches
            .Where(b => b.GetSteps.Contains(step))
            .DistinctBy(b => b.GetSteps.ElementAtOrDefault(b.GetSteps.IndexOf(step) + 1))
            .Count() > 1;
    }

    #region QuestImporter
    internal void QuestImporter_QuestDetails(string identifier, string questName, string clientName, string description)
    {
        this.identifier = identifier;
        this.questName = questName;
        this.clientName = clientName;
        this.description = description;
    }

    /// <summary>
    /// Replaces both lists with new ones, so an import must call this before adding objectives and
    /// branches.
    /// </summary>
    internal void QuestImporter_DeleteObjectives()
    {
        allObjectives = new List<Objective>();
        branches = new List<Branch>();
    }

    internal void QuestImporter_AddObjective(Objective questObjective)
    {
        allObjectives.Add(questObjective);
    }

    internal void QuestImporter_AddBranch(Branch branch)
    {
        branches.Add(branch);
    }
    #endregion
}
