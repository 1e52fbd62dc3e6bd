using NoxLibrary;
using UnityEngine;
using Xunit;

// The Nox console finds [NoxCommand] methods by alias and converts the typed arguments.
public class NoxConsoleTests : GameTest
{
    static class Commands
    {
        public static int count;
        public static float scale;
        public static string label;
        public static bool enabled;

        [NoxCommand(Alias = "test-set", Description = "sets the test values")]
        public static void Set(int newCount, float newScale, string newLabel, bool newEnabled = true)
        {
            count = newCount;
            scale = newScale;
            label = newLabel;
            enabled = newEnabled;
            NoxConsole.Write($"set {newCount}");
        }

        [NoxCommand(Alias = "test-say")]
        public static void Say(string text) => label = text;
    }

    [Fact]
    public void ALineRunsTheCommandOfItsAliasWithTypedArguments()
    {
        string written = null;
        Application.logMessageReceived += (text, stack, type) => written = text;

        Assert.True(NoxConsole.Execute("TEST-SET 7 2.5 lamp false"));
        Assert.Equal(7, Commands.count);
        Assert.Equal(2.5f, Commands.scale);
        Assert.Equal("lamp", Commands.label);
        Assert.False(Commands.enabled);
        Assert.Contains("set 7", written);

        Assert.True(NoxConsole.Execute("test-set 1 0.5 door"));
        Assert.True(Commands.enabled);
    }

    [Fact]
    public void ArgumentsThatDontFitAreRefused()
    {
        Commands.count = 0;
        Assert.False(NoxConsole.Execute("test-set seven 1 x"));
        Assert.False(NoxConsole.Execute("test-set 3"));
        Assert.False(NoxConsole.Execute("no-such-command"));
        Assert.Equal(0, Commands.count);
    }

    [Fact]
    public void AStringParameterTakesTheRestOfTheLineOrNothing()
    {
        Assert.True(NoxConsole.Execute("test-say hello there"));
        Assert.Equal("hello there", Commands.label);
        Assert.True(NoxConsole.Execute("test-say"));
        Assert.Equal(string.Empty, Commands.label);
    }

    [Fact]
    public void ATriggerIsReadOnce()
    {
        var trigger = new Trigger(false);
        Assert.False(trigger.Get());
        trigger.Set();
        Assert.True(trigger.Get());
        Assert.False(trigger.Get());
    }
}
