using System;
using Alvatec.Framework;
using Alvatec.Framework.AviationData;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MathHelper = Microsoft.Xna.Framework.MathHelper;

namespace Alvatec.InfiniteRunway
{
    public sealed partial class MapControl : Canvas
    {
        private void RenderNotams(RenderingContext context, LineGeometryContext lineGeometryContext)
        {
            var notamsManager = InfiniteRunwayGame.Instance.Services.GetService(typeof(NotamsManager)) as NotamsManager;
            if (InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn && notamsManager != null && notamsManager.Notams != null && RenleLixCloudService.CurrentSession != null)
            {
                foreach (Cloud.Notam notam in notamsManager.Notams)
                {
                    // The session ID is parsed for every NOTAM, so an ID that is not a GUID throws
                    // here.
                    if (notam.SessionId == Guid.Parse(RenleLixCloudService.CurrentSession.Id))
                    {
                        if (RenleLixCloudService.PlayMode == PlayMode.Multiplayer || RenleLixCloudService.PlayMode == PlayMode.ATC)
                        {
                            RenderNotam(context, lineGeometryContext, notam);
                        }
                    }
                }
            }
        }

        private void RenderNotam(RenderingContext context, LineGeometryContext lineGeometryContext, Cloud.Notam notam)
        {
            lineGeometryContext.Save();

            // A NOTAM counts as active, and is drawn red, when the current time falls inclusively
            // between its start and end times; otherwise it is drawn orange.
            bool active = DateTime.UtcNow <= notam.EndTime && DateTime.UtcNow >= notam.StartTime;

            Vector3D origin = new Vector3D();
            Vector3D normal = new Vector3D();
            Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(notam.Latitude), MathHelperD.ToRadians(notam.Longitude), 0, out origin, out normal);

            lineGeometryContext.BeginLine();
            lineGeometryContext.SetWidth(4);
            lineGeometryContext.SetOutlineWidth(1);
            lineGeometryContext.SetColor(active ? Color.Red : Color.Orange);
            lineGeometryContext.SetOutlineColor(Color.Black);
            lineGeometryContext.SetTransform(mapTilesManager.CameraSpaceWorldD);

            // The radius is given in nautical miles and converted to metres. The normal is passed
            // as the circle centre because the circle is built from the surface direction, with
            // each point then scaled by the mean earth radius.
            DrawCircle(lineGeometryContext, normal, FlightSimUtils.ConvertNauticalMilesToMeters(notam.Radius), 20);

            lineGeometryContext.Stroke();
            lineGeometryContext.Restore();
        }
    }
}
