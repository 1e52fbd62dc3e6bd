using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The story around the night: dialogue choices, the hidden item minigame, the phone, the cutscenes, the game over
// screen, the insanity's fake Bonnie, and the quests with their hints.
public class StoryTests : WorldTest
{
    /// <summary>
    /// These are the actions this file taps beyond the shared ones: Select on the game over screen,
    /// Cancel, TabNext and PhoneCall on the phone, SkipCutscene in cutscenes.
    /// </summary>
    protected override string[] MoreKeys => new[] { "Select", "Cancel", "TabNext", "PhoneCall", "SkipCutscene" };

    static GameObject UI(GameObject parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Every line in these tests is spoken by Oswald.
    /// </summary>
    TextBox.Message Line(string text) => new TextBox.Message { speaker = oswald, text = text };

    // The choice list of the main scene's canvas: a row per choice with its name, message and time slider.
    static DialogueChoicesUI BuildChoicesUI(int rows)
    {
        var go = new GameObject("DialogueChoices", typeof(RectTransform));
        // Unity runs Awake on added components only once the object is active, so it stays
        // inactive until its private fields have been set by reflection. The other builders below
        // follow the same rule.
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
            // Rows sit one unit apart going down, so after one step down the selection frame
            // should be at (0, -1, 0), the second row.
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

    static DialogueChoices.DialogueChoice Choice(string title, TextBox.Message line, string givesEvent, float time = 0f, string needsItem = null)
    {
        // The choice's own event is its reward, so the completed events show which choice ran.
        var interaction = new Interaction { Dialogue = { line }, Rewards = { new Interaction.Reward { Give = Interaction.Reward.Type.Event, Identifier = givesEvent } } };
        if (needsItem != null)
            interaction.Conditions.Add(new Interaction.Condition { Requires = Interaction.Condition.Type.OwnsItem, Identifier = needsItem });
        return new DialogueChoices.DialogueChoice { Title = title, TimeLimit = time, Interaction = interaction };
    }

    // Something beside Oswald, in reach from the start, that he talks to: one line, shown whole, then closed.
    void TalkTo(GameObject thing, Interaction interaction)
    {
        // The thing sits within reach of Oswald's start, so no walking is needed.
        thing.transform.position = new Vector3(0.8f, 0f, 0.5f);
        var interactable = thing.AddComponent<InteractableCommon>();
        interactable.GetInteractions.Add(interaction);
        InRange(interactable);
        // The trigger fires at start, so the interaction is offered without Oswald moving into
        // range.
        Set(thing.GetComponent<ProximityTrigger>(), "InvokeAtStart", true);
        Host.Frames(5, 0.02f);
        // Per the comment above, three presses open the line, show it whole, then close it.
        Tap(interact);
        Tap(interact);
        Tap(interact);
        Host.Frames(5, 0.02f);
    }

    // A box that asks its question, then offers its choices.
    DialogueChoicesUI AskAtTheBox(params DialogueChoices.DialogueChoice[] options)
    {
        StartNight();
        var ui = BuildChoicesUI(options.Length);
        var box = new GameObject("Box");
        var choices = box.AddComponent<DialogueChoices>();
        Set(choices, "choices", new List<DialogueChoices.DialogueChoice>(options));
        TalkTo(box, new Interaction { Dialogue = { Line("A box. Open it?") }, Choices = choices,
            Rewards = { new Interaction.Reward { Give = Interaction.Reward.Type.Event, Identifier = "BoxSeen" } } });
        return ui;
    }

    void MoveSelection(float y)
    {
        InputHost.Press(move, new Vector2(0f, y));
        Host.Frame(0.02f);
        InputHost.Release(move);
        Host.Frames(5, 0.02f);
    }

    void Choose(float y)
    {
        MoveSelection(y);
        Tap(interact);
    }

    [Fact]
    public void PickingADialogueChoiceRunsItsInteractionThenTheQuestionsRewards()
    {
        var ui = AskAtTheBox(Choice("Open", Line("Let's open it."), "BoxOpened"), Choice("Leave", Line("Better not."), "BoxLeft"));
        Assert.True(DialogueChoicesUI.IsInView);
        Assert.True(textBox.IsInView);

        // One step down then select picks the second choice, "Leave".
        Choose(-1f);
        Assert.Equal(new Vector3(0f, -1f, 0f), ((SelectionFrame)Get(ui, "selectionFrame")).transform.position);
        Assert.False(DialogueChoicesUI.IsInView);
        Host.Frames(2, 0.02f);
        Tap(interact);
        Tap(interact);
        Host.Frames(5, 0.02f);
        AssertNoErrors();
        // The choice's event comes first and the question's reward "BoxSeen" after it; the order
        // is part of what is checked.
        Assert.Equal(new[] { "BoxLeft", "BoxSeen" }, GameSave.Current.EventsCompleted);
    }

    // The HUD's item popup: an item given shows its name, a plus and the key of the menu it goes to; an item taken
    // away shows a minus and no key.
    [Fact]
    public void AnItemGivenPopsUpOnTheHudWithItsNameAndTheKeyOfItsMenu()
    {
        StartNight();
        var hud = new GameObject("ItemNotifications");
        hud.SetActive(false);
        var notification = new ItemGetController.Notification
        {
            Reference = UI(hud, "Notification").AddComponent<ItemNotification>(),
            buttonPrompt = UI(hud, "Prompt"),
            animationController = hud.AddComponent<Animator>(),
            nameUI = UI(hud, "Name").AddComponent<TMPro.TextMeshProUGUI>(),
            operationUI = UI(hud, "Operation").AddComponent<TMPro.TextMeshProUGUI>(),
            amountUI = UI(hud, "Amount").AddComponent<TMPro.TextMeshProUGUI>(),
            icon = UI(hud, "Icon").AddComponent<Image>(),
        };
        var menu = UI(notification.buttonPrompt, "Menu").AddComponent<TMPro.TextMeshProUGUI>();
        Set(notification.buttonPrompt.AddComponent<ItemNotifButtonPrompt>(), "menuText", menu);
        Set(hud.AddComponent<ItemGetController>(), "notifications", new[] { notification });
        hud.SetActive(true);

        var reward = new Interaction.Reward { Give = Interaction.Reward.Type.Item, Identifier = "Flashlight", Item = "Flashlight" };
        TalkTo(new GameObject("Desk"), new Interaction { Dialogue = { Line("A flashlight.") }, Rewards = { reward } });
        Assert.Equal(1, GameSave.Current.GetOwnedAmount("Flashlight"));
        Assert.Equal(("Flashlight", "+"), (notification.nameUI.text, notification.operationUI.text));
        Assert.True(notification.icon.enabled);
        Assert.True(notification.buttonPrompt.activeSelf);
        Assert.Equal("View Inventory", menu.text);

        // A negative amount is a removal: a minus and no menu prompt.
        ItemGetController.ExplicitInventoryChange("Battery", -1);
        Assert.Equal(("Battery", "-"), (notification.nameUI.text, notification.operationUI.text));
        Assert.False(notification.buttonPrompt.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void AChoiceWhoseConditionsFailOrWhoseTimeRanOutCantBePicked()
    {
        AskAtTheBox(Choice("Wait", Line("Hmm."), "BoxWaited", time: 1f), Choice("Leave", Line("Better not."), "BoxLeft"),
            Choice("Unlock", Line("The key fits."), "BoxUnlocked", needsItem: "Key"));
        // This is 60 frames of 0.02 s, so 1.2 s, past the 1 s limit of "Wait", the first and
        // selected choice, so selecting it must do nothing.
        Host.Frames(60, 0.02f);
        Tap(interact);
        Assert.True(DialogueChoicesUI.IsInView);
        // Down to "Leave", then down again to "Unlock", which needs a "Key" that is not owned, so
        // it is refused too.
        MoveSelection(-1f);
        Choose(-1f);
        Assert.True(DialogueChoicesUI.IsInView);
        Assert.Empty(GameSave.Current.EventsCompleted);

        // Back up to "Leave", the only choice that can be picked, which closes the list.
        Choose(1f);
        Assert.False(DialogueChoicesUI.IsInView);
        AssertNoErrors();
    }

    // The hidden item minigame's scene: a flashlight moved in its bounds, and an item that reports the flashlight
    // over it and, once clicked, achieves the goal (its AutoSingleEvent); the minigame goes on to the hallway.
    static HiddenItemMinigame BuildHiddenItems(float duration)
    {
        // These fields are static and carry over from earlier tests unless cleared here.
        BaseMinigame.QueuedCinematics = BaseMinigame.OverrideRoom = BaseMinigame.previousRoom = string.Empty;
        var root = new GameObject("HiddenItems");
        root.SetActive(false);
        var game = root.AddComponent<HiddenItemMinigame>();
        var torch = Child(root, "Flashlight");
        torch.tag = "Player";
        // Unity only reports 2D trigger contacts when one side has a Rigidbody2D. Zero gravity
        // keeps the flashlight where it is moved.
        torch.AddComponent<Rigidbody2D>().gravityScale = 0f;
        torch.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        object flashlight = Get(game, "Flashlight");
        Set(flashlight, "transform", torch.transform);
        Set(flashlight, "light", torch.AddComponent<UnityEngine.Rendering.Universal.Light2D>());
        Set(flashlight, "brightnessRange", new FloatRange(0f, 1f));
        Set(game, "Flashlight", flashlight);
        Set(game, "BoundPivot", root.transform);
        // A size of 4 gives extents of 2, so the flashlight can move from -2 to 2 on x. The item
        // at x 1.5 is inside that.
        Set(game, "FlashlightBound", new Bounds(Vector3.zero, new Vector3(4f, 4f, 1f)));
        Set(game, "MinigameDuration", duration);
        var item = Child(root, "Item");
        // With its 0.5 box, the item covers x 1.25 to 1.75.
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
        // 30 frames of 0.1 s is 3 s into the minigame, while Oswald is hidden.
        Host.Frames(30, 0.1f);
        Assert.False(oswald.gameObject.activeSelf);

        // 15 frames of 0.1 s moving right brings the flashlight onto the item before the click.
        InputHost.Press(move, new Vector2(1f, 0f));
        Host.Frames(15, 0.1f);
        InputHost.Release(move);
        Tap(interact);
        Host.Frames(40, 0.1f);
        AssertNoErrors();
        Assert.Contains("OSH_Night1_Event_HiddenItemMinigame", GameSave.Current.TasksCompleted);
        // The minigame's success sends the player to "OSH_Hallway", which the room manager names
        // "Hallway".
        Assert.Equal("Hallway", LocationManager.Instance.CurrentRoomName);
        Assert.True(oswald.gameObject.activeSelf);
    }

    [Fact]
    public void TheHiddenItemMinigameIsLostWhenTimeRunsOutBeforeTheItemIsClickedAndItsSceneLoadsAgain()
    {
        StartNight();
        var game = BuildHiddenItems(5f);
        float start = Time.time;
        int failed = 0;
        // Counting failures lets the loop below stop on the first one.
        game.OnMinigameFailed.AddListener(() => failed++);
        Host.Frames(30, 0.1f);
        Tap(interact);
        // This waits at most 100 frames of 0.1 s, 10 s past the first 3 s.
        for (int i = 0; i < 100 && failed == 0; i++)
            Host.Frame(0.1f);
        // Failure is expected 7 to 8.5 s after the minigame was built, not at its 5 s duration
        // counted from then.
        Assert.InRange(Time.time - start, 7f, 8.5f);
        Assert.Empty(GameSave.Current.TasksCompleted);
        AssertNoErrors();
        Host.Frames(40, 0.1f);
        // Unity's == is true for a destroyed object. A plain null check would still see the
        // managed reference, so it is not used here or in the later destruction checks.
        Assert.True(game == null);
    }

    protected override void BuildScene(UnityEngine.SceneManagement.Scene scene)
    {
        switch (scene.name)
        {
            case "Mechanic_PhoneDialing": BuildPhone(); break;
            case "Cine_Intro": BuildCinematic(); break;
            case "ScreenGameOver": BuildGameOver(); break;
            default: base.BuildScene(scene); break;
        }
    }

    // The phone's scene: a keypad (1 2 3 / 4 5 6 / 7 8 9 / 0) whose keys know their neighbours, the dialled number's
    // field and status label, and the directory of the numbers that answer.
    static void BuildPhone()
    {
        var go = new GameObject("Phone");
        go.SetActive(false);
        var phone = go.AddComponent<MechanicPhoneDialing>();
        var directory = ScriptableObject.CreateInstance<PhoneDirectory>();
        directory.GetKnownNumbers.Add("58", new PhoneDirectory.RelatedContact { Name = "Pizzeria", IsWorking = true });
        Set(phone, "_NumbersData", directory);
        foreach (var name in new[] { "RelatedObj", "ContactScreen", "ContactsLabel", "CallLabel" })
            Set(phone, name, Child(go, name));
        foreach (var name in new[] { "OpenCloseSFX", "ArrowNavigateSFX", "WrongNumberSFX", "CorrectNumberSFX" })
        {
            var sound = Child(go, name).AddComponent<MixedAudioPlayer>();
            sound.mixedAudio.Mix = ScriptableObject.CreateInstance<AudioMix>();
            Set(phone, name, sound);
        }
        Set(phone, "PhoneStatusLabel", Child(go, "Status").AddComponent<TMPro.TextMeshPro>());
        Set(phone, "PhoneDialField", Child(go, "Field").AddComponent<TMPro.TextMeshPro>());
        // The keypad is laid out three to a row, with a blank at index 9 so 0 sits at index 10,
        // under 8. A blank or an index outside the string gives no neighbour.
        const string pad = "123456789 0";
        var keys = new GameObject[10];
        foreach (char c in pad.Replace(" ", ""))
            keys[c - '0'] = Child(go, c.ToString());
        GameObject At(int i) => i >= 0 && i < pad.Length && pad[i] != ' ' ? keys[pad[i] - '0'] : null;
        for (int i = 0; i < pad.Length; i++)
            if (At(i) is GameObject key)
                key.AddComponent<NeighborNode>().neighbors = new NeighborNode.Neighbors
                {
                    Top = At(i - 3), Bottom = At(i + 3), Left = i % 3 > 0 ? At(i - 1) : null, Right = i % 3 < 2 ? At(i + 1) : null,
                };
        Set(phone, "DialButtons", new List<GameObject>(keys));
        Set(phone, "ButtonEmissionRenderer", go.AddComponent<SpriteRenderer>());
        Set(phone, "ButtonPanelEmissives", System.Array.ConvertAll(keys, k => k.AddComponent<SpriteRenderer>()));
        Set(phone, "MaskSelector", Child(go, "Mask").transform);
        Set(phone, "OutsidePoint", Child(go, "Outside").transform);
        Set(phone, "AnimatedButton", Child(go, "Button").AddComponent<VFXPlayer>());
        // One entry per key, matching the ten dial buttons.
        Set(phone, "AssignedFrame", new int[10]);
        go.SetActive(true);
    }

    // The managers that the game keeps over its scenes: the audio manager and the speedrun timer.
    static void BuildKeptManagers()
    {
        new GameObject("AudioManager").AddComponent<AudioManager>();
        var go = new GameObject("SpeedrunTimer");
        go.SetActive(false);
        var timer = go.AddComponent<SpeedrunTimerMB>();
        Set(timer, "display", Child(go, "Display"));
        Set(timer, "checkpointParent", Child(go, "Checkpoints").transform);
        go.SetActive(true);
    }

    InputAction Key(string name) => actions.FindAction(name);

    [Fact]
    public void DiallingANumberThatAnswersSavesTheContactAndHangsUp()
    {
        StartNight("Mechanic_PhoneDialing");
        BuildKeptManagers();
        var listener = new GameObject("PhoneListener").AddComponent<MechanicPhoneDialingListener>();
        listener.NumberToMatch = "58";
        // When the answer's dialogue ends, the listener ends the call, which should hang up and
        // close the phone.
        var answer = new Interaction { Dialogue = { Line("Pizzeria, hello?") }, AfterDialogue = Event(listener.PhoneCallEnded) };
        listener.OnPhoneNumberDialed.AddListener(() => answer.Execute());
        listener.OpenPhone();
        Host.Frames(10, 0.1f);
        var phone = MechanicPhoneDialing.Instance;
        Assert.NotNull(phone);
        // The open phone holds Time.timeScale at 0. Putting it away must bring it back to 1.
        Assert.Equal(0f, Time.timeScale);

        // The keypad starts on 5: select gives "5", one step down reaches 8, and select again
        // gives "58".
        Tap(interact);
        InputHost.Press(move, new Vector2(0f, -1f));
        Host.Frame(0.1f);
        InputHost.Release(move);
        Tap(interact);
        Assert.Equal("58", ((TMPro.TextMeshPro)Get(phone, "PhoneDialField")).text);
        Tap(Key("PhoneCall"));
        Host.Frames(15, 0.1f);
        Assert.True(textBox.IsInView);
        Tap(interact);
        Tap(interact);
        Host.Frames(30, 0.1f);
        AssertNoExceptions();
        Assert.Equal("Pizzeria", GameSave.Current.GetPhoneContactName("58"));
        Assert.True(MechanicPhoneDialing.Instance == null);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AWrongNumberRingsOffUntilCancelledAndCancelWhileDiallingPutsThePhoneAway()
    {
        StartNight("Mechanic_PhoneDialing");
        BuildKeptManagers();
        MechanicPhoneDialing.OpenPhone();
        Host.Frames(10, 0.1f);
        var phone = MechanicPhoneDialing.Instance;
        var field = (TMPro.TextMeshPro)Get(phone, "PhoneDialField");
        var status = (TMPro.TextMeshPro)Get(phone, "PhoneStatusLabel");
        Tap(interact);
        // Three presses on 5 give "555". TabNext is expected to take the last digit off, leaving
        // "55".
        Tap(interact);
        Tap(interact);
        Tap(Key("TabNext"));
        Assert.Equal("55", field.text);

        Tap(Key("PhoneCall"));
        Host.Frames(20, 0.1f);
        Assert.Equal("Call ended.", status.text);
        Assert.Null(GameSave.Current.GetPhoneContactName("55"));
        // After an ended call, select is expected to clear the field rather than dial.
        Tap(interact);
        Assert.Equal("", field.text);
        // The first Cancel only clears the ended call's status, so the keypad still dials. The
        // second Cancel, with nothing to clear, puts the phone away.
        Tap(Key("Cancel"));
        Host.Frames(2, 0.1f);
        AssertNoExceptions();
        Assert.Equal("", status.text);
        Tap(interact);
        Assert.Equal("5", field.text);

        Tap(Key("Cancel"));
        Host.Frames(5, 0.1f);
        AssertNoExceptions();
        Assert.True(MechanicPhoneDialing.Instance == null);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void HangingUpWhileANumberThatAnswersRingsEndsTheCallUnansweredAndThePhoneCanBePutAway()
    {
        StartNight("Mechanic_PhoneDialing");
        BuildKeptManagers();
        var listener = new GameObject("PhoneListener").AddComponent<MechanicPhoneDialingListener>();
        listener.NumberToMatch = "58";
        int answered = 0;
        listener.OnPhoneNumberDialed.AddListener(() => answered++);
        MechanicPhoneDialing.OpenPhone();
        Host.Frames(10, 0.1f);
        var phone = MechanicPhoneDialing.Instance;
        Tap(interact);
        InputHost.Press(move, new Vector2(0f, -1f));
        Host.Frame(0.1f);
        InputHost.Release(move);
        Tap(interact);

        Tap(Key("PhoneCall"));
        Host.Frame(0.1f);
        // Ending the call one frame after dialling, before it is answered, must keep
        // OnPhoneNumberDialed from firing.
        phone.EndCall();
        Host.Frames(20, 0.1f);
        Assert.Equal(0, answered);
        Assert.Equal("Call ended.", ((TMPro.TextMeshPro)Get(phone, "PhoneStatusLabel")).text);
        Tap(Key("Cancel"));
        Host.Frames(2, 0.1f);
        Tap(Key("Cancel"));
        Host.Frames(5, 0.1f);
        AssertNoExceptions();
        Assert.True(MechanicPhoneDialing.Instance == null);
        Assert.Equal(1f, Time.timeScale);
    }

    // The phone's keypad starts on 5; calling 911 earns Who You Gonna Call?
    [Fact]
    public void Dialling911EarnsWhoYouGonnaCall()
    {
        StartNight("Mechanic_PhoneDialing");
        BuildKeptManagers();
        MechanicPhoneDialing.OpenPhone();
        Host.Frames(10, 0.1f);
        void Step(float x, float y)
        {
            InputHost.Press(move, new Vector2(x, y));
            Host.Frame(0.1f);
            InputHost.Release(move);
        }
        // From 5, right to 6 and down to 9, then select. Up to 6, up to 3, left to 2, left to 1,
        // then select twice gives "911".
        Step(1f, 0f);
        Step(0f, -1f);
        Tap(interact);
        Step(0f, 1f);
        Step(0f, 1f);
        Step(-1f, 0f);
        Step(-1f, 0f);
        Tap(interact);
        Tap(interact);
        Assert.Equal("911", ((TMPro.TextMeshPro)Get(MechanicPhoneDialing.Instance, "PhoneDialField")).text);
        Tap(Key("PhoneCall"));
        Host.Frames(20, 0.1f);
        Assert.True(AchievementManager.HasAchievement("Who You Gonna Call?"));
        Tap(Key("Cancel"));
        Host.Frames(2, 0.1f);
        Tap(Key("Cancel"));
        Host.Frames(5, 0.1f);
        AssertNoExceptions();
        Assert.True(MechanicPhoneDialing.Instance == null);
    }

    // A cutscene's scene: its timeline, which ends the cutscene when it stops, and the controller that goes on to the
    // next cutscene, or to the skip's scene when the player holds the skip key.
    // Phone Guy's phone in the room: his recorded call (6 s) with its three subtitle lines, at 0, 2 and 4 s, and
    // the subtitle bar that shows them, which slides down out of view when the call ends.
    static PhoneGuyController BuildPhoneGuy(out GameObject bar, out TMPro.TMP_Text line)
    {
        var go = new GameObject("Subtitles");
        go.SetActive(false);
        var subtitles = go.AddComponent<SubtitleController>();
        bar = Child(go, "Bar");
        Set(subtitles, "ui", bar);
        Set(subtitles, "messageText", line = Child(bar, "Text").AddComponent<TMPro.TextMeshProUGUI>());
        Set(subtitles, "Group", go.AddComponent<CanvasGroup>());
        Set(subtitles, "targetPosition", Child(go, "Shown"));
        Set(subtitles, "offscreenPosition", Child(go, "Hidden"));
        ((GameObject)Get(subtitles, "offscreenPosition")).transform.position = new Vector3(0f, -5f, 0f);
        go.SetActive(true);

        var phoneObject = new GameObject("PhoneGuy");
        phoneObject.SetActive(false);
        phoneObject.transform.SetParent(LocationManager.Instance.CurrentRoom.transform);
        var phone = phoneObject.AddComponent<PhoneGuyController>();
        var voice = phoneObject.AddComponent<AudioSource>();
        // The clip's 6 s length sets when the call ends and the bar slides away.
        voice.clip = new AudioClip { name = "Night 1 Call", length = 6f };
        Set(phone, "voiceOver", voice);
        Set(phone, "subtitles", new[]
        {
            new Subtitle { text = "Hello, hello?", timestamp = 0f },
            new Subtitle { text = "Welcome to your new job.", timestamp = 2f },
            new Subtitle { text = "Good night.", timestamp = 4f },
        });
        var glow = Child(phoneObject, "Glow");
        glow.AddComponent<SpriteRenderer>();
        Set(phone, "vfxSprite", glow);
        phone.ringController = phoneObject.AddComponent<RingController>();
        var effects = phoneObject.AddComponent<PhoneEffects>();
        effects.visualGlow = glow;
        Set(effects, "Controller", phone);
        Set(phone, "Effects", effects);
        Set(phone, "Interaction", phoneObject.AddComponent<InteractableCommon>());
        Set(phone, "InteractionTrigger", Child(phoneObject, "Trigger").AddComponent<BoxProximityTrigger>());
        var managed = phoneObject.AddComponent<ManagedInteractable>();
        managed.InteractableVisual = Child(phoneObject, "Visual").AddComponent<InteractableVisual>();
        Set(phone, "ManagedInteraction", managed);
        foreach (var name in new[] { "AnswerPhone", "InteractionAnswerUI", "tooLateInteraction", "hangupInteraction" })
            Set(phone, name, Child(phoneObject, name));
        phone.phoneDialogue = Child(phoneObject, "Dialogue");
        phoneObject.SetActive(true);
        return phone;
    }

    [Fact]
    public void PhoneGuysCallShowsEachSubtitleLineInTurnTheLastUntilHeHangsUp()
    {
        StartNight();
        var phone = BuildPhoneGuy(out var bar, out var line);
        Host.Frame(0.1f);
        phone.pickupPhone();       // the phone's answer interaction
        // After 1 s the first line shows. After 3 s the second line shows, since 2 ≤ 3 < 4. After
        // 4.5 s the last line shows while the bar is still up. After 6.5 s the call is past its 6
        // s and the bar is at -5.
        Host.Frames(10, 0.1f);
        Assert.Equal("Hello, hello?", line.text);
        Host.Frames(20, 0.1f);
        Assert.Equal("Welcome to your new job.", line.text);
        Host.Frames(15, 0.1f);
        Assert.Equal("Good night.", line.text);
        Assert.Equal(0f, bar.transform.position.y);
        Host.Frames(20, 0.1f);
        Assert.Equal(-5f, bar.transform.position.y);
        AssertNoErrors();
    }

    static void BuildCinematic()
    {
        var go = new GameObject("Cinematic");
        go.SetActive(false);
        go.AddComponent<SetActiveSceneScript>();
        // The timeline is 3 s long. At 2.7 s after the fade the intro must still be loaded; by 5.7
        // s it should have gone on to "Cine_After".
        go.AddComponent<UnityEngine.Playables.PlayableDirector>().duration = 3.0;
        var events = go.AddComponent<DirectorEvents>();
        var cinematic = go.AddComponent<CinematicsController>();
        Set(cinematic, "nextCinematic", "Cine_After");
        object skip = Get(cinematic, "skipInfo");
        Set(skip, "skipCinematic", "Cine_Skipped");
        Set(cinematic, "skipInfo", skip);
        Set(cinematic, "SkipProgress", UI(go, "SkipProgress").AddComponent<Image>());
        Set(cinematic, "SkipAnimation", go.AddComponent<Animator>());
        Set(cinematic, "SkipButton", Child(go, "SkipButton"));
        events.OnTimelineEnd.AddListener(cinematic.EndCinematic);
        go.SetActive(true);
    }

    static bool IsLoaded(string scene) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).isLoaded;

    void EnterTheCutscene()
    {
        StartNight("Cine_Intro", "Cine_After", "Cine_Skipped");
        SceneFader.Instance.FadeToScene("Cine_Intro");
    }

    [Fact]
    public void ACutsceneHidesOswaldPlaysItsTimelineThenGoesOnToTheNextCutscene()
    {
        EnterTheCutscene();
        Host.Frames(12, 0.1f);
        Assert.True(IsLoaded("Cine_Intro"));
        Assert.False(oswald.gameObject.activeSelf);
        Host.Frames(15, 0.1f);
        Assert.True(IsLoaded("Cine_Intro"));
        Host.Frames(30, 0.1f);
        AssertNoExceptions();
        Assert.True(IsLoaded("Cine_After"));
        Assert.False(IsLoaded("Cine_Intro"));
    }

    [Fact]
    public void HoldingTheSkipKeyForTwoSecondsSkipsTheCutsceneButLettingGoEarlierDoesNot()
    {
        EnterTheCutscene();
        Host.Frames(25, 0.1f);
        var cinematic = CinematicsController.Instance;
        // Lengthening the timeline to 60 s keeps it from ending on its own while the skip is
        // tried.
        cinematic.GetComponent<UnityEngine.Playables.PlayableDirector>().duration = 60.0;
        var skipKey = Key("SkipCutscene");
        var progress = (Image)Get(cinematic, "SkipProgress");

        InputHost.Press(skipKey);
        Host.Frames(15, 0.1f);
        // Holding for 1.5 s of the 2 s needed fills about 0.75 of the bar.
        Assert.InRange(progress.fillAmount, 0.7f, 0.8f);
        InputHost.Release(skipKey);
        Host.Frames(5, 0.1f);
        // Letting go early empties the bar, and the cutscene goes on.
        Assert.Equal(0f, progress.fillAmount);
        Assert.True(IsLoaded("Cine_Intro"));

        for (int i = 0; i < 9; i++) Tap(interact);      // an impatient player: the tenth press awards it
        Assert.False(AchievementManager.HasAchievement("Impatient"));
        Tap(interact);
        Assert.True(AchievementManager.HasAchievement("Impatient"));

        InputHost.Press(skipKey);
        // 2.1 s held is past the 2 s needed, so the skip scene loads and the next cutscene never
        // does.
        Host.Frames(21, 0.1f);
        InputHost.Release(skipKey);
        Host.Frames(20, 0.1f);
        AssertNoExceptions();
        Assert.True(IsLoaded("Cine_Skipped"));
        Assert.False(IsLoaded("Cine_After"));
    }

    [Fact]
    public void ACutsceneActorWalksItsPathNodeByNodeAndWaitsAtAWaitingNodeUntilToldToGoOn()
    {
        var path = new GameObject("Path").AddComponent<CinematicFloorMovementPoints>();
        var nodes = new CinematicFloorMovementPointsNode[3];
        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i] = Child(path.gameObject, "Node" + i).AddComponent<CinematicFloorMovementPointsNode>();
            // Nodes are at x 1, 2 and 0.5, so the last leg goes back west.
            nodes[i].transform.position = new Vector3(i == 2 ? 0.5f : i + 1, 0f, 0f);
        }
        // The actor stops at this node until Continue is called.
        nodes[1].WaitOnNode = true;
        var actor = new GameObject("Actor");
        actor.SetActive(false);
        var movement = actor.AddComponent<CinematicFloorMovement>();
        var sprite = Child(actor, "Sprite");
        sprite.AddComponent<VFXPlayer>();
        Set(sprite.AddComponent<CFM_VFXPlayerAssistant>(), "FaceOnNextNode", true);
        actor.SetActive(true);
        var reached = new List<string>();
        movement.OnNodeReached.AddListener(node => reached.Add(node.name));
        int ended = 0;
        movement.OnEnd.AddListener(() => ended++);

        movement.MoveStartToEnd(path);
        // After 4 s the actor has reached Node0 and Node1, is waiting at x 2 and faces east, the
        // way it came.
        Host.Frames(40, 0.1f);
        Assert.Equal(new[] { "Node0", "Node1" }, reached);
        Assert.Equal(new Vector3(2f, 0f, 0f), actor.transform.position);
        Assert.Equal("East", sprite.GetComponent<VFXPlayer>().Direction);
        nodes[1].Continue();
        Host.Frames(5, 0.1f);
        // With FaceOnNextNode, the sprite turns toward Node2 at x 0.5 as soon as it sets off, so
        // it faces west.
        Assert.Equal("West", sprite.GetComponent<VFXPlayer>().Direction);
        Host.Frames(15, 0.1f);
        Assert.Equal(new[] { "Node0", "Node1", "Node2" }, reached);
        // OnEnd fires once, after the last node.
        Assert.Equal(1, ended);
        Assert.Equal(nodes[2].transform.position, actor.transform.position);
    }

    // The game over scene: its input, and its retry and main menu buttons, one above the other, worked with the select key.
    void BuildGameOver()
    {
        var input = new GameObject("GameInput");
        // The game over scene has its own input using the same actions, so the taps reach its
        // buttons.
        input.AddComponent<PlayerInput>().actions = actions;
        input.AddComponent<GameInput>();
        var go = new GameObject("GameOver", typeof(RectTransform));
        go.SetActive(false);
        var screen = go.AddComponent<GameOverScreen>();
        var selection = go.AddComponent<SelectionManager>();
        var retry = UI(go, "Retry").AddComponent<Button>();
        var back = UI(go, "MainMenu").AddComponent<Button>();
        retry.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = back };
        back.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = retry };
        // Selection starts on Retry, so one Select press retries unless Retry is hidden.
        selection.Selected = retry;
        retry.onClick.AddListener(screen.OnRetry);
        back.onClick.AddListener(screen.OnYes);
        Set(screen, "selectionManager", selection);
        Set(screen, "retryButton", retry);
        Set(screen, "backToMainMenuButton", back);
        go.SetActive(true);
    }

    // Oswald is caught: the night's progress since the last save is lost, and the game over scene loads.
    void LoseTheNightAfterASave(bool permadeath)
    {
        StartNight("ScreenGameOver", "ScreenTitle");
        GameSave.Current.Difficulty_Permadeath = permadeath;
        GameSave.Current.Battery = 40f;
        // Battery 40 is saved; the 5 set after it is unsaved progress that a retry must drop.
        GameLoader.SaveGame();
        GameSave.Current.Battery = 5f;
        UnityEngine.SceneManagement.SceneManager.LoadScene("ScreenGameOver");
        Host.Frames(3, 0.1f);
    }

    [Fact]
    public void RetryOnTheGameOverScreenStartsTheNightAgainFromTheLastSave()
    {
        LoseTheNightAfterASave(false);
        Tap(Key("Select"));
        Host.Frames(70, 0.1f);
        AssertNoExceptions();
        Assert.Equal(40f, GameSave.Current.Battery);
        Assert.Equal("Kitchen", LocationManager.Instance.CurrentRoomName);
        Assert.True(oswald.gameObject.activeInHierarchy);
        Assert.False(IsLoaded("ScreenGameOver"));
    }

    [Fact]
    public void OnPermadeathTheGameOverScreenDeletesTheSaveAndOnlyOffersTheMainMenu()
    {
        LoseTheNightAfterASave(true);
        // On permadeath, Retry is hidden and the first save file is gone before any input.
        Assert.False(Object.FindObjectOfType<GameOverScreen>().transform.Find("Retry").gameObject.activeSelf);
        Assert.False(System.IO.File.Exists(System.IO.Path.Combine(DataPath, "GameSave_0.json")));
        // With Retry hidden, Select works the main menu button.
        Tap(Key("Select"));
        Host.Frames(5, 0.1f);
        AssertNoExceptions();
        Assert.True(IsLoaded("ScreenTitle"));
    }

    // The insanity's fake Bonnie: the handler beside Oswald that spawns it a second after it is asked, and its prefab,
    // which runs at Oswald and fades away (its alpha tween) once it is near him.
    InsanityFakeBonnieHandler BuildFakeBonnieHandler()
    {
        var prefab = Host.Prefab("FakeBonnie", typeof(SpriteRenderer), typeof(UnityEngine.AI.NavMeshAgent), typeof(CustomAnimator),
            typeof(ProximityTrigger), typeof(AutoAlphaTween), typeof(FakeBonnieOswaldChaser));
        var chaser = prefab.GetComponent<FakeBonnieOswaldChaser>();
        prefab.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = 2f;
        Set(prefab.GetComponent<CustomAnimator>(), "actions", new List<CustomAnimator.AnimationAction> { Action("default_running", 4, true) });
        var near = prefab.GetComponent<ProximityTrigger>();
        near.triggerDistance = 0.5f;
        near.onTriggerEnter.AddListener(chaser.ProcessOnProximityTriggerEnter);
        var fade = prefab.GetComponent<AutoAlphaTween>();
        // The fade stays off until the fake Bonnie comes within the trigger's 0.5 of Oswald; it
        // then takes 0.5 s and destroys it at its end.
        fade.enabled = false;
        Set(fade, "alphaChangeType", 3); // by the sprite's colour
        fade.SetTarget(prefab);
        fade.SetDuration(0.5f);
        ((UnityEvent)Get(fade, "OnTweenEnd")).AddListener(chaser.DestroyFakeBonnie);
        Set(chaser, "fBonnieSprite", prefab.GetComponent<SpriteRenderer>());
        Set(chaser, "fakeBonnieNavAgent", prefab.GetComponent<UnityEngine.AI.NavMeshAgent>());
        Set(chaser, "fake_customAnimator", prefab.GetComponent<CustomAnimator>());
        Set(chaser, "fake_ProxTrigger", near);
        Set(chaser, "fBonnie_AutoAlphaTween", fade);

        var go = new GameObject("InsanityFakeBonnie");
        go.SetActive(false);
        var handler = go.AddComponent<InsanityFakeBonnieHandler>();
        Set(handler, "fakeBonnieObject", prefab);
        Set(handler, "oswaldObjectRef", oswald.gameObject);
        Set(handler, "oswaldWallRCPt", oswald.transform);
        // A spawn comes 1 s after TrySpawn: nothing at 0.5 s, spawned by 1.1 s.
        Set(handler, "bonnieSpawnInterval", 1f);
        go.SetActive(true);
        return handler;
    }

    [Fact]
    public void TheFakeBonnieAppearsAheadOfOswaldRunsAtHimAndFadesAwayOnceNearHim()
    {
        StartNight();
        var handler = BuildFakeBonnieHandler();
        Host.Frames(2, 0.1f);
        handler.TrySpawn();
        Host.Frames(5, 0.1f);
        Assert.Null(Object.FindObjectOfType<FakeBonnieOswaldChaser>());
        Host.Frames(6, 0.1f);
        var fake = Object.FindObjectOfType<FakeBonnieOswaldChaser>();
        Assert.NotNull(fake);
        // It appears 1.3 to 2.5 ahead of Oswald on x.
        Assert.InRange(fake.transform.position.x - oswald.Position.x, 1.3f, 2.5f);
        Assert.True(BaseInsanitySystem.Instance.AlreadySpawnedFakeBonnie);

        Host.Frames(3, 0.1f);
        // At speed 2 it closes up to 0.6 in 0.3 s, so it should be 0.7 to 2 from him.
        Assert.InRange(fake.transform.position.x - oswald.Position.x, 0.7f, 2f);
        Host.Frames(20, 0.1f);
        AssertNoExceptions();
        Assert.True(fake == null);
    }

    [Fact]
    public void FacingAWallTheFakeBonnieAppearsBehindOswaldAndItFadesOutWhenHeHides()
    {
        StartNight();
        var wall = new GameObject("Wall") { layer = 6 };
        // The wall is 2.3 ahead of Oswald on x, so the fake Bonnie appears behind him instead.
        wall.transform.position = new Vector3(2.3f, 0f, 0.5f);
        wall.AddComponent<BoxCollider>();
        var handler = BuildFakeBonnieHandler();
        Host.Frames(2, 0.1f);
        handler.TrySpawn();
        Host.Frames(11, 0.1f);
        var fake = Object.FindObjectOfType<FakeBonnieOswaldChaser>();
        Assert.InRange(oswald.Position.x - fake.transform.position.x, 1.3f, 2.5f);

        HideInCloset();
        Assert.True(oswald.IsHidden);
        // Hiding starts the fade away from the chaser's own tween: alpha is partway down and the
        // proximity tween is still off.
        Assert.InRange(fake.GetComponent<SpriteRenderer>().color.a, 0.85f, 0.95f);
        Assert.False(fake.GetComponent<AutoAlphaTween>().enabled);
        // 1.2 s later the fake Bonnie is gone.
        Host.Frames(60, 0.02f);
        AssertNoExceptions();
        Assert.True(fake == null);
    }

    [Fact]
    public void AQuestRewardTracksTheQuestShowsItsObjectiveAndOswaldSaysItsHintWhenStuck()
    {
        var quest = ScriptableObject.CreateInstance<Quest>();
        Set(quest, "identifier", "OSH/Night1");
        Set(quest, "allObjectives", new List<Quest.Objective>
        {
            new Quest.Objective("START", "Read the note", "OSH_Kitchen"),
            new Quest.Objective("FIND_KEY", "Find the key", "OSH_Kitchen"),
            new Quest.Objective("OPEN_DOOR", "Open the door", "OSH_Hallway"),
        });
        // The single branch runs the objectives in list order, so completing START makes step 1,
        // "Find the key", current.
        Set(quest, "branches", new List<Quest.Branch> { new Quest.Branch(new List<int> { 0, 1, 2 }) });
        Host.AddResource("Quests/OSH/Night1", quest);
        var hints = ScriptableObject.CreateInstance<QuestHintsSO>();
        // The hint is keyed by the objective it helps with.
        Set(hints, "hints", new List<Hint> { new Hint("FIND_KEY", null, "The key must be somewhere in the kitchen.") });
        Host.AddResource("Hints/OSH/Night1", hints);
        SettingsSave.Current.SetInt(HintTracker.WAITTIME, 4);
        StartNight();
        new GameObject("Hints").AddComponent<HintTracker>();
        var reward = new Interaction.Reward { Give = Interaction.Reward.Type.QuestObjective, Identifier = "OSH/Night1/START" };
        Set(reward, "setAsTracking", true);
        TalkTo(new GameObject("Note"), new Interaction { Dialogue = { Line("Find the key, it says.") }, Rewards = { reward } });
        Assert.Same(quest, QuestManager.TrackingQuest);
        Assert.Equal(1, quest.CurrentStep);
        Assert.Equal("Find the key", ObjectiveSystem.Instance.currentObjective);

        // With WAITTIME at 4, the hint is expected after 290 s stuck on the objective and by 305
        // s.
        Host.Frames(290, 1f);
        Assert.False(textBox.IsInView);
        Host.Frames(15, 1f);
        AssertNoExceptions();
        Assert.True(textBox.IsInView);
        Assert.EndsWith("The key must be somewhere in the kitchen.", ((TMPro.TextMeshProUGUI)Get(textBox, "messageTMP")).text);
    }

    [Fact]
    public void ASingleLineShownBeforeAnyDialogueClosesWhenAdvanced()
    {
        StartNight();
        // currentDialogue is static and can hold an earlier test's dialogue. Clearing it makes
        // this line the first one shown.
        typeof(TextBox).GetField("currentDialogue", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        TextBox.Show(Line("Hello."), true, true);
        Host.Frames(2, 0.02f);
        Tap(interact);
        Tap(interact);
        Tap(interact);
        Host.Frames(5, 0.02f);
        Assert.False(textBox.IsInView);
        AssertNoErrors();
    }
}
