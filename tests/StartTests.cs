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
        // Run returns true once it has reached the title menu, and it reports each host message
        // through the given action.
        Assert.True(Program.Run(log.Add));

        // Only scene loads are compared, so other log lines do not matter. The splash comes first,
        // then the title.
        Assert.Equal(new[] { "[host] scene ScreenSplash loaded", "[host] scene ScreenTitle loaded" }, log.Where(l => l.Contains("loaded")));
        Assert.Equal(Program.TitleScene, SceneManager.GetActiveScene().name);
        Assert.Null(Object.FindObjectOfType<SplashScreen>());
        Assert.True(TitleScreen.Instance.IsReady);
        Assert.False(TitleScreen.Instance.OnSplash);
        Assert.Equal("New Game", SelectionManager.Instance.Selected.name);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.clip.name == "Main Menu");
    }
}
