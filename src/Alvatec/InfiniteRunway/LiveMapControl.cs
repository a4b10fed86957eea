/*
 * A Grid-based control for a live flight map that holds world flight status, airplane marker
 * animations, download and timing state, a random source and a text buffer for an info overlay.
 * The flight status and animation list are static, while the download flag, timers and stopwatch
 * belong to each control.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using Alvatec.Framework;
using RenleLix.DataTypes;
using Alvatec.InfiniteRunway.Cloud;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class LiveMapControl : Grid
    {
        /// <summary>
        /// Static, so the animation list and the status data below are shared by every
        /// LiveMapControl instance, and a change made through one instance is seen by all the
        /// others.
        /// </summary>
        private static List<MapAirplaneAnimation> animations;

        private static WorldFlightStatus liveStatusData;

        private bool downloadInProgress;

        private float timeout = 0;
        private float totalTime = 0;

        private static int atcTextFont;

        private System.Random r;
        private float animTime;
        private int index;

        public LiveMapControl()
        {
        }

        private void RefreshData()
        {
        }

        public override void Update(float p)
        {
        }

        public override void Dispose()
        {
        }

        public override void Render(RenderingContext context)
        {
        }

        public Coordinate CenterLocation
        {
            set
            {
            }
        }

        private bool firstRequestDone;

        private Stopwatch captureStopwatch;

        /// <summary>
        /// Static, so the value is shared by all instances rather than held per map.
        /// </summary>
        private static int maxPoints = 10000;

        private StringBuilder infoText;

        public void ToMapFast(float longitude, float latitude, out float x, out float y)
        {
            x = 0.0f;
            y = 0.0f;
        }

        private Color heightColor;

        private float targetOpacity;
    }
}
