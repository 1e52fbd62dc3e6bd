using UnityEngine;
using Xunit;

// The game's AI and adventure types: directions from input, names and flags; counting the colliders a ball touches.
public class GameAiTests : GameTest
{
    [Fact]
    public void DirectionsReadTheirNamesAndWriteCompassNames()
    {
        Assert.Equal(new Vector2Int(1, 0), new AbsoluteDirection("E").GetVector);
        Assert.Equal(new Vector2Int(-1, -1), new AbsoluteDirection("SW").GetVector);
        Assert.Equal(new Vector2Int(-1, 0), new AbsoluteDirection("West").GetVector);
        Assert.Equal(new Vector2Int(0, 0), new AbsoluteDirection("up").GetVector);
        Assert.Equal("East", AbsoluteDirectionEnum.East.ToString());
        Assert.Equal("West", AbsoluteDirectionEnum.Left.ToString());
        Assert.Equal("NorthWest", new AbsoluteDirection(-1f, 1f, AbsoluteDirectionType.Any).ToString());
    }

    [Fact]
    public void InputSnapsToTheDominantAxisUnlessAnyDirectionIsAsked()
    {
        var input = new Vector2(0.9f, -0.3f);
        Assert.Equal(AbsoluteDirection.East, new AbsoluteDirection(input));
        Assert.Equal(AbsoluteDirectionEnum.SouthEast, (AbsoluteDirectionEnum)new AbsoluteDirection(input, AbsoluteDirectionType.Any));
        Assert.True(new AbsoluteDirection(0f) == default);
        Assert.True(new AbsoluteDirection(-2f) == AbsoluteDirectionEnum.West);
        // Flags combine entry directions, as doors and listeners do.
        Assert.True((AbsoluteDirectionEnum.North | AbsoluteDirectionEnum.West).HasFlag(AbsoluteDirectionEnum.West));
    }

    [Fact]
    public void CollisionCounterReportsTheFirstContactAndTheLastSeparation()
    {
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.size = new Vector3(10f, 1f, 10f);

        var ball = new GameObject("Ball");
        ball.transform.position = new Vector3(0f, 0.9f, 0f);
        ball.AddComponent<BoxCollider>().size = Vector3.one;
        var body = ball.AddComponent<Rigidbody>();
        body.useGravity = false;
        var counter = ball.AddComponent<CollisionCounter>();
        int entered = 0, exited = 0;
        counter.OnCollidersEnter += () => entered++;
        counter.OnCollidersExit += () => exited++;

        Host.Frames(3, 0.02f);
        Assert.Equal(1, entered);
        Assert.Equal(0, exited);

        ball.transform.position = new Vector3(0f, 5f, 0f);
        Host.Frames(3, 0.02f);
        Assert.Equal(1, entered);
        Assert.Equal(1, exited);
    }
}
