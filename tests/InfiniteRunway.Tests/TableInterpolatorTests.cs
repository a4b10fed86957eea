/*
 * Checks linear interpolation in TableInterpolator and LiftTableInterpolator, and that
 * out-of-range inputs hold the end values. The first two tests cover the double and float
 * constructors.
 */
using Alvatec.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    // The aircraft model reads lift and thrust curves through these tables.
    public class TableInterpolatorTests
    {
        [Fact]
        public void InterpolatesBetweenKeysAndHoldsTheEnds()
        {
            var table = new TableInterpolator(new double[] { 0, 10, 20 }, new double[] { 0, 100, 300 });

            // 5 lies halfway between keys 0 and 10, giving 50. 15 lies halfway between 10 and 20,
            // giving 100 + 0.5 × 200 = 200.
            Assert.Equal(50, table.GetValue(5), 3);
            Assert.Equal(200, table.GetValue(15), 3);
            Assert.Equal(100, table.GetValue(10), 3);
            // Below the first key the first value holds, and above the last key the last value,
            // 300, holds.
            Assert.Equal(0, table.GetValue(-5), 3);
            Assert.Equal(300, table.GetValue(25), 3);
        }

        [Fact]
        public void ValueTableLongerThanTheKeysHoldsThePairedEnd()
        {
            // Extra values past the last key are not paired with any key.
            var table = new TableInterpolator(new float[] { 0, 10, 20 }, new float[] { 0, 100, 300, 900 });

            // The 900 has no key, so 25 still gives 300, the value paired with key 20.
            Assert.Equal(300, table.GetValue(25), 3);
            Assert.Equal(0, table.GetValue(-5), 3);
        }

        [Fact]
        public void LiftTableIndexesWholeDegreesFromMinus90()
        {
            var aoa = new double[181];
            var lift = new double[181];
            for (int i = 0; i < aoa.Length; i++)
            {
                // Keys run from -90 to 90 one degree apart, so index i holds i - 90 degrees and a
                // lift of 0.1 per degree.
                aoa[i] = i - 90;
                lift[i] = 0.1 * (i - 90);
            }
            var table = new LiftTableInterpolator(aoa, lift);

            // 12.5 lies between 12 and 13, with lifts 1.2 and 1.3, giving 1.25. -4.5 lies between
            // -5 and -4, giving -0.45.
            Assert.Equal(1.25, table.GetValue(12.5), 4);
            Assert.Equal(-0.45, table.GetValue(-4.5), 4);
        }
    }
}
