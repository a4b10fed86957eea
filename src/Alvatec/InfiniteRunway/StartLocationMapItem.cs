/*
 * Shows a situation start location as a pooled map item taken from a static cache. Location is
 * worked out on first read and kept in _location. A final-approach start is projected 1000 from
 * the chosen runway end, and any other start uses its own coordinate. Recycle resets _location to
 * Unknown so a reused instance works it out again.
 */
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
public class StartLocationMapItem : MapItem
{
    /// <summary>
    /// This field is public, so writing it directly skips the item link and SetWorldPosition call
    /// that the StartLocation setter makes.
    /// </summary>
    public SituationStartLocation startLocation;
    public static StartLocationMapItem GetItem(MapControl instance)
    {
        return cache.GetItem(instance);
    }

    public override void Recycle()
    {
        // Without this reset, the next start location given to this pooled instance would report
        // the previous coordinate.
        _location = Coordinate.Unknown;
        cache.RecycleItem(this);
    }

    private Coordinate _location = Coordinate.Unknown;

    private StartLocationMapItem()
    {
    }

    public override string ICAO
    {
        get { return startLocation.ICAO; }
        set { }
    }
    public override string Name
    {
        get { return startLocation.Name; }
        set { }
    }
    public override Coordinate Location
    {
        get {
            if (_location == Coordinate.Unknown)
            {
                if (startLocation.IsFinalApproach)
                {
                    // A RunwayEnd of 0 projects from HighEnd, and any other value projects from
                    // LowEnd.
                    _location = Runway.ProjectFinalApproach((int)startLocation.RunwayEnd == 0 ? startLocation.RunwayDefinition.HighEnd : startLocation.RunwayDefinition.LowEnd, 1000);
                }
                else
                {
                    _location = startLocation.Location;
                }
            }
            return _location;
        }
        // Assignments are ignored; Location is always derived from startLocation.
        set { }
    }
    public SituationStartLocation StartLocation
    {
        get { return startLocation; }
        set {
            startLocation = value;
            item = value;
            SetWorldPosition();
        }
    }
    private static StartLocationCache cache = new StartLocationCache();
    private class StartLocationCache : MapItemCache<StartLocationMapItem>
    {
        protected override StartLocationMapItem InstanciateItem()
        {
            return new StartLocationMapItem();
        }
    }

}
}
