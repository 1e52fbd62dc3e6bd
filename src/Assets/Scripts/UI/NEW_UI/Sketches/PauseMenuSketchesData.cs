/*
 * Stores groups of sketch sprites keyed by a day/night ID and decides which sketches the pause
 * menu may show. The current ID comes from the active scene's name. Outside "Night5", the group
 * list is read in order up to and including the current group, and a sketch counts only if it
 * needs no quest or its quest step is done; in "Night5" only that group is read. Sketches handed
 * out are marked isUsed so later picks skip them, and ResetAllSketchUsage clears the marks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System;


[Serializable]
public class Sketch
{
    public Sprite sprite;
    /// <summary>
    /// When false, the sketch is always eligible. When true, questIdentifier must name a completed
    /// step written as "category/quest/step".
    /// </summary>
    public bool needQuestIdentifier;
    public string questIdentifier;
    public SketchPrefix prefix;
    /// <summary>
    /// Set when the sketch is handed out and cleared by ResetUsage.
    /// </summary>
    public bool isUsed;

    public void ResetUsage()
    {
        isUsed = false;
    }
}

[Serializable]
public class PauseMenuSketches
{
    /// <summary>
    /// Compared with the scene-derived ID; GetSpriteByPrefix also uses the entry with ID "Reserve"
    /// as a fallback.
    /// </summary>
    public string ID;
    public Sketch[] sketches;
}

[CreateAssetMenu(fileName = "SketchesData", menuName = "Scriptable Object/Sketches Data", order = 1)]
public class PauseMenuSketchesData : ScriptableObject
{
    [SerializeField] private List<PauseMenuSketches> pauseMenuSketches;
    [SerializeField] private string[] dayNightStrings = new string[]
    {
        "Episode1",
        "Episode2",
        "Night1",
        "Day2",
        "Night2",
        "Day3",
        "Night3",
        "Day4",
        "Night4",
        "Day5",
        "Night5"
    };

    /// <summary>
    /// Returns the first string in dayNightStrings that the active scene name contains, matched
    /// case-sensitively, so array order decides ties. Falls back to "Episode1" and is recomputed on
    /// every read.
    /// </summary>
    private string CurrentDayNight
    {
        get
        {
            foreach (string c in dayNightStrings)
            {
                if (SceneManager.GetActiveScene().name.Contains(c))
                    return c;
            }
            return "Episode1";
        }
    }
    
    //this function returns the max sketches that the player can see at a point
    public int GetTotalSketches()
    {
        // The count is cumulative. With groups Episode1 (3 eligible), Episode2 (2) and Night1 (4)
        // and current ID Episode2, the result is 5. If no group has the current ID, every group is
        // counted.
        int num = 0;
        if (CurrentDayNight == "Night5")
        {
            PauseMenuSketches dayNight = pauseMenuSketches.FirstOrDefault(x => x.ID == CurrentDayNight);
            if (dayNight != null)
            {
                num = dayNight.sketches.Length;
            }
        }
        else
        {
            foreach (var dayNight in pauseMenuSketches)
            {
                foreach (var sketch in dayNight.sketches)
                {
                    if (sketch.needQuestIdentifier == false || QuestObjectiveComplete(sketch.questIdentifier))
                    {
                        num++;
                    }
                }
                if (dayNight.ID == CurrentDayNight)
                    return num;
            }
        }

        return num;
    }
    
    /// <summary>
    /// Clears isUsed on every sketch in every group.
    /// </summary>
    public void ResetAllSketchUsage()
    {
        foreach (var dayNight in pauseMenuSketches)
        {
            foreach (var sketch in dayNight.sketches)
            {
                sketch.ResetUsage();
            }
        }
    }
    
    /// <summary>
    /// Builds per-prefix lists of at most requiredCount distinct sketches from GetSketchPool,
    /// drawing at random until every prefix is full or the pool is empty. Each drawn sketch leaves
    /// the pool and is marked used. An A or B sketch only fills its own list, while a C sketch goes
    /// to the first of A, B or C with room. A drawn sketch whose lists are all full is dropped.
    /// With requiredCount 1, A full and B empty, a C sketch lands in B.
    /// </summary>
    public Dictionary<SketchPrefix, List<Sketch>> GetUniqueSpritesByPrefix(int requiredCount)
    {
        Dictionary<SketchPrefix, List<Sketch>> uniqueSpritesByPrefix = new Dictionary<SketchPrefix, List<Sketch>>();
        HashSet<Sketch> allUsedSketches = new HashSet<Sketch>();

        List<Sketch> sketchPool = GetSketchPool();

        // Every enum value gets a list, so callers can index any prefix even when its list stays
        // empty.
        foreach (SketchPrefix prefix in Enum.GetValues(typeof(SketchPrefix)))
        {
            uniqueSpritesByPrefix[prefix] = new List<Sketch>();
        }

        // The loop ends because each pass removes one sketch from the pool; a requiredCount of 0
        // or less skips it.
        while (sketchPool.Count > 0 && uniqueSpritesByPrefix.Any(kvp => kvp.Value.Count < requiredCount))
        {
            Sketch randomSprite = GetRandomSketch(sketchPool);

            if (randomSprite != null && !allUsedSketches.Contains(randomSprite))
            {
                //remove that sketch after assigning it
                sketchPool.Remove(randomSprite);

                randomSprite.isUsed = true;
                // Finds the same sketch instance across all groups, so this equals
                // randomSprite.prefix; First throws if the sketch is in no group.
                SketchPrefix prefix = pauseMenuSketches.SelectMany(p => p.sketches).First(s => s == randomSprite).prefix;

                List<SketchPrefix> prefixesToCheck;

                if (prefix == SketchPrefix.C)
                {
                    prefixesToCheck = new List<SketchPrefix> { SketchPrefix.A, SketchPrefix.B, SketchPrefix.C };
                }
                else
                {
                    prefixesToCheck = new List<SketchPrefix> { prefix };
                }

                foreach (var checkPrefix in prefixesToCheck)
                {
                    if (uniqueSpritesByPrefix[checkPrefix].Count < requiredCount)
                    {
                        uniqueSpritesByPrefix[checkPrefix].Add(randomSprite);
                        allUsedSketches.Add(randomSprite);
                        break;
                    }
                }
            }
        }
        return uniqueSpritesByPrefix;
    }
    
    /// <summary>
    /// With ints, Random.Range excludes its upper bound, so a nonempty list gives an index from 0
    /// to Count-1.
    /// </summary>
    public Sketch GetRandomSketch(List<Sketch> sketches)
    {
        int index = UnityEngine.Random.Range(0, sketches.Count);
        return sketches[index];
    }
    
    /// <summary>
    /// Returns a random eligible sprite without marking it used. Outside Night5 it picks among
    /// eligible sketches up to the current group, and returns null when no group has the current
    /// ID.
    /// </summary>
    public Sprite GetRandomSketch()
    {
        if (CurrentDayNight == "Night5")
        {
            PauseMenuSketches dayNight = pauseMenuSketches.FirstOrDefault(x => x.ID == CurrentDayNight);
            if (dayNight == null) return null;
            int index = UnityEngine.Random.Range(0, dayNight.sketches.Length);
            return dayNight.sketches[index].sprite;
        }
        else
        {
            List<Sprite> sketchList = new List<Sprite>();
            foreach (var dayNight in pauseMenuSketches)
            {
                foreach (var sketch in dayNight.sketches)
                {
                    if (sketch.needQuestIdentifier == false || QuestObjectiveComplete(sketch.questIdentifier))
                    {
                        sketchList.Add(sketch.sprite);
                    }
                }
                if (dayNight.ID == CurrentDayNight)
                {
                    return sketchList[UnityEngine.Random.Range(0, sketchList.Count)];
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// Picks a random unused sketch with this prefix from the same eligible groups, marks it used
    /// and returns its sprite. When none is left, A and B fall back to C, and C then tries the
    /// unused C sketches in the "Reserve" group. Returns null when those are gone too.
    /// </summary>
    public Sprite GetSpriteByPrefix(SketchPrefix prefix)
    {
        List<Sketch> sketchList = new List<Sketch>();

        if (CurrentDayNight == "Night5")
        {
            PauseMenuSketches dayNight = pauseMenuSketches.FirstOrDefault(x => x.ID == CurrentDayNight);
            if (dayNight != null)
            {
                foreach (var sketch in dayNight.sketches)
                {
                    if (sketch.prefix == prefix && !sketch.isUsed)
                    {
                        sketchList.Add(sketch);
                    }
                }
            }
        }
        else
        {
            foreach (var dayNight in pauseMenuSketches)
            {
                foreach (var sketch in dayNight.sketches)
                {
                    if (sketch.prefix == prefix)
                    {
                        // Requires both eligibility and unused status, unlike the Night5 branch,
                        // which skips the quest check.
                        if ((sketch.needQuestIdentifier == false || QuestObjectiveComplete(sketch.questIdentifier)) && !sketch.isUsed)
                        {
                            sketchList.Add(sketch);
                        }
                    }
                }
                if (dayNight.ID == CurrentDayNight)
                {
                    break;
                }
            }
        }

        // The result of the C call is returned directly, so A and B never reach the Reserve step
        // for their own prefix.
        if (sketchList.Count == 0 && (prefix == SketchPrefix.A || prefix == SketchPrefix.B))
        {
            return GetSpriteByPrefix(SketchPrefix.C);
        }

        if (sketchList.Count == 0)
        {
            // The Reserve group is read without quest checks.
            PauseMenuSketches dayNight = pauseMenuSketches.FirstOrDefault(x => x.ID == "Reserve");
            if (dayNight != null)
            {
                foreach (var sketch in dayNight.sketches)
                {
                    if (sketch.prefix == prefix && !sketch.isUsed)
                    {
                        sketchList.Add(sketch);
                    }
                }
            }
        }

        if (sketchList.Count == 0) return null;
        Sketch chosenSketch = sketchList[UnityEngine.Random.Range(0, sketchList.Count)];
        // Marking it used keeps later calls from returning the same sketch until
        // ResetAllSketchUsage runs.
        chosenSketch.isUsed = true;
        return chosenSketch.sprite;
    }
    
    /// <summary>
    /// Walks the groups the same way as GetTotalSketches but collects sketch instances without
    /// filtering on isUsed; Night5 takes its whole group.
    /// </summary>
    private List<Sketch> GetSketchPool()
    {
        List<Sketch> sketchPool = new List<Sketch>();

        if (CurrentDayNight == "Night5")
        {
            PauseMenuSketches dayNight = pauseMenuSketches.FirstOrDefault(x => x.ID == CurrentDayNight);
            if (dayNight != null)
            {
                foreach (var sketch in dayNight.sketches)
                {
                    sketchPool.Add(sketch);
                }
            }
        }
        else
        {
            foreach (var dayNight in pauseMenuSketches)
            {
                foreach (var sketch in dayNight.sketches)
                {
                    if (sketch.needQuestIdentifier == false || QuestObjectiveComplete(sketch.questIdentifier))
                    {
                        sketchPool.Add(sketch);
                    }
                }

                if (dayNight.ID == CurrentDayNight)
                {
                    break;
                }
            }
        }

        return sketchPool;
    }

    /// <summary>
    /// For example, an identifier whose step sits at index 2 is complete once the quest's
    /// CurrentStep is 3 or more. Anything that '/' does not split into exactly three parts counts
    /// as incomplete, as does an unknown quest or step.
    /// </summary>
    private static bool QuestObjectiveComplete(string identifier)
    {
        string[] parts = identifier.Split('/');
        if (parts.Length != 3) return false;
        string categoryName = parts[0];
        string questName = parts[1];
        string objectiveStepName = parts[2];

        if (QuestManager.TryGetQuest(categoryName, questName, out Quest quest) &&
            quest.TryGetObjectiveStep(objectiveStepName, out int objectiveStepIndex))
        {
            // Check if the player has completed this objective step
            return quest.CurrentStep > objectiveStepIndex;
        }
        return false;
    }
}
