using UnityEngine;
using Xunit;

// The game's small value types.
public class RangeTests : GameTest
{
    [Fact]
    public void FloatRangePicksInsideItself()
    {
        var range = new FloatRange(2f, 3f);
        for (int i = 0; i < 50; i++)
        {
            float value = range.Random();
            Assert.InRange(value, 2f, 3f);
        }
    }

    [Fact]
    public void DecayableFloatFallsTowardItsTarget()
    {
        DecayableFloat speed = new DecayableFloat(4f, 2f);
        float before = speed;
        Host.Frame(0.1f);
        speed.DecayTo(0f);
        Assert.InRange((float)speed, 0.01f, before - 0.01f);
        Assert.Equal(4f * Mathf.Exp(-0.2f), (float)speed, 3);
        for (int i = 0; i < 200; i++) speed.DecayTo(0f);
        Assert.Equal(0f, (float)speed, 3);
    }
}
