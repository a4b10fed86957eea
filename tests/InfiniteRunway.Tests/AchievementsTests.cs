using System.Linq;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Cloud;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("UI")]
    public class AchievementsTests
    {
        // The landing achievements count the landings of every flight in the logbook; more than
        // five unlock the first one, but not the next.
        [Fact]
        public void LandingsInTheLogbookUnlockTheLandingAchievements()
        {
            ApplicationSettings.Instance = new ApplicationSettings();
            ApplicationSettings.Instance.Statistics.LogbookEntries.Add(new LogbookEntry { LandingCount = 4 });
            ApplicationSettings.Instance.Statistics.LogbookEntries.Add(new LogbookEntry { LandingCount = 3 });

            Assert.True(AchievementsManager.Achievenents.Single(a => a.Name == "Student Pilot").Validated);
            Assert.False(AchievementsManager.Achievenents.Single(a => a.Name == "10 Landings").Validated);
        }
    }
}
