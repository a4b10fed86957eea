/*
 * Keeps per-windsock Perlin noise and elapsed time in a static dictionary keyed by id, created on
 * the first Update for that id. Each call advances the time by dt and offsets the wind direction
 * by three times a noise sample. It then converts that direction to a magnetic heading and the
 * wind speed to knots.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using LibNoise.Xna.Generator;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    //============================================================================================
    public static class WindsockSceneryModel
    {
        public struct WindsockInfo
        {
            public Perlin perlin;
            public float time;
        }
        static Dictionary<int, WindsockInfo> instances = new Dictionary<int, WindsockInfo>();

        public static void Update(int id, float dt)
        {
            WindsockInfo info;
            if (!instances.TryGetValue(id, out info))
            {
                info = new WindsockInfo();
                info.perlin = new Perlin();
                instances[id] = info;
            }

            info.perlin.Frequency = 0.05;
            info.perlin.Persistence = 0.6;
            info.time += dt;
            // WindsockInfo is a struct, so the updated copy must be written back or the time step
            // is lost.
            instances[id] = info;

            double r = Math.Cos(Environment.TickCount * 0.001f);
            float noiseAmount = (float)info.perlin.GetValue(info.time + 150f, 0, 0) * 3f;
            // The heading is reduced with C#'s %, which keeps the sign of a negative input.
            float heading = (float)FlightSimUtils.ConvertTrueToMagneticHeading(SimInterface.Instance.Atmosphere.WindDirection + noiseAmount) % 360f;
            double velocity = FlightSimUtils.ConvertMetersPerSecToKnots(InfiniteRunwayCore.Instance.AtmosphereModel.Wind.Length());
            double sock = info.perlin.GetValue(info.time, 0, 0);
        }
    }
}
