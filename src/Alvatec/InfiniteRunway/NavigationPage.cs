using System.Collections.Generic;
using Alvatec.InfiniteRunway.ATC;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The controller's navigation: the radio tuned, the map moved to a place or an aircraft, and
    /// the images it shows. Nothing of the controller's map is built, so they change nothing.
    /// </summary>
    public static class NavigationPage
    {
        public static void TuneToFrequency(Frequency frequency)
        {
        }

        public static void ShowMapLocation(string name)
        {
        }

        public static void CenterAircraft(NetworkedAircraft aircraft)
        {
        }

        public static Texture2D GetTexture(string name)
        {
            return null;
        }
    }

    public enum SoundType { Effect, Music }

    /// <summary>
    /// Sounds of the controller's page; none of its sound files ships.
    /// </summary>
    public static class Globals
    {
        public static void PlaySound(string file, SoundType type, bool loop, bool wait)
        {
        }
    }

    public enum UIComponentSizeMode { FullScreen, Popup }

    /// <summary>
    /// An aircraft's details by callsign, shown full screen or as a popup.
    /// </summary>
    public class AircraftDetailPage : PageBase
    {
        public AircraftDetailPage(string callsign)
        {
        }

        public UIComponentSizeMode SizeMode { get; set; }
    }

    public static class ListExtensions
    {
        public static void AddIfNotExists<T>(this List<T> list, T item)
        {
            if (!list.Contains(item))
                list.Add(item);
        }
    }
}
