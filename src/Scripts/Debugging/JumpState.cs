using JumpStateDebug;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rebuilds the current save as if the objective named by _questIdentifier had just been reached,
/// saves it, then loads that level.
/// </summary>
public class JumpState : MonoBehaviour
{   
    public JumpStateContainer GetContainer()
    {
        return _container;
    }

    [SerializeField] JumpStateContainer _container;
    [SerializeField] string _questIdentifier;
    [SerializeField, Range(0, 100)] int _battery;

    //this is a singleton, as there can only be one active
    //jumpState at any given time
    public static JumpState Instance { get; private set; }
    /// <summary>
    /// A second copy destroys its whole GameObject, including any other components on it. The
    /// surviving one persists across scene loads.
    /// </summary>
    private void Awake()
    {
        //we need this to actually be a singleton, or things get weird
        //inference for jump state correctly
        if(Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(this.gameObject);
    }

    [ContextMenu("ResetAllData")]
    public bool ResetAllData() { 
        GameSave save = GameSave.Current;

        if(save == null) {  return false; }

        save.SeenObjects?.Clear();
        save.InteractedObjects?.Clear();
        save.GetOwnedItems()?.Clear();
        save.EventsCompleted?.Clear();
        save.DiscoveredSecrets?.Clear();
        save.TasksCompleted?.Clear();
        //reset jump states by clearing the hashsets inside the gameSave


        return true;
    }

    public void SetObjectiveIdentifier(string name) => _questIdentifier = name;

    [ContextMenu("Jump")]
    public void Jump()
    {
        //if we dont have a valid gamesave to work with, dont do anything
        GameSave save = GameSave.Current;
        // Progress is wiped before the search runs, so if no objective matches, the save stays
        // cleared apart from quest steps set during the search.
        if(!ResetAllData() || save == null)
        {
            return;
        }

        // questId indexes stateList and stateId indexes that state's questDataList. -1 means not
        // found.
        int questId = -1,
        stateId = -1;
        // A state with an empty questDataList sets no quest step.
        for (int i = 0; i < _container.stateList.Count; i++)
        {
            // Iterate through the data in each state to find the objective the player should start with.
            for (int j = 0; j < _container.stateList[i].questDataList.Count; j++)
            {
                // Once we hit the quest objective:
                if (_container.stateList[i].questDataList[j].identifier == _questIdentifier)
                {
                    // Store the found objective's ID. We don't want to grab any items, events,
                    // etc. but we do want to get the quest step that we're loading the player into
                    questId = i;
                    stateId = j;
                    // This break leaves only the inner loop; the check below leaves the outer one.
                    break;
                }
                else if (j == _container.stateList[i].questDataList.Count - 1)
                {
                    // If we hit the end of the objectives and don't find the target objective,
                    // then set the quest step to the last objective and move on to the next quest.
                    save.SetQuestStep(_container.stateList[i].quest.Identifier, _container.stateList[i].questDataList[j].questObjectiveID);
                }
            }

            if (questId != -1)
            {
                break;
            }
        }

        if(questId == -1 || stateId == -1)
        {
            Debug.LogError("Could not find Quest or Identifier: " + questId + "," + stateId);
            return;
        }

        Debug.LogError("Success");

        string databaseSceneName = _container.stateList[questId].levelDatabasePrefix;

        // levelDatabasePrefix needs at least two underscore-separated parts, and the key is the
        // first two: "A_B_C" becomes "A_B". With fewer parts, Split's index throws.
        if(SingletonSO<LevelInfoCollectionScript>.Instance != null && SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel((databaseSceneName.Split('_', System.StringSplitOptions.None)[0] + "_" + databaseSceneName.Split('_', System.StringSplitOptions.None)[1]), out int levelIdResult, out NightInfoDataScript levelData))
        {
            save.LevelID = levelIdResult;
            // Difficulty is always forced to Creepy for a jump.
            save.DifficultyLevel = GameSave.GameDifficulties.Creepy;

            // Applies the data of every objective strictly before the target, never the target's
            // own. For a target at state 1, objective 2, this covers all of state 0 plus
            // objectives 0 and 1 of state 1.
            for (int i = 0; i < _container.stateList.Count; i++)
            {
                for (int j = 0; j < _container.stateList[i].questDataList.Count; j++)
                {
                    if (i == questId && j == stateId)
                    {
                        break;
                    }

                    QuestDataLists questData = _container.stateList[i].questDataList[j].data;

                    AddToHashSetFromList(save.SeenObjects, questData.seenObjects);
                    AddToHashSetFromList(save.InteractedObjects, questData.interactedObjects);
                    AddToHashSetFromList(save.EventsCompleted, questData.eventsCompleted);
                    AddToHashSetFromList(save.DiscoveredSecrets, questData.discoveredSecrets);
                    AddToHashSetFromList(save.TasksCompleted, questData.tasksCompleted);
                    AddItemFromList(save, questData.items);
                }

                if (i == questId)
                {
                    break;
                }
            }


            string currentQuest = _container.stateList[questId].quest.Identifier;
            save.TrackingQuest = currentQuest;
            // Set after the replay so the target quest ends on the chosen objective.
            save.SetQuestStep(_container.stateList[questId].quest.Identifier, _container.stateList[questId].questDataList[stateId].questObjectiveID);
            GameLoader.SaveGame();
            

            
            // Loading waits until saving has finished, then waits a further delay of 1 before the
            // scene change.
            UnityEngineExtensions.InvokeDelayed(EasyUnityInternals.EasySingleton.GetInstance, new WaitUntil(() => !GameLoader.SaveRunning), () =>
            {
                UnityEngineExtensions.InvokeDelayed(EasyUnityInternals.EasySingleton.Instance, 1, () => SceneFader.LoadScene(levelData.mainScene));
            });


            return;
        }


        // Reached both when no collection exists and when TryGetLevel finds no match.
        Log.Error("There is no LevelinfoCollection in the Assets/Resources");
    }


    private HashSet<string> ConvertListToHashSet(List<string> list)
    {
        HashSet<string> hashSet = new HashSet<string>();
        foreach (string item in list)
        {
            hashSet.Add(item);
        }
        return hashSet;
    }
    /// <summary>
    /// HashSet.Add ignores duplicates, so entries repeated across objectives have no effect.
    /// </summary>
    private void AddToHashSetFromList(HashSet<string> set, List<string> list)
    {
        foreach(string item in list)
        {
            set.Add(item);
        }
    }
    private void AddItemFromList(GameSave save, List<ItemInJumpState> itemList)
    {
        if (save == null) { return; }

        foreach(ItemInJumpState item in itemList)
        {
            save.SetOwnedItem(item.itemName, item.amount);
        }

    }

    private void SetOwnedItemsFromList(GameSave saveData, List<ItemInJumpState> items)
    {

        foreach (ItemInJumpState item in items)
        {
            saveData.SetOwnedItem(item.itemName, item.amount);
        }
    }
}
