/*
 * Shows one NDB as a pooled map item. The private constructor means instances come only from the
 * static cache through GetItem, and Recycle hands them back after clearing the base item
 * reference. Setting NDB links the beacon as the base item and recomputes its world position.
 * OnNewTransform centres the identifier label using the TextSize from the last Measure call.
 */
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
public class NDBMapItem : MapItem
{
    private NDB ndb;
    public Vector2 TextPosition;
    public Vector2 TextSize;

    public static NDBMapItem GetItem(MapControl instance)
    {
        return cache.GetItem(instance);
    }

    public override void Recycle()
    {
        item = null;
        cache.RecycleItem(this);
    }

    private NDBMapItem()
    {
    }

    public override string ICAO
    {
        get { return ndb.ICAO; }
        // Assignments are ignored; the value always comes from the wrapped NDB.
        set { }
    }
    public override string Name
    {
        get { return ndb.Name; }
        set { }
    }
    public override Coordinate Location
    {
        get { return ndb.Location; }
        set { }
    }
    public NDB NDB
    {
        get { return ndb; }
        set {
            ndb = value;
            // The base item is set before SetWorldPosition so the position is computed for this
            // beacon.
            item = ndb;
            SetWorldPosition();
        }
    }

    public override bool OnNewTransform(ref Matrix transform, ref RectangleD EarthBounds, Point center, float scale, MapControl mapcontrol)
    {
        bool result = base.OnNewTransform(ref transform, ref EarthBounds, center, scale, mapcontrol);
        // With Position.X 100 and TextSize.X 30, the label starts at 85; the cast drops any
        // fraction, and the label sits 12 below the point.
        TextPosition.X = (int)(Position.X - TextSize.X / 2);
        TextPosition.Y = (int)(Position.Y + 12);
        return result;
    }

    public void Measure(RenderingContext context)
    {
        TextSize = context.MeasureString(context.GetFont("SegoeWP",9), ndb.Identifier);
    }

    private static NDBCache cache = new NDBCache();
    private class NDBCache : MapItemCache<NDBMapItem>
    {
        protected override NDBMapItem InstanciateItem()
        {
            return new NDBMapItem();
        }
    }

}
}
