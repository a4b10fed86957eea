/*
 * Categories of shape data, such as coastlines, roads, airports, forest, water and buildings, with
 * Unknown as the last value.
 */
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway
{
    public enum ShapeFileType
    {
        CoastlinesLand,
        Urban,
        Roads,
        Airports,
        Forest,
        Water,
        Golf,
        Taxiways,
        CoastlinesWater,
        Terminal,
        Coastlines,
        Buildings,
        Unknown
    }
}
