/*
 * SituationTime reads and writes a Situation's LocalTime and TimePreset. The presets move the time
 * to a fixed hour on the same date, setting TimeOfDay marks the time as Custom, and the day steps
 * keep the preset. Situation creates its SituationTime and SituationConfig on first read and
 * reuses them. Lockstep is always null.
 */
using System;

namespace Alvatec.InfiniteRunway
{
    public enum TimeMode { Running, Paused }

    public enum LockstepMode { None, Lockstep }

    /// <summary>
    /// Flying in step with other clients; a situation flown alone has none.
    /// </summary>
    public class Lockstep
    {
        public LockstepMode Mode { get; set; }
    }

    /// <summary>
    /// The date offsets a time page picks, in years (from 2018), months and days.
    /// </summary>
    public class TimeConfig
    {
        public int TimeOffset { get; set; }
        public int TimeOffsetMonth { get; set; }
        public int TimeOffsetDay { get; set; }
    }

    public class SituationConfig
    {
        public TimeConfig CurrentTimeConfig { get; } = new TimeConfig();
    }

    /// <summary>
    /// The situation's time of day: the presets and the hour set here are its LocalTime and
    /// TimePreset.
    /// </summary>
    public class SituationTime
    {
        private readonly Situation situation;

        public SituationTime(Situation situation)
        {
            this.situation = situation;
        }

        /// <summary>
        /// Returns LocalTime unchanged; no offset is applied.
        /// </summary>
        public DateTime ZuluTime => situation.LocalTime;

        public TimeSpan TimeOfDay
        {
            get { return situation.LocalTime.TimeOfDay; }
            // Keeps the date and replaces the time, so 14:30 set to 06:00 gives 06:00 the same
            // day; a 30-hour value lands at 06:00 the next day.
            set { situation.LocalTime = situation.LocalTime.Date + value; situation.TimePreset = TimePreset.Custom; }
        }

        public float TargetTimeMultiplier { get; set; } = 1;

        public TimeMode Mode { get; set; }

        public void SetToSunrise() { SetTo(TimePreset.Sunrise, 6); }
        public void SetToNoon() { SetTo(TimePreset.Noon, 12); }
        public void SetToSunset() { SetTo(TimePreset.Sunset, 18); }
        public void SetToNight() { SetTo(TimePreset.Night, 0); }

        public void SetToCurrentTime()
        {
            // Takes DateTime.Now, the machine's local clock, and marks the preset UTC.
            situation.LocalTime = DateTime.Now;
            situation.TimePreset = TimePreset.UTC;
        }

        /// <summary>
        /// The day steps keep both the time of day and the preset.
        /// </summary>
        public void PlusOneDay() { situation.LocalTime = situation.LocalTime.AddDays(1); }
        public void MinusOneDay() { situation.LocalTime = situation.LocalTime.AddDays(-1); }

        private void SetTo(TimePreset preset, int hour)
        {
            // Date drops the time before the hour is added, so SetToNight at 23:10 gives 00:00 of
            // the same date, earlier rather than the next midnight.
            situation.LocalTime = situation.LocalTime.Date.AddHours(hour);
            situation.TimePreset = preset;
        }
    }

    public partial class Situation
    {
        private SituationTime time;
        private SituationConfig config;

        /// <summary>
        /// Created on first read and the same instance returned afterwards.
        /// </summary>
        public SituationTime Time => time ??= new SituationTime(this);

        public SituationConfig Config => config ??= new SituationConfig();

        public Lockstep Lockstep => null;

        public string GetTimeStringLong()
        {
            // The "u" format writes a trailing Z without converting the time zone.
            return LocalTime.ToString("u");
        }
    }
}
