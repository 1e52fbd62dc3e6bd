/*
 * Runs the game's start and checks where it lands, then builds the splash-skip component by hand.
 * Program.Run receives a callback that adds each log line to a list, and the test checks the scene
 * loads, the title state, the selected menu entry and the menu music being paused and then
 * resumed. The second test wires the skip component's two events to a list and runs it twice, once
 * before and once after the console toggle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start, as `dotnet run --project example` runs it: the splash plays and hands over to the title screen,
// whose menu comes up after one key.
public class StartTests : GameTest
{
    [Fact]
    public void SplashHandsOverToTheTitleMenu()
    {
        var log = new List<string>();
        Assert.True(Program.Run(log.Add));

        // Only log lines containing "loaded" are compared, so other host output doesn't matter,
        // but the two scene loads must come in this order.
        Assert.Equal(new[] { "[host] scene ScreenSplash loaded", "[host] scene ScreenTitle loaded" }, log.Where(l => l.Contains("loaded")));
        Assert.Equal(Program.TitleScene, SceneManager.GetActiveScene().name);
        // The splash component is gone once the title scene is active, so the handover replaced
        // the splash scene.
        Assert.Null(Object.FindObjectOfType<SplashScreen>());
        Assert.True(TitleScreen.Instance.IsReady);
        Assert.False(TitleScreen.Instance.OnSplash);
        Assert.Equal("New Game", SelectionManager.Instance.Selected.name);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.clip.name == "Main Menu");

        AudioManager.Instance.PausePlayingMusic();
        // Ten frames of 0.1 s let one second of host time pass before the music is checked.
        Host.Frames(10, 0.1f);
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.clip.name == "Main Menu");
#pragma warning disable CS0618 // the older call to resume the music
        AudioManager.Instance.UnpauseMusic(0);
#pragma warning restore CS0618
        Host.Frames(10, 0.1f);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.clip.name == "Main Menu");
    }

    // The debug console's skip-splash setting picks which of the splash scene's two starts runs.
    [Fact]
    public void TheSplashIsSkippedOnlyWhileTheConsoleSettingIsOn()
    {
        var started = new List<string>();
        // The object stays inactive while both events are set and given their listeners, and is
        // activated only after that, so whatever runs on activation already sees the listeners.
        SkipSplash Splash()
        {
            var go = new GameObject("SkipSplash");
            go.SetActive(false);
            var skip = go.AddComponent<SkipSplash>();
            Set(skip, "OnSkip", new UnityEngine.Events.UnityEvent());
            Set(skip, "OnNotSkip", new UnityEngine.Events.UnityEvent());
            ((UnityEngine.Events.UnityEvent)Get(skip, "OnSkip")).AddListener(() => started.Add("skip"));
            ((UnityEngine.Events.UnityEvent)Get(skip, "OnNotSkip")).AddListener(() => started.Add("splash"));
            go.SetActive(true);
            return skip;
        }

        // The first run comes before the console setting is touched and records "splash"; the
        // second comes after ToggleSplashScreen and records "skip", which gives the expected
        // order.
        Splash();
        Host.Frame(0.1f);
        var console = new GameObject("Console");
        // The console object is never activated; only the component's ToggleSplashScreen call is
        // used.
        console.SetActive(false);
        console.AddComponent<GUIConsoleCommands>().ToggleSplashScreen();
        Splash();
        Host.Frame(0.1f);
        Assert.Equal(new[] { "splash", "skip" }, started);
    }
}
