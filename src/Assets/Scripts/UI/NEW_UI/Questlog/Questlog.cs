/*
 * Fills a scrolling list with one pooled box for each saved quest log that has text for the
 * current scene, each time the object is enabled. UpdateBoxes returns every box to the pool,
 * AddQuestBoxes walks the saved names, and AddQuestBox links each new box's navigation to the box
 * added before it. The three Selectable fields carry that chain between calls and are cleared at
 * the end of each refresh that added a box.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Questlog : MonoBehaviour
{
    [SerializeField] protected Questlogbox templateBox;
    [SerializeField] ScrollRect _scrollrect;
    [SerializeField] QuestlogDataCollection questlogDataCollection;
    [SerializeField]  string[] daysNights = new string[]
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
    private EasyPool<Questlogbox> boxes;
    [SerializeField] string dayNight;

    private Selectable firstSelectable;
    private Selectable previousSelectable;
    private Selectable previousPreviousSelectable;

    private void Awake()
    {
        boxes = new EasyPool<Questlogbox>(templateBox, templateBox.transform.parent);
    }

    private void OnEnable()
    {
        UpdateBoxes();
        // A normalized position of 1 scrolls to the top of the list.
        _scrollrect.verticalNormalizedPosition = 1;
    }

    protected void UpdateBoxes()
    {
        boxes.ReturnAll();
        var savedQuestlogs = GameSave.Current.GetSavedQuestlogs();
        AddQuestBoxes(savedQuestlogs);
        // No box was added, so there is nothing to link and the fields are already null.
        if(previousSelectable == null) return;
        // AddQuestBox never gave the last box a selectOnUp, so it is pointed at the box added just
        // before it, or at null when only one box exists.
        Navigation navigation = previousSelectable.navigation;
        navigation.selectOnUp = previousPreviousSelectable;
        previousSelectable.navigation = navigation;

        firstSelectable = null;
        previousSelectable = null;
        previousPreviousSelectable = null;
    }

    private void AddQuestBoxes(List<string> objectiveNames)
    {
        // Walks backwards, so the last saved name becomes the first box.
        for (int i = objectiveNames.Count - 1; i >= 0; i--)
        {
            QuestLogText questLog = questlogDataCollection.GetQuestlog(CheckDayNight(), objectiveNames[i]);
            if (questLog != null)
            {
                AddQuestBox(questLog);
            }
        }
    }

    private void AddQuestBox(QuestLogText questlog)
    {
        var currentObj = ObjectiveSystem.Instance.currentObjective;
        var box = boxes.Get();
        box.SetTexts(questlog.questIdentifier, questlog.contentText);

        // The first box only seeds the chain. Each later box gets selectOnDown set to the previous
        // box and gives that box selectOnUp back.
        if (firstSelectable == null)
        {
            firstSelectable = box.selectable;
            previousSelectable = box.selectable;
        }
        else
        {
            Navigation navigation = box.selectable.navigation;
            navigation.selectOnDown = previousSelectable;
            box.selectable.navigation = navigation;

            Navigation navigation_previous = previousSelectable.navigation;
            navigation_previous.selectOnUp = box.selectable;
            previousSelectable.navigation = navigation_previous;

            previousPreviousSelectable = previousSelectable;
            previousSelectable = box.selectable;
        }
    }
    
    /// <summary>
    /// The first entry the active scene name contains wins, so array order decides ties; the
    /// fallback is "Episode1".
    /// </summary>
    private string CheckDayNight()
    {
        foreach (string c in daysNights)
        {
            if (SceneManager.GetActiveScene().name.Contains(c))
            {
                return c;
            }
        }
        return "Episode1";
    }
}
