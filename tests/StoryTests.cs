using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

// The story around the night: dialogue choices, the hidden item minigame, the phone, the cutscenes, the game over
// screen, the insanity's fake Bonnie, and the quests with their hints.
public class StoryTests : NightTest
{
    static GameObject UI(GameObject parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    TextBox.Message Line(string text) => new TextBox.Message { speaker = oswald, text = text };

    // The choice list of the main scene's canvas: a row per choice with its name, message and time slider.
    static DialogueChoicesUI BuildChoicesUI(int rows)
    {
        var go = new GameObject("DialogueChoices", typeof(RectTransform));
        go.SetActive(false);
        var ui = go.AddComponent<DialogueChoicesUI>();
        var selection = UI(go, "Selection").AddComponent<SelectionManager>();
        var frame = UI(go, "Frame").AddComponent<DefaultSelectionFrame>();
        selection.selectionFrame = frame;
        var list = UI(go, "Choices");
        list.AddComponent<Selectable>();
        for (int i = 0; i < rows; i++)
        {
            var row = UI(list, "Choice" + i);
            row.transform.position = new Vector3(0f, -i, 0f);
            row.AddComponent<Button>();
            UI(row, "Name").AddComponent<Febucci.UI.TextAnimatorPlayer>();
            UI(row, "Message").AddComponent<Febucci.UI.TextAnimatorPlayer>();
            UI(row, "TimeSlider").AddComponent<Slider>();
        }
        Set(ui, "selectionManager", selection);
        Set(ui, "selectionFrame", frame);
        Set(ui, "layoutGroupNavigation", list.AddComponent<LayoutGroupNavigation>());
        go.SetActive(true);
        return ui;
    }

    [Fact]
    public void PickingADialogueChoiceRunsItsInteractionThenTheQuestionsRewards()
    {
        StartNight();
        BuildChoicesUI(3);
        var box = new GameObject("Box");
        box.transform.position = new Vector3(0.8f, 0f, 0.5f);
        var choices = box.AddComponent<DialogueChoices>();
        Set(choices, "choices", new List<DialogueChoices.DialogueChoice>
        {
            new DialogueChoices.DialogueChoice { Title = "Open", Interaction = new Interaction { Dialogue = { Line("Let's open it.") },
                Rewards = { new Interaction.Reward { Give = Interaction.Reward.Type.Event, Identifier = "BoxOpened" } } } },
            new DialogueChoices.DialogueChoice { Title = "Leave", Interaction = new Interaction { Dialogue = { Line("Better not.") },
                Rewards = { new Interaction.Reward { Give = Interaction.Reward.Type.Event, Identifier = "BoxLeft" } } } },
            new DialogueChoices.DialogueChoice { Title = "Unlock", Interaction = new Interaction { Dialogue = { Line("The key fits.") },
                Conditions = { new Interaction.Condition { Requires = Interaction.Condition.Type.OwnsItem, Identifier = "Key" } } } },
        });
        var interactable = box.AddComponent<InteractableCommon>();
        interactable.GetInteractions.Add(new Interaction { Dialogue = { Line("A box. Open it?") }, Choices = choices,
            Rewards = { new Interaction.Reward { Give = Interaction.Reward.Type.Event, Identifier = "BoxSeen" } } });
        InRange(interactable);
        Set(box.GetComponent<ProximityTrigger>(), "InvokeAtStart", true);
        Host.Frames(5, 0.02f);

        Assert.Equal("Box", oswald.NearestInteractable?.name);
        Tap(interact);
        Host.Frames(2, 0.02f);
        Assert.True(textBox.IsInView, "a");
        Tap(interact);
        Assert.True(textBox.IsInView, "b");
        Tap(interact);
        Host.Frames(5, 0.02f);
        AssertNoErrors();
        Assert.True(DialogueChoicesUI.IsInView);
        Assert.True(textBox.IsInView);

        InputHost.Press(move, new Vector2(0f, -1f));
        Host.Frame(0.02f);
        InputHost.Release(move);
        Host.Frames(30, 0.02f);
        Tap(interact);
        Host.Frames(2, 0.02f);
        Assert.False(DialogueChoicesUI.IsInView);
        Tap(interact);
        Tap(interact);
        Host.Frames(5, 0.02f);
        AssertNoErrors();
        Assert.Equal(new[] { "BoxLeft", "BoxSeen" }, GameSave.Current.EventsCompleted);
    }

    // The hidden item minigame's scene: a flashlight moved in its bounds, and an item that reports the flashlight
    // over it and, once clicked, achieves the goal (its AutoSingleEvent); the minigame goes on to the hallway.
    static HiddenItemMinigame BuildHiddenItems(float duration)
    {
        BaseMinigame.QueuedCinematics = BaseMinigame.OverrideRoom = BaseMinigame.previousRoom = string.Empty;
        var root = new GameObject("HiddenItems");
        root.SetActive(false);
        var game = root.AddComponent<HiddenItemMinigame>();
        var torch = Child(root, "Flashlight");
        torch.tag = "Player";
        torch.AddComponent<Rigidbody2D>().gravityScale = 0f;
        torch.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        object flashlight = Get(game, "Flashlight");
        Set(flashlight, "transform", torch.transform);
        Set(flashlight, "light", torch.AddComponent<UnityEngine.Rendering.Universal.Light2D>());
        Set(flashlight, "brightnessRange", new FloatRange(0f, 1f));
        Set(game, "Flashlight", flashlight);
        Set(game, "BoundPivot", root.transform);
        Set(game, "FlashlightBound", new Bounds(Vector3.zero, new Vector3(4f, 4f, 1f)));
        Set(game, "MinigameDuration", duration);
        var item = Child(root, "Item");
        item.transform.position = new Vector3(1.5f, 0f, 0f);
        var area = item.AddComponent<BoxCollider2D>();
        area.isTrigger = true;
        area.size = new Vector2(0.5f, 0.5f);
        ((UnityEvent<GameObject>)Get(item.AddComponent<PC_ColliderEvent>(), "onEnter")).AddListener(game.ObjectWithinClickableRange);
        var found = item.AddComponent<AutoSingleEvent>();
        found.enabled = false;
        ((UnityEvent)Get(found, "OnEvent")).AddListener(game.SetGoalAchieved);
        game.OnMinigameSuccess.AddListener(() => root.AddComponent<MinigameUtility>().OverrideNextRoom("OSH_Hallway"));
        game.OnMinigameFailed.AddListener(game.TryLose);
        root.SetActive(true);
        return game;
    }

    [Fact]
    public void FindingTheHiddenItemWithTheFlashlightWinsTheMinigameAndGoesOn()
    {
        StartNight();
        BuildHiddenItems(20f);
        Host.Frames(30, 0.1f);
        Assert.False(oswald.gameObject.activeSelf);

        InputHost.Press(move, new Vector2(1f, 0f));
        Host.Frames(15, 0.1f);
        InputHost.Release(move);
        Tap(interact);
        Host.Frames(40, 0.1f);
        AssertNoErrors();
        Assert.Contains("OSH_Night1_Event_HiddenItemMinigame", GameSave.Current.TasksCompleted);
        Assert.Equal("Hallway", LocationManager.Instance.CurrentRoomName);
        Assert.True(oswald.gameObject.activeSelf);
    }

    [Fact]
    public void TheHiddenItemMinigameIsLostWhenTimeRunsOutBeforeTheItemIsClickedAndStartsOver()
    {
        StartNight();
        var game = BuildHiddenItems(5f);
        float start = Time.time;
        int failed = 0;
        game.OnMinigameFailed.AddListener(() => failed++);
        Host.Frames(30, 0.1f);
        Tap(interact);
        for (int i = 0; i < 100 && failed == 0; i++)
            Host.Frame(0.1f);
        Assert.InRange(Time.time - start, 7f, 8.5f);
        Assert.Empty(GameSave.Current.TasksCompleted);
        AssertNoErrors();
        Host.Frames(40, 0.1f);
        Assert.True(game == null);
        Assert.True(oswald.gameObject.activeSelf);
    }
}
