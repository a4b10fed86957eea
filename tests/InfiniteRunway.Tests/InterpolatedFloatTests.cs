/*
 * Checks that InterpolatedFloat starts at its initial value, then moves from its current value
 * toward a new target over time, and jumps straight to the target when given a zero duration.
 */
using Alvatec.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class InterpolatedFloatTests
    {
        [Fact]
        public void SetValueMovesFromTheCurrentValueOverTheDuration()
        {
            var value = new InterpolatedFloat(1000f, 2f);
            Assert.Equal(2f, (float)value);

            value.SetValue(12f);
            Assert.InRange((float)value, 2f, 2.01f);
            Assert.False(value.IsComplete());

            value.SetValue(12f, 0f);
            Assert.Equal(12f, (float)value);
            Assert.True(value.IsComplete());
        }
    }
}
