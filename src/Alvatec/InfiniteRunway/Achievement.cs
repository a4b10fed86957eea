using System;

namespace Alvatec.InfiniteRunway
{
  /// <summary>
  /// Provides metadata about a actual achievement (such as the name, description, etc.).
  /// </summary>
  public class Achievement
  {
    /// <summary>
    ///   Gets or sets if the achievement is a one-time achievement and can only be completed once per player.
    /// </summary>
    public bool OneTimeAchievement { get; set; }

    /// <summary>
    ///   Gets or sets the one-time validation function.
    /// </summary>
    public Func<bool> OneTimeValidation { get; set; }

    /// <summary>
    /// Gets or sets the name of the achievement.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the description (i.e. how to unlock the achievement).
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the validate function, which determines if
    /// the user has completed the achievement or not.
    /// </summary>
    public Func<bool> Validate { get; set; }

    /// <summary>
    /// Gets or sets the ID of the achievement.
    /// </summary>
    public Guid ID { get; set; }

    /// <summary>
    /// Gets if the achievement is completed by the user or not (calls the Validate function).
    /// </summary>
    public bool Validated
    {
      // Runs the Validate function on every read, so the value can change over time. Throws if
      // Validate was never set.
      get { return this.Validate(); }
    }
  }
}
