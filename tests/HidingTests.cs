/*
 * Drives each hiding minigame frame by frame in a test scene and checks which end it reaches. Each
 * builder starts the first night and puts a prefab together from named children and components. It
 * hands the prefab to the kitchen closet and starts it as Bonnie finding Oswald. The game's end
 * events then add "won"/"lost" or "safe"/"found" to a shared list that the tests check. Time moves
 * only through Host.Frame and Host.Frames, mostly at Dt, so the rules' seconds become frame counts
 * here. Because the game that plays is a copy of its prefab, tests take the live components from
 * the object that PlayInCloset returns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Xunit;

// The hiding minigames: played while Oswald hides from Bonnie, each is won or lost by its own rule and hands its
// result on; and the vents that take Oswald from one room into the next.
public class HidingTests : WorldTest
{
    /// <summary>
    /// One frame at 60 frames a second, so 60 frames make one game second. Most of the frame counts
    /// below come from dividing by this: 125 frames is about 2.08 s and 30 frames is 0.5 s.
    /// </summary>
    const float Dt = 1f / 60;

    /// <summary>
    /// The extra input actions these tests press through keys[...]. AnswerPrompts looks each
    /// waiting prompt's TargetInput up by its enum name, so every button a spider or bed prompt can
    /// ask for has to be in this list.
    /// </summary>
    protected override string[] MoreKeys => new[] { "MinigameLWest", "MinigameRWest", "MinigameREast", "MinigameRNorth", "HoldBreath" };

    // The first night starts in the kitchen; the main scene also holds the audio manager with its music source, and
    // Bonnie her lure music.
    void Night()
    {
        // Audio is wired after the night starts, so the scene's SpringBonnie already exists.
        // Passing true to FindObjectOfType also finds her if she is inactive.
        StartNight();
        Set(new GameObject("AudioManager").AddComponent<AudioManager>(), "m_audioSrcPrefab", Host.Prefab("Music", typeof(AudioSource)));
        var bonnie = Object.FindObjectOfType<SpringBonnie>(true);
        Set(bonnie, "luredMusic", bonnie.gameObject.AddComponent<MixedAudioPlayer>());
    }

    // Oswald hides in the kitchen's closet, whose minigame is the prefab, and Bonnie finding him there starts it.
    GameObject PlayInCloset(GameObject prefab, List<string> heard, System.Action<InteractableHidingSpot> furnish = null)
    {
        var closet = Object.FindObjectOfType<InteractableHidingSpot>();
        Set(closet, "m_hidingSpotPrefab", prefab);
        // The furnishing step runs before Oswald hides, so listeners such as the heart game's
        // HidingMinigameUtility are already on OnMinigameStarted when the game begins.
        furnish?.Invoke(closet);
        HideInCloset();
        // Seeding Random just before the game starts fixes its random draws, such as Bonnie's peek
        // moment, the gap between spiders and the gap between toys. That keeps the frame-count
        // windows asserted below the same on every run.
        Random.InitState(3);
        return Begin(heard);
    }

    // Bonnie starts the closet's game; its housekeeping's ends are heard.
    static GameObject Begin(List<string> heard)
    {
        HidingMinigame.BeginMinigame();
        // Only games that have a HidingGameHousekeeping report "won"/"lost". The heart game has
        // none and reports through the closet's utility events instead, so the pattern match skips
        // it rather than failing on null.
        if (BaseMinigame.ActiveMinigame.GetComponent<HidingGameHousekeeping>() is HidingGameHousekeeping house)
        {
            house.OnMinigameWin.AddListener(() => heard.Add("won"));
            house.OnMinigameFailed.AddListener(() => heard.Add("lost"));
        }
        return BaseMinigame.ActiveMinigame;
    }

    // The game is taken away and Bonnie finds Oswald in the closet again.
    static GameObject Again(List<string> heard)
    {
        // Unity destroys objects at the end of a frame, so one frame passes before Begin.
        // Otherwise the old game would still count as the active one when the new one starts.
        Object.Destroy(BaseMinigame.ActiveMinigame);
        Host.Frame(Dt);
        return Begin(heard);
    }

    static GameObject UI(GameObject parent, string name)
    {
        // UI children need a RectTransform. SetParent with worldPositionStays false keeps the
        // child's local placement instead of keeping its world position under the new parent.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // A hiding game's prefab: its mechanic, Bonnie passing by (her left and right animations, as the timing plays
    // them), the screen effects of her jumpscare, and the housekeeping that starts the game and hands on its end.
    static T HidingGame<T>(GameObject prefab, out HidingGameTiming timing, System.Type timingType = null) where T : MechanicHidingMinigame
    {
        // The components are added to the prefab, not to the game that plays, so the mechanic
        // returned here and the timing passed out are only templates. Tests that need live parts
        // look them up in the copy that PlayInCloset returns. The timing type can be replaced, as
        // the table game does with TableGameTiming.
        var mechanic = Child(prefab, "Mechanic").AddComponent<T>();
        timing = (HidingGameTiming)Child(prefab, "Timing").AddComponent(timingType ?? typeof(HidingGameTiming));
        var bonnie = timing.gameObject.AddComponent<AlternatingAnimation>();
        Set(bonnie, "_leftAnimation", Child(prefab, "BonnieLeft"));
        Set(bonnie, "_rightAnimation", Child(prefab, "BonnieRight"));
        var house = prefab.AddComponent<HidingGameHousekeeping>();
        Set(house, "HideMechanic", mechanic);
        Set(house, "AnimationTiming", timing);
        // The timing component is where Bonnie's animations, the mechanic and the housekeeping
        // meet. The housekeeping points back at both the mechanic and the timing, so a game can
        // end from either side.
        Set(timing, "Animations", bonnie);
        Set(timing, "GameMechanic", mechanic);
        Set(timing, "GameController", house);
        timing.ScreenShake = Child(prefab, "Camera").AddComponent<CameraShake>();
        Set(timing, "ScreenSway", timing.ScreenShake.gameObject.AddComponent<CameraSway>());
        Set(timing, "EyeIndicator", Child(prefab, "Eyes").AddComponent<BreathingBonnieIndicator>());
        return mechanic;
    }

    // The closet's heart game: hearts come from the left 175 units out at 87.5 a second, one every 3 seconds; the
    // game starts at 10 points, is won at 18 and lost at 0. The closet hands its result to its success/failure events.
    HidingMinigame HeartGameInCloset(List<string> heard)
    {
        Night();
        var prefab = Host.Prefab("HidingMinigame");
        var game = prefab.AddComponent<HidingMinigame>();
        // Local function: adds a named child to the prefab and places it at x on the game's
        // horizontal line. The borders at -175 and 175 set how far out the hearts start, so at
        // 87.5 units a second a heart takes 2 s to reach the target at 0.
        Transform Part(string name, float x)
        {
            var part = Child(prefab, name).transform;
            part.localPosition = new Vector3(x, 0f);
            return part;
        }
        AutoSpawner Spawner(string name)
        {
            // The spawners start disabled. Each spawns its own prefab, named after it with "Heart"
            // added, so the passive and active hearts can be told apart.
            var spawner = Part(name, 0f).gameObject.AddComponent<AutoSpawner>();
            spawner.prefab = Host.Prefab(name + "Heart");
            spawner.enabled = false;
            return spawner;
        }
        Set(game, "target", Part("Target", 0f));
        Set(game, "container", Part("Container", 0f));
        Set(game, "borderLeft", Part("BorderLeft", -175f));
        Set(game, "borderRight", Part("BorderRight", 175f));
        Set(game, "heartLeft", Host.Prefab("HeartLeft"));
        Set(game, "heartRight", Host.Prefab("HeartRight"));
        Set(game, "passiveHeart", Spawner("Passive"));
        Set(game, "activeHeart", Spawner("Active"));
        game.HeartPopper = prefab.AddComponent<MixedAudioPlayer>();
        Set(game, "successScore", 18f);
        Set(game, "failScore", 0f);

        // The returned object is the live copy, so the HidingMinigame fetched from it is the one
        // that plays, not the prefab's component configured above.
        return PlayInCloset(prefab, heard, closet =>
        {
            var utility = closet.gameObject.AddComponent<HidingMinigameUtility>();
            // The closet's utility hands the game's result to these two events. That is why the
            // heart tests listen for "safe" and "found" instead of "won" and "lost".
            Set(utility, "OnSuccessEvent", Event(() => heard.Add("safe")));
            Set(utility, "OnFailureEvent", Event(() => heard.Add("found")));
            closet.OnMinigameStarted.AddListener(utility.HookListener);
        }).GetComponent<HidingMinigame>();
    }

    // A hiding spot without a game of its own plays the shared one that the game's prefab collection names.
    [Fact]
    public void ASpotWithoutAGameOfItsOwnPlaysTheSharedHidingMinigame()
    {
        Night();
        Host.AddResource("Prefabs/Hiding Minigame", Host.Prefab("Hiding Minigame"));
        // With a null prefab the closet takes the resource registered under "Prefabs/Hiding
        // Minigame". Unity's "(Clone)" suffix on the name shows that a copy of that resource is
        // what started.
        Assert.Equal("Hiding Minigame(Clone)", PlayInCloset(null, new List<string>()).name);
        AssertNoErrors();
    }

    [Fact]
    public void HeartGameStartedInTheClosetIsWonByPoppingTheHeartsOnTheTarget()
    {
        var heard = new List<string>();
        var game = HeartGameInCloset(heard);
        Assert.True(oswald.IsHidden);
        // A different name shows that the game playing is a copy, not the prefab object itself.
        Assert.NotEqual("HidingMinigame", game.name);
        // Spawned hearts are looked for as children of BorderLeft, the left side they come from.
        // Only the first child is watched for being close to the target.
        var hearts = game.transform.Find("BorderLeft");
        int pops = 0;
        // The loop is capped at 900 frames (15 s) and stops as soon as any result is heard. A tap
        // is made on every frame the lead heart is within 7 units of the target.
        for (int i = 0; i < 900 && heard.Count == 0; i++)
        {
            Host.Frame(Dt);
            if (hearts.childCount > 0 && Mathf.Abs(hearts.GetChild(0).position.x) < 7f)
            {
                pops++;
                Tap(keys["MinigameLWest"]);
            }
        }
        // Two more frames let the closet's end handling finish, so the destroyed game and the
        // saved task can be checked.
        Host.Frames(2, Dt);

        Assert.Equal(new[] { "safe" }, heard);
        // The check runs every frame and a heart moves about 1.46 units a frame, so a heart stays
        // inside the 7-unit window for several frames. Exactly two pops therefore means each tap
        // takes its heart out of BorderLeft's children. The score goes 10 + 4 = 14, then 14 + 4 =
        // 18, which is the winning score.
        Assert.Equal(2, pops);
        // Unity's overloaded == makes a destroyed object compare equal to null, so this shows the
        // won game has been taken away.
        Assert.True(game == null);
        Assert.True(oswald.IsHidden);
        // A win records the night's hiding event as a completed task, which the lost game below
        // does not.
        Assert.Contains("OSH_Night1_Event_HidingMinigame", GameSave.Current.TasksCompleted);
        AssertNoExceptions();
    }

    // The heartbeat game is won once when its time runs out; lost without a canvas, it still reports the loss.
    [Fact]
    public void HeartbeatGameIsWonOnceWhenItsTimeRunsOutAndLostEvenWithoutACanvas()
    {
        Night();
        var lost = new GameObject("V2").AddComponent<HidingV2Script>();
        int fails = 0;
        lost.OnMinigameFailed.AddListener(() => fails++);
        // The failure is called directly on a bare game with no canvas or other parts. It must
        // still fire OnMinigameFailed once and record the minigame's event identifier as
        // completed.
        lost.MinigameFailure();
        Assert.Equal(1, fails);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);

        // The failed game is removed and a frame passes before the next one is made, so the two
        // games never exist at the same time.
        Object.Destroy(lost.gameObject);
        Host.Frame(Dt);

        var game = new GameObject("V2").AddComponent<HidingV2Script>();
        game.Duration = new LazyMagic.LazyClasses.Timer(0.5f, 1);
        int wins = 0;
        game.OnMinigameWin.AddListener(() => wins++);
        // Sixty frames make a whole second of play, which is well past the timer's run-out. wins
        // being 1 shows the win fires only once even though frames keep coming after the timer
        // ends.
        Host.Frames(60, Dt);
        Assert.Equal(1, wins);
        AssertNoErrors();
    }

    [Fact]
    public void HeartGameIsLostFiveSecondsAfterMissedHeartsBringTheScoreToZero()
    {
        var heard = new List<string>();
        HeartGameInCloset(heard);
        float start = Time.time;
        var beats = new List<string>();
        // Waits at most 30 s of game time for the closet's result, without any taps, so every
        // heart goes by missed.
        while (heard.Count == 0 && Time.time < start + 30f)
        {
            Host.Frame(Dt);
            string beat = AudioManager.Instance.ChaseMusic;
            // A beat is recorded only when the chase music's name changes and some AudioSource is
            // really playing a clip of that name. Repeated frames and music that is named but
            // silent leave the list unchanged.
            if (beats.LastOrDefault() != beat && Object.FindObjectsOfType<AudioSource>().Any(source => source.isPlaying && source.clip.name == beat))
                beats.Add(beat);
        }

        // Two hearts go past at 6.6 and 9.6 seconds (10 - 6 - 6 points): the game ends 5 seconds after. Oswald's
        // heartbeat, played as the chase music from the sound database, goes from calm to fast as the score falls.
        Assert.Equal(new[] { "found" }, heard);
        Assert.Equal(new[] { "Heartbeat (Calm)", "Heartbeat (Fast)" }, beats);
        // The second miss at 9.6 s takes the score to zero, and the game ends 5 s later at about
        // 14.6 s. The 14.5 to 14.7 window allows for frame steps of Dt.
        Assert.InRange(Time.time - start, 14.5f, 14.7f);
        // A loss still marks the event as completed but not the task, which is the opposite of the
        // win test's TasksCompleted check.
        Assert.DoesNotContain("OSH_Night1_Event_HidingMinigame", GameSave.Current.TasksCompleted);
        Assert.Contains("OSH_Night1_Event_HidingMinigame", GameSave.Current.EventsCompleted);
        AssertNoExceptions();
    }

    [Fact]
    public void HeartGameScoresAPopByHowNearTheTargetTheHeartIs()
    {
        var heard = new List<string>();
        var game = HeartGameInCloset(heard);
        var hearts = game.transform.Find("BorderLeft");
        var scores = new List<float>();
        // Distances from the target at which each pop is made. The next threshold is used only
        // after the previous pop has been scored, so each heart gets one tap at the first frame it
        // comes within range.
        float[] popAt = { 150f, 60f, 25f, 5f };
        for (int i = 0; i < 900 && scores.Count < popAt.Length; i++)
        {
            Host.Frame(Dt);
            if (hearts.childCount > 0 && Mathf.Abs(hearts.GetChild(0).position.x) <= popAt[scores.Count])
            {
                Tap(keys["MinigameLWest"]);
                // The score is read right after the tap, so each entry shows the total with that
                // pop's change already applied.
                scores.Add((float)Get(game, "currentScore"));
            }
        }

        // Far off -6, within 90 units -3, within 40 +1, within 14 +4, from 10 points.
        Assert.Equal(new[] { 4f, 1f, 2f, 6f }, scores);
        // Four pops end at 6 points, which is neither 18 nor 0, and no heart is missed while they
        // happen, so no result has been heard yet.
        Assert.Empty(heard);
        AssertNoExceptions();
    }

    // The table game: Oswald, under a table with his flashlight, blinds Bonnie when she peeks under it (she always
    // does, at a random moment, and he has 0.3 seconds); flashing the light any earlier gives him away.
    TableReactionHidingMinigame TableGame(List<string> heard)
    {
        Night();
        // A flashlight with a full battery must be owned before the game starts, because the game
        // is won or lost by flashing it.
        GameSave.Current.AddOwnedAmount("Flashlight", 1);
        GameSave.Current.EventsCompleted.Add("TableReactionBeatenOnce");
        GameSave.Current.Battery = 100f;
        var prefab = Host.Prefab("TableGame");
        var table = HidingGame<TableReactionHidingMinigame>(prefab, out var timing, typeof(TableGameTiming));
        var sound = prefab.AddComponent<MixedAudioPlayer>();
        // All five sound slots share one player, since the tests check what happens in the game,
        // not which sound plays.
        foreach (string sfx in new[] { "KillSfx", "PeekSFX", "FlashlightSFX", "SuccessSFX", "ReloadSfx" })
            Set(table, sfx, sound);
        foreach (string animator in new[] { "PeekAnimator", "FlashlightAnimator", "NoBatteryUI" })
            Set(table, animator, Child(prefab, animator).AddComponent<Animator>());
        Set(table, "AnimationsToFlip", Child(prefab, "Flip"));
        Set(table, "MinigamePressIcon", Child(prefab, "PressIcon"));
        Set(table, "TimingControl", timing);
        // A peek probability of 1 makes Bonnie always peek, so WaitForPeek always finds her
        // peeking.
        Set(table, "PeekProbability", 1f);
        var tutorial = UI(prefab, "Tutorial").AddComponent<HidingTutorialEffect>();
        Set(tutorial, "Rect", tutorial.transform);
        Set(table, "TutorialEffect", tutorial);
        var reload = prefab.AddComponent<MinigameFlashlightReload>();
        Set(reload, "FillBar", UI(prefab, "Fill").AddComponent<UnityEngine.UI.Image>());
        Set(reload, "ReloadUi", Child(prefab, "ReloadUi"));
        Set(table, "FlashlightReload", reload);
        // With immediateWinning set on the timing, blinding Bonnie ends the table game at once.
        // That is why the win test needs no OnAnimationEnd call, unlike the other games.
        Set(timing, "immediateWinning", true);

        // The table mechanic is taken from the live copy's children, because the one configured
        // above belongs to the prefab.
        return PlayInCloset(prefab, heard).GetComponentInChildren<TableReactionHidingMinigame>();
    }

    static void WaitForPeek(TableReactionHidingMinigame table)
    {
        var peek = (Animator)Get(table, "PeekAnimator");
        // Runs frames until the peek animator enters its "Peek" state, up to 600 frames (10 s). If
        // she never peeks it returns anyway, and the assertions that follow fail.
        for (int i = 0; i < 600 && !peek.GetCurrentAnimatorStateInfo(0).IsName("Peek"); i++)
            Host.Frame(Dt);
    }

    [Fact]
    public void TableGameIsWonByFlashingBonnieAsShePeeks()
    {
        var heard = new List<string>();
        var table = TableGame(heard);
        WaitForPeek(table);
        // The flash comes on the first frame Bonnie is seen peeking, which is inside the 0.3 s
        // window.
        Tap(flashlight);
        Host.Frames(60, Dt);

        Assert.Equal(new[] { "won" }, heard);
        Assert.True(table.HasSuccessfullyBlinded);
        Assert.True(((Animator)Get(table, "PeekAnimator")).GetCurrentAnimatorStateInfo(0).IsName("Blind"));
        AssertNoErrors();
    }

    [Fact]
    public void TableGameIsLostByFlashingTooLateOrBeforeBonniePeeksAndBonnieCatchesOswald()
    {
        var heard = new List<string>();
        var table = TableGame(heard);
        WaitForPeek(table);
        // Twenty frames are about 0.33 s, just past the 0.3 s window, so this flash comes too
        // late.
        Host.Frames(20, Dt);
        Tap(flashlight);
        Host.Frames(60, Dt);
        Assert.Equal(new[] { "lost" }, heard);
        Assert.False(table.HasSuccessfullyBlinded);

        table = Again(heard).GetComponentInChildren<TableReactionHidingMinigame>();
        // Five frames after restarting is long before the random peek, so this flash is the early
        // mistake.
        Host.Frames(5, Dt);
        Tap(flashlight);
        // Three hundred frames (5 s) give the loss time to go on to Bonnie catching Oswald and the
        // game-over scene loading.
        Host.Frames(300, Dt);

        Assert.Equal(new[] { "lost", "lost" }, heard);
        Assert.True(table.PlayerMadeMistake);
        Assert.True(GameManager.IsOswaldCaptured);
        Assert.Equal("ScreenGameOver", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        AssertNoErrors();
    }

    // The wardrobe game: Bonnie walks past after 2 seconds and shines her light into one side of the wardrobe;
    // Oswald leans to the other side (the camera moves there in a quarter second) or is seen after 0.15 seconds.
    WardrobeHidingMinigame WardrobeGame(List<string> heard, out HidingGameTiming timing)
    {
        Night();
        var prefab = Host.Prefab("WardrobeGame");
        var wardrobe = HidingGame<WardrobeHidingMinigame>(prefab, out timing);
        var camera = Child(prefab, "CameraHolder");
        var animator = camera.AddComponent<Animator>();
        // The camera's animator has only a 0.25 s "Center" clip, which is the time the camera
        // takes to move to the side Oswald leans to.
        animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Center", length = 0.25f } } };
        Set(wardrobe, "CameraAnimator", animator);
        Set(wardrobe, "CameraHolder", camera);
        foreach (string part in new[] { "LeftButton", "RightButton", "Light" })
            Set(wardrobe, part, Child(prefab, part).AddComponent<Animator>());
        // The live timing comes from the played copy. The wardrobe mechanic is a sibling under the
        // same parent, so it is found from the timing's parent.
        timing = PlayInCloset(prefab, heard).GetComponentInChildren<HidingGameTiming>();
        return timing.transform.parent.GetComponentInChildren<WardrobeHidingMinigame>();
    }

    [Fact]
    public void WardrobeGameIsWonByLeaningAwayFromTheSideBonnieLooksInto()
    {
        var heard = new List<string>();
        var wardrobe = WardrobeGame(heard, out var timing);
        // 125 frames is about 2.08 s, just past the 2 s after which Bonnie walks by, so she is on
        // screen.
        Host.Frames(125, Dt);
        Assert.True(timing.IsBonnieOnScreen);
        Vector3 at = oswald.Position;
        wardrobe.OnBonnieFaceLeft();
        // Bonnie faces left, so Oswald leans right and is held there for 30 frames (0.5 s), longer
        // than the 0.25 s camera move, before she looks.
        InputHost.Press(move, new Vector2(1f, 0f));
        Host.Frames(30, Dt);
        wardrobe.OnBonnieLookLeft();
        Host.Frames(60, Dt);
        wardrobe.OnBonnieStopLooking();
        InputHost.Release(move);
        Host.Frames(30, Dt);
        // Ending Bonnie's animation by hand lets the housekeeping hand on the win. The 70 frames
        // after it give the end handling time to run.
        timing.OnAnimationEnd();
        Host.Frames(70, Dt);

        Assert.Equal(new[] { "won" }, heard);
        Assert.False(wardrobe.HasFailed);
        Assert.Equal(0f, (float)Get(wardrobe, "exposedSeconds"));
        // Leaning moves only the view, so Oswald's world position stays where he hid.
        Assert.Equal(at, oswald.Position);
        AssertNoErrors();
    }

    [Fact]
    public void WardrobeGameIsLostByLeaningIntoBonniesLight()
    {
        var heard = new List<string>();
        var wardrobe = WardrobeGame(heard, out var timing);
        Host.Frames(125, Dt);
        // Leaning left toward the light Bonnie is about to shine into the left side is the losing
        // move.
        InputHost.Press(move, new Vector2(-1f, 0f));
        Host.Frames(30, Dt);
        wardrobe.OnBonnieLookLeft();
        Host.Frames(8, Dt);
        // Eight frames are about 0.133 s in the light, which is still under the 0.15 s limit.
        Assert.False(wardrobe.HasFailed);
        Host.Frames(2, Dt);
        // Two more frames make 10, about 0.167 s, which is past 0.15 s, so he has been seen.
        Assert.True(wardrobe.HasFailed);
        Host.Frames(40, Dt);

        Assert.Equal(new[] { "lost" }, heard);
        AssertNoErrors();
    }

    // The breathing game: Bonnie looks into the hiding place after 2 seconds; Oswald holds his breath while she
    // looks (breathing for a second gives him away) but can hold it only 5.5 seconds before he gasps.
    BreathGameMechanics BreathingGame(List<string> heard, out HidingGameTiming timing)
    {
        Night();
        var prefab = Host.Prefab("BreathingGame");
        // The mechanic and timing returned by HidingGame belong to the prefab and are discarded.
        // The live ones are read from the played copy.
        HidingGame<BreathGameMechanics>(prefab, out _);
        timing = PlayInCloset(prefab, heard).GetComponentInChildren<HidingGameTiming>();
        // The builder already waits 125 frames (about 2.08 s), so Bonnie has arrived when a
        // breathing test begins.
        Host.Frames(125, Dt);
        return timing.transform.parent.GetComponentInChildren<BreathGameMechanics>();
    }

    [Fact]
    public void BreathingGameIsWonByHoldingTheBreathWhileBonnieLooks()
    {
        var heard = new List<string>();
        var breathing = BreathingGame(heard, out var timing);
        breathing.OnBonniePrepareLook();
        InputHost.Press(keys["HoldBreath"]);
        // He starts holding 40 frames before Bonnie's look. The 180-frame look that follows makes
        // 220 frames, about 3.7 s in all, under the 5.5 s he can hold.
        Host.Frames(40, Dt);
        Assert.True(BreathingSystem.Instance.isHoldingBreath);
        breathing.OnBonnieBeginLook();
        Host.Frames(180, Dt);
        breathing.OnBonnieEndLook();
        InputHost.Release(keys["HoldBreath"]);
        Host.Frames(40, Dt);
        Assert.False(BreathingSystem.Instance.isHoldingBreath);
        timing.OnAnimationEnd();
        Host.Frames(70, Dt);

        Assert.Equal(new[] { "won" }, heard);
        AssertNoErrors();
    }

    // A hiding game without a mechanic of its own is won once Bonnie has passed by.
    [Fact]
    public void HidingGameWithoutAMechanicIsWonOnceBonnieHasPassed()
    {
        var heard = new List<string>();
        Night();
        var prefab = Host.Prefab("BreathingGame");
        HidingGame<BreathGameMechanics>(prefab, out var template);
        // The mechanic is taken off the prefab's timing before the copy is made, so the played
        // game's timing has none.
        Set(template, "GameMechanic", null);
        var timing = PlayInCloset(prefab, heard).GetComponentInChildren<HidingGameTiming>();
        Host.Frames(125, Dt);
        Assert.True(timing.IsBonnieOnScreen);
        timing.OnAnimationEnd();
        Host.Frames(70, Dt);

        Assert.Equal(new[] { "won" }, heard);
        AssertNoErrors();
    }

    [Fact]
    public void BreathingGameIsLostByBreathingWhileBonnieLooksOrByHoldingTheBreathUntilOswaldGasps()
    {
        var heard = new List<string>();
        var breathing = BreathingGame(heard, out _);
        breathing.OnBonnieBeginLook();
        // Without holding his breath, 58 frames (about 0.97 s) are still under the one second of
        // breathing that gives him away.
        Host.Frames(58, Dt);
        Assert.False(breathing.HasFailed);
        // Three more frames make 61, about 1.02 s, which is past one second, so the game has
        // failed.
        Host.Frames(3, Dt);
        Assert.True(breathing.HasFailed);
        Host.Frames(40, Dt);
        Assert.Equal(new[] { "lost" }, heard);

        breathing = Again(heard).GetComponentInChildren<BreathGameMechanics>();
        Host.Frames(125, Dt);
        InputHost.Press(keys["HoldBreath"]);
        // Holding from Bonnie's arrival, 355 frames (about 5.92 s) have not made him gasp yet. The
        // next 5 frames, which reach 6 s, do.
        Host.Frames(355, Dt);
        Assert.False(BreathingSystem.Instance.isGasping);
        Host.Frames(5, Dt);
        Assert.True(BreathingSystem.Instance.isGasping);
        Host.Frames(40, Dt);
        Assert.True(breathing.HasFailed);
        Assert.Equal(new[] { "lost", "lost" }, heard);
        AssertNoErrors();
    }

    // A quick-time prompt: the button's icon, the fail shake and the press animation on a canvas group.
    MinigameQTE Qte(GameObject prefab, string name)
    {
        // The prompt and its icon are UI objects. The icon's glyph component points at the base
        // test's input actions.
        var go = UI(prefab, name);
        var qte = go.AddComponent<MinigameQTE>();
        var icon = UI(go, "Icon");
        var image = icon.AddComponent<UnityEngine.UI.Image>();
        Set(qte, "IconSetter", Set(icon.AddComponent<ConvertUISpriteImageScript>(), "AssetReference", actions));
        var shake = go.AddComponent<ButtonFailShake>();
        shake.MyTransform = (RectTransform)go.transform;
        Set(qte, "FailFeedback", shake);
        var press = go.AddComponent<UIButtonMashAnimation>();
        Set(press, "rectTransform", go.transform);
        Set(press, "graphic", image);
        Set(qte, "PressAnimation", press);
        Set(qte, "CanvasGroup", go.AddComponent<CanvasGroup>());
        return qte;
    }

    /// <summary>
    /// Sets the prompt list on a MinigameQteManager added to a "QTEs" child and returns it, so a
    /// builder can wire the manager in one call.
    /// </summary>
    static MinigameQteManager Qtes(GameObject prefab, params MinigameQTE[] qtes)
        => Set(Child(prefab, "QTEs").AddComponent<MinigameQteManager>(), "QTEs", qtes);

    // Presses the button of each prompt that waits for its own; how many were pressed.
    int AnswerPrompts(GameObject game)
    {
        int pressed = 0;
        foreach (var qte in game.GetComponentsInChildren<MinigameQTE>())
            if (qte.CurrentState == MinigameQTE.State.WAITING)
            {
                pressed++;
                // The key is found by the prompt's TargetInput enum name, so it must be one of the
                // key names listed in MoreKeys.
                Tap(keys[Get(qte, "TargetInput").ToString()]);
            }
        return pressed;
    }

    // The spider game: two spiders drop from the ceiling, one on each side, a random 0.25 to 2 seconds apart; each
    // dangles 2.5 seconds, then falls 5 units a second, and Oswald screams if one falls 8.56 units. Each has its
    // button; a wrong press makes the dangling spiders drop at once and fall faster.
    GameObject SpiderGame(List<string> heard)
    {
        Night();
        var prefab = Host.Prefab("SpiderGame");
        var game = HidingGame<SpiderHidingMinigame>(prefab, out _);
        Set(game, "OswaldReactSfx", prefab.AddComponent<MixedAudioPlayer>());
        var swatter = Child(prefab, "Swatter").AddComponent<SpiderSwatter>();
        Set(swatter, "LeftAnimator", Child(prefab, "LeftHand").AddComponent<Animator>());
        Set(swatter, "RightAnimator", Child(prefab, "RightHand").AddComponent<Animator>());
        var spiders = new List<FallingSpider>();
        var qtes = new List<MinigameQTE>();
        // Each spider is paired with a side and a button: the left spider with MinigameRWest and
        // the right one with MinigameREast.
        foreach (var (side, key) in new[] { ("Left", GameInput.KeyMap.MinigameRWest), ("Right", GameInput.KeyMap.MinigameREast) })
        {
            var go = Child(prefab, side + "Spider");
            // The spider object stays inactive while its parts are attached, and it is still
            // inactive in the prefab.
            go.SetActive(false);
            var spider = go.AddComponent<FallingSpider>();
            var body = Child(go, "Body");
            var animation = go.AddComponent<SpiderAnimationManager>();
            Set(animation, "Animator", go.AddComponent<Animator>());
            Set(animation, "Spider", body);
            Set(animation, "Web", Child(go, "Web"));
            var death = Child(go, "Death").AddComponent<SpiderDeathAnimation>();
            Set(death, "Line", death.gameObject.AddComponent<LineRenderer>());
            Set(death, "DyingSpider", Child(go, "Dying"));
            Set(death, "LivingSpider", body);
            Set(animation, "DeathAnimation", death);
            spider.Graphic = body;
            spider.Manager = game;
            spider.AnimationManager = animation;
            spider.Swatter = swatter;
            spider.TargetGameInput = key;
            Set(spider, "isLeft", side == "Left");
            spider.QTE = Qte(prefab, side + "Prompt");
            // canMisinput lets a prompt register wrong buttons, and hideOnFail false keeps it on
            // screen after a wrong press. The manager's failure event then calls the game's
            // PlayerMistake.
            Set(spider.QTE, "canMisinput", true);
            Set(spider.QTE, "hideOnFail", false);
            ((UnityEvent)Get(spider.QTE, "OnSuccess")).AddListener(spider.SucceededQTE);
            spiders.Add(spider);
            qtes.Add(spider.QTE);
        }
        game.Spiders = spiders.ToArray();
        var manager = Qtes(prefab, qtes.ToArray());
        manager.OnFailedUnityEvent.AddListener(game.PlayerMistake);
        Set(game, "QTEcontroller", manager);
        return PlayInCloset(prefab, heard);
    }

    [Fact]
    public void SpiderGameIsWonBySwattingEachSpiderWithItsButtonBeforeItFalls()
    {
        var heard = new List<string>();
        var game = SpiderGame(heard);
        // Passing true to GetComponentsInChildren also finds spiders that are still inactive.
        var spiders = game.GetComponentsInChildren<FallingSpider>(true);
        // Frames run until every spider has finished its win, or for up to 300 frames (5 s). A
        // spider dangles 2.5 s and then falls for 8.56 / 5 = 1.712 s, so the cap is longer than
        // the 4.2 s it has, and every waiting prompt is answered each frame.
        for (int i = 0; i < 300 && !System.Array.TrueForAll(spiders, s => s.WinComplete); i++)
        {
            Host.Frame(Dt);
            AnswerPrompts(game);
        }
        Assert.True(game.GetComponentInChildren<HidingGameTiming>().IsBonnieOnScreen);
        game.GetComponentInChildren<HidingGameTiming>().OnAnimationEnd();
        Host.Frames(70, Dt);

        Assert.Equal(new[] { "won" }, heard);
        Assert.True(game.GetComponentInChildren<SpiderHidingMinigame>().HasWon);
        // Each swatted spider has its body graphic turned off.
        Assert.All(spiders, s => Assert.False(s.Graphic.activeSelf));
        AssertNoErrors();
    }

    [Fact]
    public void SpiderGameIsLostWhenASpiderFallsSoonerAfterAWrongButton()
    {
        var heard = new List<string>();
        var game = SpiderGame(heard);
        var spiders = game.GetComponentsInChildren<FallingSpider>(true);
        while (!System.Array.Exists(spiders, s => s.QTE.CurrentState == MinigameQTE.State.WAITING))
            Host.Frame(Dt);
        float start = Time.time;
        // MinigameRNorth belongs to neither spider, so this tap is the wrong press. It drops the
        // dangling spiders at once and makes them fall faster.
        Tap(keys["MinigameRNorth"]);
        while (heard.Count == 0 && Time.time < start + 10f)
            Host.Frame(Dt);

        Assert.Equal(new[] { "lost" }, heard);
        // Without the wrong press a spider would scream about 4.2 s after dropping. The loss
        // within 1.3 to 2 s shows that the faster fall took over.
        Assert.InRange(Time.time - start, 1.3f, 2f);
        Assert.Contains(spiders, s => s.hasLost);
        AssertNoErrors();
    }

    // The bed game: two toys roll under the bed, half a second to a second apart, each in a free lane; each takes 2
    // seconds to roll by and Oswald catches it with its button from 15% of the way; one missed toy gives him away.
    GameObject BedGame(List<string> heard)
    {
        Night();
        var prefab = Host.Prefab("BedGame");
        var game = HidingGame<BedGameMechanics>(prefab, out _);
        var toys = new[]
        {
            new BedGameMechanics.Toy { name = "Car", entranceAnimation = "Roll", animationName = "Caught", Input = GameInput.KeyMap.MinigameRWest, time = 2f },
            new BedGameMechanics.Toy { name = "Mouse", entranceAnimation = "Roll", animationName = "Caught", Input = GameInput.KeyMap.MinigameREast, time = 2f },
        };
        Set(game, "RollableToys", toys);
        // Both toy lists share the same two toys, which use the two buttons the prompts wait for.
        Set(game, "RollableBalls", toys);
        Set(game, "IterationRange", new IntRange(2, 3));
        Set(game, "RepeatDelay", new FloatRange(0.5f, 1f));
        game.SuccessSFX = prefab.AddComponent<MixedAudioPlayer>();
        var graphics = Child(prefab, "Toys").AddComponent<DualToyAnimations>();
        foreach (string side in new[] { "Left", "Right" })
        {
            var lane = Child(prefab, side + "Lane").AddComponent<ToyRollGraphics>();
            var toy = Child(lane.gameObject, "Toy");
            Set(lane, "bedGameMechanicsScript", game);
            // The two lanes roll toward opposite ends, x = 3 on the left lane and x = -3 on the
            // right one.
            Set(lane, "endPosition", new Vector2(side == "Left" ? 3f : -3f, 0f));
            Set(lane, "movingObject", toy);
            Set(lane, "Renderer", toy.AddComponent<SpriteRenderer>());
            Set(lane, "ToyAnimator", toy.AddComponent<Animator>());
            Set(lane, "HandAnimator", Child(lane.gameObject, "Hand").AddComponent<Animator>());
            Set(graphics, side + "Graphics", lane);
        }
        Set(game, "Graphics", graphics);
        Set(game, "QteManager", Qtes(prefab, Qte(prefab, "LeftPrompt"), Qte(prefab, "RightPrompt")));
        return PlayInCloset(prefab, heard);
    }

    [Fact]
    public void BedGameIsWonByCatchingEachRollingToyWithItsButton()
    {
        var heard = new List<string>();
        var game = BedGame(heard);
        var bed = game.GetComponentInChildren<BedGameMechanics>();
        int caught = 0;
        // Every waiting prompt is answered each frame until the mechanic reports a win, for up to
        // 600 frames (10 s). caught adds up how many buttons were pressed.
        for (int i = 0; i < 600 && !bed.HasWon; i++)
        {
            Host.Frame(Dt);
            caught += AnswerPrompts(game);
        }
        // A caught toy does not end the game by itself. Bonnie's animation still has to end before
        // the housekeeping reports the win.
        game.GetComponentInChildren<HidingGameTiming>().OnAnimationEnd();
        Host.Frames(70, Dt);

        Assert.Equal(2, caught);
        Assert.Equal(new[] { "won" }, heard);
        AssertNoErrors();
    }

    [Fact]
    public void BedGameIsLostWhenAToyRollsByUncaught()
    {
        var heard = new List<string>();
        var game = BedGame(heard);
        // Passing true finds the prompts even while they are hidden. The wait ends when one starts
        // waiting, and nothing is pressed after that.
        var prompts = game.GetComponentsInChildren<MinigameQTE>(true);
        while (!System.Array.Exists(prompts, q => q.CurrentState == MinigameQTE.State.WAITING))
            Host.Frame(Dt);
        float start = Time.time;
        while (heard.Count == 0 && Time.time < start + 10f)
            Host.Frame(Dt);

        Assert.Equal(new[] { "lost" }, heard);
        // A prompt opens at 15% of a toy's 2 s roll, which is 0.3 s in, leaving 1.7 s until the
        // toy has rolled by uncaught. The window of 1.6 to 2.2 s is set around that.
        Assert.InRange(Time.time - start, 1.6f, 2.2f);
        Assert.True(game.GetComponentInChildren<BedGameMechanics>().HasFailed);
        AssertNoErrors();
    }

    /// <summary>
    /// False unless a test sets it, so only the vent test furnishes rooms with vents. The test sets
    /// it before Night builds the rooms.
    /// </summary>
    bool withVents;

    // A vent in each room, near Oswald's spawn point, leads to the other room: he hides in it behind its cover and
    // the light button sends him through; he crawls out of the other room's vent once its exit animation is over.
    protected override void Furnish(Room room, string other)
    {
        // Called with each room and the name of the other room. Without the flag, rooms get no
        // vent.
        if (!withVents) return;
        var spot = BuildCloset(Child(room.gameObject, "Vent"));
        spot.transform.position = new Vector3(-0.3f, 0f, 0.5f);
        spot.SpecialAnimationType = InteractableHidingSpot.SpecialAnimType.EnterExit;
        // The vent is built like the closet, with enter and exit animations, so hiding in it plays
        // those.
        spot.EnterAnimString = spot.ExitAnimString = "closet_doors";
        var passage = Child(spot.gameObject, "Passage").AddComponent<VentInteractable>();
        var crawl = passage.gameObject.AddComponent<VFXPlayer>();
        Set(crawl, "actions", new List<CustomAnimator.AnimationAction> { Action("vent_in", 3, false), Action("vent_out", 3, false) });
        // When "vent_out" finishes, the spot's UnhideCall runs. That is what takes Oswald out of
        // hiding in the room he arrives in.
        crawl.onSpecificActionOver["vent_out"] = Event(spot.UnhideCall);
        Set(passage, "customAnimator", crawl);
        passage.EnterAnim = "vent_in";
        passage.ExitAnim = "vent_out";
        passage.ConnectedRoom = other;
        passage.startAndEndPoint = Child(passage.gameObject, "Start").transform;
        // Oswald's arrival point, (-0.3, 0, 0.6). The vent test checks that he stands exactly here
        // after coming out.
        passage.startAndEndPoint.position = new Vector3(-0.3f, 0f, 0.6f);
        // DontTeleportPlayer is set, and the interaction fades to the other room's scene, named
        // "OSH_" plus the room.
        passage.DontTeleportPlayer = true;
        passage.GetInteractions.Add(new Interaction { FadeToScene = "OSH_" + other });
        passage.OnExitVent.AddListener(passage.Exit);
        var managed = spot.GetComponent<ManagedInteractable>();
        Set(managed, "_TraversalHidingSpot", passage);
        // Asking the managed spot to traverse makes the passage start EnterVent. When the
        // passage's exit event fires, Exit runs.
        managed.traverseVent.AddListener(passage.EnterVent);
        Set(room, "m_ventsContainer", spot.gameObject);
    }

    [Fact]
    public void VentTakesOswaldFromHisHidingPlaceToTheOtherRoomsVentWhereHeComesOut()
    {
        withVents = true;
        Night();
        InputHost.Press(move, new Vector2(-1f, 0f));
        // Fifteen frames of 0.02 s (0.3 s) of walking left bring Oswald near the vent at x = -0.3,
        // so interacting hides him in it.
        Host.Frames(15, 0.02f);
        InputHost.Release(move);
        Host.Frames(2, 0.02f);
        Tap(interact);
        Host.Frames(10, 0.02f);
        Assert.True(oswald.IsHidden);
        Assert.Equal("Vent", oswald.HidingSpot.name);
        Tap(flashlight);
        Host.Frames(30, 0.1f);
        // After the first flashlight tap and 3 s (30 frames of 0.1 s), he is still in the kitchen.
        // The move to the hallway is checked only after the second tap.
        Assert.Equal("Kitchen", LocationManager.Instance.CurrentRoomName);
        Tap(flashlight);
        Host.Frames(60, 0.1f);

        Assert.Equal("Hallway", LocationManager.Instance.CurrentRoomName);
        Assert.Equal(new Vector3(-0.3f, 0f, 0.6f), oswald.Position);
        Assert.False(oswald.IsHiding);
        InputHost.Press(move, new Vector2(1f, 0f));
        Host.Frames(10, 0.02f);
        // Walking right for 0.2 s takes him past x = -0.2, which shows he is free to move again
        // after coming out.
        Assert.True(oswald.Position.x > -0.2f);
        AssertNoErrors();
    }

    // The hold skill check: Oswald holds its first button while the ring shrinks (4 seconds), then taps the second;
    // any other press fails it, and so does the end of its 8 seconds. The scene's input events feed it.
    [Fact]
    public void SkillcheckIsPassedByHoldingUntilTheRingHasShrunkThenTappingAndFailedByTappingEarlyOrTooLate()
    {
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = asset.AddActionMap("Player");
        map.AddAction("Move", InputActionType.Value);
        InputAction hold = map.AddAction("MinigameRWest"), press = map.AddAction("MinigameREast");
        // The actions are enabled before any callbacks are attached. InputHost then acts on these
        // actions directly.
        asset.Enable();
        var go = new GameObject("Skillcheck", typeof(RectTransform));
        // The object stays inactive while it is built. In Unity, Awake and OnEnable of components
        // added to an inactive object wait until it is activated, so they run with every field
        // already set.
        go.SetActive(false);
        var check = go.AddComponent<SkillcheckQTE>();
        Set(check, "firstButtonOptions", new[] { GameInput.KeyMap.MinigameRWest });
        Set(check, "secondButtonOption", GameInput.KeyMap.MinigameREast);
        Set(check, "RingTransform", UI(go, "Ring").transform);
        Set(check, "RingImage", go.AddComponent<UnityEngine.UI.Image>());
        foreach (string button in new[] { "FirstButton", "SecondButton" })
        {
            var icon = UI(go, button);
            icon.AddComponent<UnityEngine.UI.Image>();
            Set(check, button, Set(icon.AddComponent<ConvertUISpriteImageScript>(), "AssetReference", asset));
        }
        foreach (string name in new[] { "ButtonShake", "TimingShake", "CircleShake", "SecondButtonShake" })
        {
            var shake = UI(go, name).AddComponent<ButtonFailShake>();
            shake.MyTransform = (RectTransform)shake.transform;
            Set(check, name, shake);
        }
        foreach (string animation in new[] { "ButtonPressAnimation", "SecondButtonPressAnimation" })
        {
            var pulse = UI(go, animation).AddComponent<UIButtonMashAnimation>();
            Set(pulse, "rectTransform", pulse.transform);
            Set(pulse, "graphic", pulse.gameObject.AddComponent<UnityEngine.UI.Image>());
            Set(check, animation, pulse);
        }
        Set(check, "entireGraphic", go.AddComponent<CanvasGroup>());
        Set(check, "SecondQTE", UI(go, "Second"));
        var effect = UI(go, "Hold").AddComponent<HoldEffectQTE>();
        effect.image = effect.gameObject.AddComponent<UnityEngine.UI.Image>();
        Set(check, "HoldEffect", effect);
        var results = new List<string>();
        ((UnityEvent)Get(check, "OnSuccess")).AddListener(() => results.Add("passed"));
        ((UnityEvent)Get(check, "OnFail")).AddListener(() => results.Add("failed"));
        foreach (var action in new[] { hold, press })
        {
            // started, performed and canceled all go to the same handler, so it sees the button go
            // down, fire and come back up.
            action.started += check.OnInput;
            action.performed += check.OnInput;
            action.canceled += check.OnInput;
        }
        go.SetActive(true);

        check.Begin(1f);
        InputHost.Press(hold);
        // 245 frames are about 4.08 s, just past the ring's 4 s shrink. Tapping the second button
        // then passes.
        Host.Frames(245, Dt);
        Tap(press);
        InputHost.Release(hold);
        Assert.Equal(new[] { "passed" }, results);

        check.Begin(1f);
        InputHost.Press(hold);
        // 200 frames are about 3.33 s, which is before the ring has shrunk, so the tap fails.
        Host.Frames(200, Dt);
        Tap(press);
        InputHost.Release(hold);
        Assert.Equal(new[] { "passed", "failed" }, results);

        check.Begin(1f);
        // Without any press, 475 frames (about 7.92 s) stay inside the 8 s limit, and 10 more
        // frames (about 8.08 s) pass it and fail.
        Host.Frames(475, Dt);
        Assert.Equal(new[] { "passed", "failed" }, results);
        Host.Frames(10, Dt);
        Assert.Equal(new[] { "passed", "failed", "failed" }, results);
        AssertNoErrors();
    }

    // The hold prompt: its button's glyph comes from the input icons for the device in use; holding that button
    // fills the bar over a second and passes it, letting go early empties the bar, and any other button is wrong.
    [Fact]
    public void HoldPromptShowsItsKeyAndPassesOnceHeldForItsTimeWhileOtherButtonsAreWrong()
    {
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = asset.AddActionMap("Player");
        InputAction hold = map.AddAction("MinigameRSouth"), other = map.AddAction("MinigameRNorth");
        // The hold button is bound to the keyboard's space key in the KeyboardMouse group. That
        // binding is where the glyph takes its sprite from.
        hold.AddBinding("<Keyboard>/space", groups: "KeyboardMouse");
        asset.Enable();
        var go = new GameObject("HoldQTE", typeof(RectTransform));
        go.SetActive(false);
        var qte = go.AddComponent<HoldQTE>();
        qte.InputActions = asset;
        qte.TargetGameInput = GameInput.KeyMap.MinigameRSouth;
        var icon = UI(go, "Button").AddComponent<UnityEngine.UI.Image>();
        var glyph = icon.gameObject.AddComponent<ConvertUISpriteImageScript>();
        Set(Set(glyph, "AssetReference", asset), "TargetGameInput", GameInput.KeyMap.MinigameRSouth);
        Set(qte, "Button", glyph);
        qte.Graphic = UI(go, "Graphic");
        qte.ProgressBar = UI(go, "Bar").AddComponent<UnityEngine.UI.Image>();
        qte.buttonImage = icon;
        qte.OnSuccess = new UnityEvent();
        int passed = 0, wrong = 0;
        qte.OnSuccess.AddListener(() => passed++);
        // The controller handles input for its prompts. A press that matches none of their buttons
        // fires OnWrongButton.
        var controller = go.AddComponent<HoldQTEController>();
        controller.QTEs = new[] { qte };
        controller.OnWrongButton = new UnityEvent();
        controller.OnWrongButton.AddListener(() => wrong++);
        foreach (var action in new[] { hold, other })
        {
            action.started += controller.OnInput;
            action.canceled += controller.OnInput;
        }
        qte.isActive = true;
        go.SetActive(true);
        Host.Frame(Dt);
        // One frame after the object is activated, the glyph shows the keyboard's space sprite for
        // the bound key.
        Assert.Equal("Keyboard_Space", icon.sprite.name);

        InputHost.Press(hold);
        // Thirty frames are 0.5 s, half the hold. Letting go then leaves the bar empty instead of
        // half full.
        Host.Frames(30, Dt);
        InputHost.Release(hold);
        Assert.Equal(0f, qte.ProgressBar.fillAmount);
        Tap(other);
        Assert.Equal(1, wrong);

        InputHost.Press(hold);
        // Sixty-five frames are about 1.08 s, longer than the one-second hold. The prompt passes
        // once and hides its graphic.
        Host.Frames(65, Dt);
        Assert.Equal(1, passed);
        Assert.False(qte.Graphic.activeSelf);
        AssertNoErrors();
    }
}
