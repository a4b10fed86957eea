using System;
using Alvatec.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class TileSamplerTests
    {
        // 4x4-pixel tiles; at level 1 a face is 8x8 pixels. Each texel holds x + 10 * y of the face's
        // pixel grid. Tile (1, 1) cannot be loaded. Positions are taken as face 0 (u, v) directly.
        class GridSampler : TileSampler<float, float>
        {
            public GridSampler() : base(4, 8, 16, 1) { }

            protected override bool Load(TileKey tileKey, float[] tileData, ref object tileMetadata)
            {
                if (tileKey.X == 1 && tileKey.Y == 1)
                    return false;
                for (int y = 0; y < 4; y++)
                    for (int x = 0; x < 4; x++)
                        tileData[y * 4 + x] = tileKey.X * 4 + x + 10 * (tileKey.Y * 4 + y);
                return true;
            }

            protected override void LatLonToFaceUV(double[] latlon, int[] face, double[] uv, int sampleCount)
            {
                for (int i = 0; i < sampleCount; i++)
                {
                    face[i] = 0;
                    uv[i * 2] = latlon[i * 2];
                    uv[i * 2 + 1] = latlon[i * 2 + 1];
                }
            }

            protected override void ResolveSamples(float[] multisamples, double[] dxdy, float[] samples, int sampleCount)
            {
                for (int i = 0; i < sampleCount; i++)
                {
                    double dx = dxdy[i * 2], dy = dxdy[i * 2 + 1];
                    samples[i] = (float)(multisamples[i * 4] * (1 - dx) * (1 - dy) + multisamples[i * 4 + 1] * dx * (1 - dy)
                        + multisamples[i * 4 + 2] * (1 - dx) * dy + multisamples[i * 4 + 3] * dx * dy);
                }
            }
        }

        [Fact]
        public void SamplesBlendTheFourNeighbouringTexelsAcrossTiles()
        {
            var sampler = new GridSampler();
            // u 2.5/8 is texel x 2's centre, v 1.5/8 texel y 1's: 2 + 10 = 12.
            // u 0.5 falls halfway between x 3 (tile 0) and x 4 (tile 1) on row 1: 13.5.
            // (6.25/8, 0.5/8): x 5.75, y 0 gives 5.75.
            var samples = new float[3];
            Assert.True(sampler.Sample(1, new[] { 2.5 / 8, 1.5 / 8, 0.5, 1.5 / 8, 6.25 / 8, 0.5 / 8 }, samples));
            Assert.Equal(new[] { 12f, 13.5f, 5.75f }, samples);
        }

        [Fact]
        public void ASampleOnATileThatCannotLoadGetsTheFallbackValue()
        {
            var sampler = new GridSampler { FallbackData = -1 };
            var samples = new float[2];
            // (6.5/8, 6.5/8) lies inside tile (1, 1); (0.5/8, 0.5/8) is texel (0, 0) = 0.
            Assert.False(sampler.Sample(1, new[] { 6.5 / 8, 6.5 / 8, 0.5 / 8, 0.5 / 8 }, samples));
            Assert.Equal(new[] { -1f, 0f }, samples);
        }
    }
}
