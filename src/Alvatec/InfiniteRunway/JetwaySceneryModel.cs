/*
 * Keeps per-id jetway state in a static dictionary shared by all callers, adding a fresh
 * JetwayInfo the first time Update sees an id. Entries stay for the life of the process, as
 * nothing here removes them.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    //============================================================================================
    public static partial class JetwaySceneryModel
    {
        public static void Update(int id, float dt)
        {
            JetwayInfo info;
            if (!instances.TryGetValue(id, out info))
            {
                info = new JetwayInfo();
                instances[id] = info;
            }
            double r = Math.Cos(Environment.TickCount * 0.0001);
        }
        static Dictionary<int, JetwayInfo> instances = new Dictionary<int, JetwayInfo>();
    }
}
