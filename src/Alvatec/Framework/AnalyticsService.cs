/*
 * Fans analytics calls out to registered providers, forwarding identify, event and screen calls to
 * each one in the order they were added; setting Enabled also pushes the flag to every provider.
 */
using System.Collections.Generic;

namespace Alvatec.Framework
{
  public class AnalyticsService
  {
    List<IAnalyticsProvider> providers = new List<IAnalyticsProvider>();
    bool enabled = true;

    public bool Enabled
    {
      get { return enabled; }
      // Only providers already added receive the new value, because AddProvider does not apply the
      // current flag.
      set
      {
        foreach (var provider in providers)
          provider.Enabled = value;

        enabled = value;
      }
    }

    public void AddProvider(IAnalyticsProvider provider)
    {
      providers.Add(provider);
    }

    public void Identify(string userId, IDictionary<string, string> traits = null)
    {
      foreach (var provider in providers)
        provider.Identify(userId, traits);
    }

    public void TrackEvent(string category, string action, string label = "", long value = 0, IDictionary<string, string> properties = null)
    {
      foreach (var provider in providers)
        provider.TrackEvent(category, action, label, value, properties);
    }

    /// <summary>
    /// Forwards with an empty category and label and a value of 0.
    /// </summary>
    public void TrackEvent(string action, IDictionary<string, string> properties = null)
    {
      this.TrackEvent(string.Empty, action, string.Empty, 0L, properties);
    }

    public void TrackScreen(string screenName)
    {
      foreach (var provider in providers)
        provider.TrackScreen(screenName);
    }
  }
}
