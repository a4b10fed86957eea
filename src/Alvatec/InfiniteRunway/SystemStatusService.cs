/*
 * Tracks health status for four fixed subsystems and collects per-call timing statistics, and can
 * be reached as a game service or through a static instance. Status entries are keyed by
 * SystemStatusType and changed in place. Timings live in a concurrent dictionary keyed by a
 * shortened name, where they build up minimum, maximum, running average and call count until
 * reset. GetSystemTimingStats turns the stored averages into a text report.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;



namespace Alvatec.InfiniteRunway
{
    public class SystemStatusService : GameComponent
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed service.
        /// </summary>
        public static SystemStatusService Instance;
        public Dictionary<SystemStatusType, SystemStatusItem> Items { get; set; }
        ConcurrentDictionary<string, SystemTimingItem> timings = new ConcurrentDictionary<string, SystemTimingItem>();
        /// <summary>
        /// Registers the service before filling Items; only the four types added here can be
        /// updated later by SetSystemStatus.
        /// </summary>
        public SystemStatusService(Game game) : base(game)
        {
            Game.Services.AddService(this);
            Game.Components.Add(this);
            Instance = this;
            Items = new Dictionary<SystemStatusType, SystemStatusItem>();
            Items.Add(SystemStatusType.Weather, new SystemStatusItem() { Name = "Weather" });
            Items.Add(SystemStatusType.TileServer, new SystemStatusItem() { Name = "Global Server" });
            Items.Add(SystemStatusType.LiveAPI, new SystemStatusItem() { Name = "API Service" });
            Items.Add(SystemStatusType.LiveServer, new SystemStatusItem() { Name = "Live Server" });
        }
        

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        /// <summary>
        /// Only Status is reset; Details keeps its last text.
        /// </summary>
        public void ClearSystemStatusReports ()
        {
            foreach (var item in Items)
            {
                item.Value.Status = SystemStatus.Unknown;
            }
        }

        public void SetSystemTimingStats(string name, int time)
        {
            SystemTimingItem item = null;

            int idx = name.LastIndexOf("/");
            if (idx > 0)
            {
                name = name.Substring(idx + 1, name.Length - idx - 1);
                idx = name.IndexOf('?');
                if (idx > 0)
                {
                    name = name.Substring(0, idx);
                }
            }

            if (!timings.TryGetValue(name, out item))
            {
                item = new SystemTimingItem();
                item.Name = name;
                timings[name] = item;
            }

            if (item != null)
            {
                item.MaxTime = Math.Max(item.MaxTime, time);
                // The first call takes its time directly, because the default MinTime of 0 would
                // otherwise stay the minimum forever.
                item.MinTime = item.CallCount == 0 ? time : Math.Min(item.MinTime, time);
                // Integer running mean using the old count, e.g. Average 10 over 2 calls plus time
                // 15 gives (20+15)/3 = 11, truncated; CallCount is raised only afterwards.
                item.Average = ((item.Average * item.CallCount) + time) / (item.CallCount + 1);
                item.LastModified = DateTime.UtcNow;
                item.CallCount = item.CallCount + 1;
            }
        }

        /// <summary>
        /// Enum names have no slash, so they are used as keys unchanged.
        /// </summary>
        public void SetSystemTimingStats (SystemStatusType type, int time)
        {
            SetSystemTimingStats(type.ToString(), time);
        }
        public string GetSystemTimingStats ()
        {
            StringBuilder info = new StringBuilder();
            info.AppendFormat("System Timings\n");
            foreach (var item in this.timings)
            {
                string name = item.Key;
                int idx = item.Key.LastIndexOf("/");
                if (idx > 0)
                {
                    name = name.Substring(idx + 1, name.Length - idx - 1);
                    idx = name.IndexOf('?');
                    if (idx > 0)
                    {
                        name = name.Substring(0, idx);
                    }
                }
                // Pads the name to 50 characters, left-aligned; entries follow the dictionary's
                // enumeration order, which is not sorted.
                info.AppendFormat("{0,-50} Avg: {1}ms\n", name, item.Value.Average);
            }
            return info.ToString();
        }
        public void SetSystemStatus (SystemStatusType type, SystemStatus status, string details = null)
        {
            SystemStatusItem item = null;
            if (this.Items.TryGetValue(type, out item))
            {
                // Details change only together with Status, so a new details text with an
                // unchanged status is dropped.
                if (item.Status != status)
                {
                    item.Status = status;
                    item.Details = details;
                }
            }
        }
        
        public void ResetTimingStates ()
        {
            this.timings.Clear();
        }
    }
}
