/*
 * Carries the achievement that AchievementsManager.Update has just marked completed.
 */
using System;

namespace Alvatec.InfiniteRunway
{
  public class AchievementCompletedEventArgs : EventArgs
  {
    public Achievement Achievement { get; set; }
  }
}
