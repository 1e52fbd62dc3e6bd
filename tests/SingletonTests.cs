/*
 * Checks SingletonMB through GameInput and MapSpawnPointTag. A second GameInput is destroyed
 * within a frame while the first stays Instance. After the first is destroyed, Instance is null
 * and GetOrCreateInstance makes a new one. For MapSpawnPointTag, the later instance becomes
 * Instance and the first is kept.
 */
using UnityEngine;
using Xunit;

// SingletonMB keeps one live instance; a second one is rejected unless it is told to take over.
public class SingletonTests : GameTest
{
    [Fact]
    public void SecondInstanceIsRejectedAndTheFirstStays()
    {
        var first = new GameObject("First").AddComponent<GameInput>();
        var second = new GameObject("Second").AddComponent<GameInput>();
        Host.Frame(0.02f);
        Assert.Same(first, GameInput.Instance);
        Assert.True(second == null);

        Object.Destroy(first.gameObject);
        Host.Frame(0.02f);
        Assert.Null(GameInput.Instance);
        Assert.NotNull(SingletonMB<GameInput>.GetOrCreateInstance());
    }

    [Fact]
    public void OverridingInstanceTakesOver()
    {
        var first = new GameObject("First").AddComponent<MapSpawnPointTag>();
        var second = new GameObject("Second").AddComponent<MapSpawnPointTag>();
        Assert.Same(second, SingletonMB<MapSpawnPointTag>.Instance);
        Assert.True(first != null);
    }
}
