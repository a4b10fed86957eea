/*
 * Holds the game's fixed achievement catalog in static state and detects one-time achievements
 * while flying. The static constructor builds every entry, then keeps the one-time entries not yet
 * recorded in a pending list. Update must be called repeatedly. Each call tests every pending
 * entry's OneTimeValidation against the current aircraft state, records the ID of each one that
 * passes in ApplicationSettings statistics, raises AchievementCompleted and drops the entry from
 * the pending list. Landing and flight-time entries are never recorded here: their Validate reads
 * LogbookService each time, so they count as completed whenever the logbook meets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
  /// <summary>
  /// Every member is static, so all callers share one catalog and one pending list.
  /// </summary>
  public class AchievementsManager
  {
    /// <summary>
    /// Every achievement in declaration order. AchievementsPage shows and counts entries from this
    /// list, so this order is the display order.
    /// </summary>
    public static List<Achievement> Achievenents { get; set; }
    
    /// <summary>
    /// One-time achievements still awaited. Entries leave this list once they pass and are never
    /// added back while the process runs.
    /// </summary>
    private static List<Achievement> _oneTimeAchievements;
    
    /// <summary>
    /// Starts with an empty delegate, so Update can raise the event without a null check even when
    /// nobody subscribes. The event is static, and the sender passed is null.
    /// </summary>
    public static event EventHandler<AchievementCompletedEventArgs> AchievementCompleted = delegate { };

    /// <summary>
    /// Runs once, on first use of the type. It calls Validate on every entry, so LogbookService and
    /// ApplicationSettings.Instance.Statistics must already be usable at that point. An exception
    /// here leaves the type unusable.
    /// </summary>
    static AchievementsManager()
    {
      // Each ID must stay unique and unchanged, because one-time completions are saved as these
      // IDs and Validate matches them back against the saved statistics.
      List<Achievement> achivements = new List<Achievement>
      {
        new Achievement
        {
          // Landing entries compare strictly: with the > 5 test below, 5 landings fail and 6 pass.
          // Combined entries also need LogbookService.TotalTime at or above their figure. One-time
          // entries instead look up their own ID, written again in upper case, which parses to the
          // same Guid.
          ID = new Guid("{b8c12495-4818-4903-8bd1-f1e35f269583}"),
          Name = "Student Pilot",
          Description = "Achieve 5 landings",
          Validate = () => { return LogbookService.LandingCount > 5; },
        },
        new Achievement
        {
          ID = new Guid("{b609df9b-7cd1-41d9-939b-6d3f7c04b7d4}"),
          Name = "10 Landings",
          Description = "Achieve 10 landings",
          Validate = () => { return LogbookService.LandingCount > 10; },
        },
        new Achievement
        {
          ID = new Guid("{4c69e4fb-fe5f-490d-9a95-b50b078f217e}"),
          Name = "20 Landings",
          Description = "Achieve 20 landings",
          Validate = () => { return LogbookService.LandingCount > 20; },
        },
        new Achievement
        {
          ID = new Guid("{92f723d2-6162-4981-87cb-eb0d7380fb82}"),
          Name = "Solo Student Pilot",
          Description = "Achieve 50 landings",
          Validate = () => { return LogbookService.LandingCount > 50; },
        },
        new Achievement
        {
          ID = new Guid("{8cdc91f3-da6a-4844-b41a-d0204fee33c0}"),
          Name = "100 Landings",
          Description = "Achieve 100 landings",
          Validate = () => { return LogbookService.LandingCount > 100; },
        },
        new Achievement
        {
          ID = new Guid("{a0625c26-e5f1-4174-a3bf-b9893d06cfe1}"),
          Name = "250 Landings",
          Description = "Achieve 250 landings",
          Validate = () => { return LogbookService.LandingCount > 250; },
        },
        new Achievement
        {
          ID = new Guid("{35db6892-7733-45e8-9537-2038b9301070}"),
          Name = "500 Landings",
          Description = "Achieve 500 landings",
          Validate = () => { return LogbookService.LandingCount > 500; },
        },
        new Achievement
        {
          ID = new Guid("{32495850-a749-40d8-bd44-6e15d142fce4}"),
          Name = "1000 Landings",
          Description = "Achieve 1000 landings",
          Validate = () => { return LogbookService.LandingCount > 1000; },
        },
        new Achievement
        {
          ID = new Guid("{9e26acb9-b515-40a4-875f-433d16b2f32f}"),
          Name = "5000 Landings",
          Description = "Achieve 5000 landings",
          Validate = () => { return LogbookService.LandingCount > 5000; },
        },
        new Achievement
        {
          ID = new Guid("{1c0919f7-e31a-49f7-99cc-04dd71b23ca3}"),
          Name = "Private Pilot",
          Description = "Achieve 150 landings and 2 hours total flight time",
          Validate = () => { return LogbookService.LandingCount > 150 && LogbookService.TotalTime >= 2; },
        },
        new Achievement
        {
          ID = new Guid("{6f698303-5124-42e4-a3f7-9f0661b15b59}"),
          Name = "Commercial Pilot",
          Description = "Achieve 250 landings and 5 hours total flight time",
          Validate = () => { return LogbookService.LandingCount > 250 && LogbookService.TotalTime >= 50; },
        },
        new Achievement
        {
          ID = new Guid("{431ee3c3-8345-4878-82f0-188e730004f6}"),
          Name = "Airline Pilot",
          Description = "Achieve 1000 landings and 100 hours total flight time",
          Validate = () => { return LogbookService.LandingCount > 1000 && LogbookService.TotalTime >= 100; },
        },
        new Achievement
        {
          ID = new Guid("{b442256c-2f2f-4237-b248-1864394a7254}"),
          Name = "Senior Airline Pilot",
          Description = "Achieve 5000 landings and 200 hours total flight time",
          Validate = () => { return LogbookService.LandingCount > 5000 && LogbookService.TotalTime >= 200; },
        },
        new Achievement()
        {
          ID = new Guid("{6c8a021e-74a2-4a34-b6dc-6f39ecce9997}"),
          Name = "Acrobatic Pilot",
          Description = "Fly inverted!",
          OneTimeAchievement = true,
          Validate = () => { return ApplicationSettings.Instance.Statistics.Achievements.Contains(new Guid("{6C8A021E-74A2-4A34-B6DC-6F39ECCE9997}")); },
          OneTimeValidation = () => { return Alvatec.InfiniteRunway.Core.SimInterface.Instance.Aircraft.State.Bank > 80f; }
        },
        new Achievement()
        {
          ID = new Guid("{938be149-2980-4f71-a4e8-34a2f404f34e}"),
          Name = "Cruise Pilot",
          Description = "Fly over 150 knots",
          OneTimeAchievement = true,
          Validate = () => { return ApplicationSettings.Instance.Statistics.Achievements.Contains(new Guid("{938BE149-2980-4F71-A4E8-34A2F404F34E}")); },
          OneTimeValidation = () => { return Alvatec.InfiniteRunway.Core.SimInterface.Instance.Aircraft.State.IndicatedAirspeedKts > 150f; }
        },
        new Achievement()
        {
          ID = new Guid("{abe08dc5-d773-4bd5-b994-c169e285783f}"),
          Name = "Fast Pilot",
          Description = "Fly over 200 knots",
          OneTimeAchievement = true,
          Validate = () => { return ApplicationSettings.Instance.Statistics.Achievements.Contains(new Guid("{ABE08DC5-D773-4BD5-B994-C169E285783F}")); },
          OneTimeValidation = () => { return Alvatec.InfiniteRunway.Core.SimInterface.Instance.Aircraft.State.IndicatedAirspeedKts > 200f; }
        },
        new Achievement()
        {
          ID = new Guid("{432b0bf4-a54e-4eef-b8d9-3fc51c4c2af7}"),
          Name = "Chuck Yeager",
          Description = "Fly over 660 knots",
          OneTimeAchievement = true,
          Validate = () => { return ApplicationSettings.Instance.Statistics.Achievements.Contains(new Guid("{432B0BF4-A54E-4EEF-B8D9-3FC51C4C2AF7}")); },
          OneTimeValidation = () => { return Alvatec.InfiniteRunway.Core.SimInterface.Instance.Aircraft.State.IndicatedAirspeedKts > 660f; }
        },
        new Achievement()
        {
          ID = new Guid("{f5754280-37d0-4203-8fc0-b911a70f86a3}"),
          Name = "Flight Level 50",
          Description = "Fly over 5'000 feet",
          OneTimeAchievement = true,
          Validate = () => { return ApplicationSettings.Instance.Statistics.Achievements.Contains(new Guid("{F5754280-37D0-4203-8FC0-B911A70F86A3}")); },
          OneTimeValidation = () => { return Alvatec.InfiniteRunway.Core.SimInterface.Instance.Aircraft.State.AltitudeMSL > 5000f; }
        },
        new Achievement()
        {
          ID = new Guid("{38c1e723-faf9-4376-a427-695f2ab00cfb}"),
          Name = "Flight Level 100",
          Description = "Fly over 10'000 feet",
          OneTimeAchievement = true,
          Validate = () => { return ApplicationSettings.Instance.Statistics.Achievements.Contains(new Guid("{38C1E723-FAF9-4376-A427-695F2AB00CFB}")); },
          OneTimeValidation = () => { return Alvatec.InfiniteRunway.Core.SimInterface.Instance.Aircraft.State.AltitudeMSL > 10000f; }
        },
        new Achievement()
        {
          ID = new Guid("{e1c8f1f5-942e-46ea-8c50-a65979c2ceca}"),
          Name = "Flight Level 400",
          Description = "Fly over 40'000 feet",
          OneTimeAchievement = true,
          Validate = () => { return ApplicationSettings.Instance.Statistics.Achievements.Contains(new Guid("{E1C8F1F5-942E-46EA-8C50-A65979C2CECA}")); },
          OneTimeValidation = () => { return Alvatec.InfiniteRunway.Core.SimInterface.Instance.Aircraft.State.AltitudeMSL > 40000f; }
        },
        new Achievement()
        {
          ID = new Guid("{e1b92187-e0e7-4ee7-9d5e-ae52ae2c8f69}"),
          Name = "Stratosphere Pilot",
          Description = "Fly over 100'000 feet",
          OneTimeAchievement = true,
          Validate = () => { return ApplicationSettings.Instance.Statistics.Achievements.Contains(new Guid("{E1B92187-E0E7-4EE7-9D5E-AE52AE2C8F69}")); },
          OneTimeValidation = () => { return Alvatec.InfiniteRunway.Core.SimInterface.Instance.Aircraft.State.AltitudeMSL > 100000f; }
        },
        new Achievement()
        {
          ID = new Guid("{a4f493af-e5a2-4a48-9599-5b4f8a3f7513}"),
          Name = "Astronaut",
          Description = "Fly over 328'000 feet",
          OneTimeAchievement = true,
          Validate = () => { return ApplicationSettings.Instance.Statistics.Achievements.Contains(new Guid("{A4F493AF-E5A2-4A48-9599-5B4F8A3F7513}")); },
          OneTimeValidation = () => { return Alvatec.InfiniteRunway.Core.SimInterface.Instance.Aircraft.State.AltitudeMSL > 328000f; }
        },
      };

      // The catalog is published before filtering, so the pending list holds the same entry
      // objects the page displays.
      Achievenents = achivements;
      // Validated is tested first, so Validate runs on each entry. A one-time entry whose ID is
      // already saved is left out, so it is not detected or announced again in a later run.
      _oneTimeAchievements = Achievenents.Where(x => !x.Validated && x.OneTimeAchievement).ToList();
    }
    
    /// <summary>
    /// Polls the pending one-time achievements against the live simulator state. Nothing else in
    /// this class advances them, so completions are only noticed while this method is being called.
    /// </summary>
    public static void Update()
    {
      // Count is read again on each pass because entries are removed inside the loop.
      for (int i = 0; i < _oneTimeAchievements.Count; i++)
      {
        Achievement achievement = _oneTimeAchievements[i];
        // Reads SimInterface.Instance aircraft state. For example, an IndicatedAirspeedKts of 151
        // passes the over-150-knots check, while 150 does not.
        if (achievement.OneTimeValidation())
        {
          // Recording the ID first means that the entry's Validate, and so Validated, already
          // returns true when subscribers handle the event.
          ApplicationSettings.Instance.Statistics.Achievements.Add(achievement.ID);
          AchievementCompleted(null, new AchievementCompletedEventArgs { Achievement = achievement });
          // Once removed, later calls no longer test or announce this entry.
          _oneTimeAchievements.Remove(achievement);
          // Removal shifts the next entry into slot i, so stepping back makes the loop test it.
          // With [A, B, C] and A passing, the list becomes [B, C] and i goes from 0 to -1 and back
          // to 0, so B is checked instead of skipped.
          i--;
        }
      }
    }
  }
}
