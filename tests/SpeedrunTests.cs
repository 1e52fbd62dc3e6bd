/*
 * Builds a SpeedrunTimerMB with its display, its total text and a checkpoint row prefab, then
 * times runs with 0.25-second frames. Each checkpoint adds a row holding a level name and a time.
 * The first test splits through Interaction rewards and expects the timer to pause during a
 * transition scene. The second saves partway through, ends the timer, reloads the saves, and
 * restores the rows and total with Continue.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The speedrun timer: a run timed from the new game, split into a row per level at its checkpoints, held through
// scene transitions, and read back from the save on continue.
public class SpeedrunTests : GameTest
{
    SpeedrunTimerMB timer;
    TMP_Text total;
    Transform rows;

    static TMP_Text Text(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// The timer object stays inactive while its fields are set, then one frame runs with the timer
    /// shown.
    /// </summary>
    void MakeTimer()
    {
        GlobalSave.Current.SetInt(SpeedrunTimerMB.SPEEDRUNTIMERKEY, 1); // shown, as chosen in the settings
        // The row has its level text before its time text, the order in which Rows joins them.
        var row = Host.Prefab("Checkpoint", typeof(SpeedrunChekpoint));
        var checkpoint = row.GetComponent<SpeedrunChekpoint>();
        Set(checkpoint, "levelText", Text("Level", row.transform));
        Set(checkpoint, "timeText", Text("Time", row.transform));

        var go = new GameObject("SpeedrunTimer");
        go.SetActive(false);
        go.AddComponent<Canvas>();
        timer = go.AddComponent<SpeedrunTimerMB>();
        var display = new GameObject("Display");
        display.transform.SetParent(go.transform);
        total = Text("Total", display.transform);
        rows = new GameObject("Checkpoints").transform;
        rows.SetParent(display.transform);
        Set(timer, "display", display);
        Set(timer, "totalText", total);
        Set(timer, "checkpointPrefab", checkpoint);
        Set(timer, "checkpointParent", rows);
        go.SetActive(true);
        Host.Frame(0.25f);
    }

    /// <summary>
    /// Joins each row's first and second TMP text with a space, in child order.
    /// </summary>
    string[] Rows() => Enumerable.Range(0, rows.childCount).Select(i =>
    {
        var texts = rows.GetChild(i).GetComponentsInChildren<TMP_Text>();
        return texts[0].text + " " + texts[1].text;
    }).ToArray();

    [Fact]
    public void ARunIsSplitAtEachLevelAndHeldThroughTransitions()
    {
        Host.SetScenes(null, "PIZ_Night1_Transition", "PIZ_Night1_Office");
        MakeTimer();
        GameLoader.GameSaves[GameLoader.CurrentSaveSlot] = new GameSave("1.0");

        new GameObject("Speedrun").AddComponent<SpeedrunTimerController>().StartTimer();
        Host.Frames(8, 0.25f);
        var night1 = new Interaction();
        night1.Rewards.Add(new Interaction.Reward { Give = Interaction.Reward.Type.SpeedrunCheckpoint, Identifier = "Night 1" });
        night1.Execute();
        var again = new Interaction();
        again.Rewards.Add(new Interaction.Reward { Give = Interaction.Reward.Type.SpeedrunCheckpoint, Identifier = "Prologue" });
        again.Execute();
        Host.Frame(0.25f);

        // After thirty frames in the transition scene the timer is AutoPaused. Loading the office
        // scene resumes it, and the display is still active.
        SceneManager.LoadScene("PIZ_Night1_Transition");
        Host.Frames(30, 0.25f);
        Assert.True(timer.AutoPaused);
        SceneManager.LoadScene("PIZ_Night1_Office");
        Host.Frames(5, 0.25f);

        Assert.False(timer.AutoPaused);
        Assert.Equal(new[] { "Night 1 00:00:01.50", "Prologue 00:00:02.00" }, Rows());
        Assert.Equal("00:00:03.50", total.text);
        Assert.True(total.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void ContinuingAGameBringsBackItsRunFromTheSave()
    {
        Host.SetScenes(null, "PIZ_Night1_Office");
        GameLoader.GameSaves[GameLoader.CurrentSaveSlot] = new GameSave("1.0");
        MakeTimer();
        timer.StartTimer();
        Host.Frames(6, 0.25f);
        timer.Checkpoint("Night 1");
        Host.Frames(4, 0.25f);
        // The save is written while the run is in progress, and End stops the timer before the
        // saves are reloaded.
        GameLoader.SaveGame(true);
        timer.End();

        IEnumerator loading = GameLoader.LoadAllAsync();
        while (loading.MoveNext()) { }
        // ResetTimer clears the timer, and Continue brings the rows and total back from the
        // reloaded save.
        timer.ResetTimer();
        timer.Continue();
        Host.Frames(4, 0.25f);

        Assert.Equal(new[] { "Night 1 00:00:02.00", "Prologue 00:00:01.50" }, Rows());
        Assert.Equal("00:00:03.50", total.text);
    }
}
