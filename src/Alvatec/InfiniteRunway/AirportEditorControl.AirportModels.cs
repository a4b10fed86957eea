using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportEditorControl : Grid
    {
        /// <summary>
        /// The editor works on the airport's package as the editor last saved it to the airport files
        /// cache; an airport without one starts empty, with the airport's own properties.
        /// </summary>
        private void OpenAirport()
        {
            var airport = InfiniteRunwayCore.Instance.AirportManager.GetAirport(CurrentAirport);
            if (airport.sceneryDataModel == null)
            {
                var model = new AirportPackageDataModel();
                if (!model.Load(CurrentAirport.ICAO, airport))
                {
                    model.AirportProperties = new AirportProperties
                    {
                        ICAO = CurrentAirport.ICAO,
                        Name = CurrentAirport.Name,
                        SpokenName = CurrentAirport.Name,
                        Elevation = (float)CurrentAirport.ElevationInFeet,
                        Latitude = CurrentAirport.Location.Latitude,
                        Longitude = CurrentAirport.Location.Longitude
                    };
                }
                // The package's manifest names it for the file manager's uploads.
                model.Manifest = new AirportFileManifest { Name = CurrentAirport.ICAO, Status = "Local Only" };
                airport.sceneryDataModel = model;
            }
            SceneryEditor.CurrentAirport = airport;
            SceneryDataModel = airport.sceneryDataModel;
        }

        /// <summary>
        /// The library: the airport's own items (AddObjectAction places them by name), the loaded models by
        /// their group, then the saved bundles.
        /// </summary>
        public void RefreshModelList()
        {
            var airportItems = new List<object> { "Start Location", "View Point", "Landing Guidance System", "Beacon" };
            var groups = new List<GroupFlowLayoutControl.GroupedFlowGroup> { new GroupFlowLayoutControl.GroupedFlowGroup { Name = "Airport", Items = airportItems } };
            groups.AddRange(ModelBankManager.Models.GroupBy(m => m.Group ?? string.Empty)
                .Select(g => new GroupFlowLayoutControl.GroupedFlowGroup { Name = g.Key, Items = g.Cast<object>().ToList() }));
            groups.Add(new GroupFlowLayoutControl.GroupedFlowGroup { Name = "Bundles", Items = ModelBankManager.Bundles.Cast<object>().ToList() });
            modelsFlowControl.ItemsSource = groups;
        }

        /// <summary>
        /// The selected models become a bundle under the name asked for: offsets, orientations and scales
        /// relative to the first one, in the frame AddBundle places them with.
        /// </summary>
        private void SaveSelectedAsBundle()
        {
            if (CurrentSelectionInfo == null || CurrentSelectionInfo.ObjectIDs.Length < 2)
                return;

            var models = CurrentSelectionInfo.ObjectIDs.Select(id => SceneryDataModel.GetObjectInfo(id)).OfType<SceneryManagerModelItem>().ToList();
            if (models.Count == 0)
                return;

            InputDialog.BeginShowKeyboardInput("Bundle", "Name of the bundle", "New Bundle", ar =>
            {
                var name = InputDialog.EndShowKeyboardInput(ar);
                if (string.IsNullOrEmpty(name))
                    return;

                var first = models[0];
                Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(first.latitude), MathHelperD.ToRadians(first.longitude), first.Altitude, MathHelperD.ToRadians(first.Orientation), 0, 0, out MatrixD frame);

                var bundle = new ModelBundle { Name = name, Items = models.Select(m =>
                {
                    Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(m.latitude), MathHelperD.ToRadians(m.longitude), m.Altitude, out var world, out var normal);
                    var d = world - frame.Translation;
                    return new ModelBundleItem
                    {
                        ModelPath = m.ModelRefName,
                        Offset = new Vector3D(Vector3D.Dot(d, frame.Right), Vector3D.Dot(d, frame.Up), Vector3D.Dot(d, frame.Forward)),
                        Orientation = m.Orientation - first.Orientation,
                        Scale = m.Scale,
                        Animations = m.Animations
                    };
                }).ToArray() };

                var directory = FileSystem.FixPathForPlatform(Path.Combine(FileSystem.ContentRoot, "Content/Airport Assets/Bundles/"));
                if (!FileSystem.DirectoryExists(directory))
                    FileSystem.CreateDirectory(directory);
                bundle.Path = Path.Combine(directory, name + ".bundle");
                Serializer.SerializeJsonToFile<ModelBundle>(bundle.Path, bundle);

                ModelBankManager.Bundles.Add(bundle);
                RefreshModelList();
            }, null, false);
        }

        /// <summary>
        /// The OpenStreetMap ways around the airport come in as scenery objects.
        /// </summary>
        private void DownloadOSMFile()
        {
            DownloadOSMFile(CurrentAirport.Location);
        }

        /// <summary>
        /// The OpenStreetMap ways within a kilometre of the location come in as scenery objects; the count
        /// shows in the page's status line.
        /// </summary>
        private void DownloadOSMFile(Coordinate location)
        {
            const double halfSize = 0.01;
            osmDownloadStringBuilder.Clear();
            osmDownloadStringBuilder.Append("Downloading OSM...");

            Task.Run(async () =>
            {
                try
                {
                    var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".osm");
                    using (var stream = await ApiCall.DownloadOSM(location.Longitude - halfSize, location.Latitude - halfSize, location.Longitude + halfSize, location.Latitude + halfSize))
                    using (var file = File.Create(path))
                        await stream.CopyToAsync(file);

                    Dispatcher.BeginInvoke(() =>
                    {
                        int count = SceneryDataModel.ItemsCount;
                        SceneryDataModel.LoadOsm(path, SceneryEditor.CurrentAirport);
                        osmDownloadStringBuilder.Clear();
                        osmDownloadStringBuilder.AppendFormat("OSM: {0} objects added", SceneryDataModel.ItemsCount - count);
                        SetDirty();
                    });
                }
                catch (Exception)
                {
                    osmDownloadStringBuilder.Clear();
                    osmDownloadStringBuilder.Append("OSM download failed");
                }
            });
        }

        /// <summary>
        /// The selected buildings' roof textures run along their longest side.
        /// </summary>
        private void AutoOrientTexture()
        {
            if (CurrentSelectionInfo == null)
                return;

            SceneryEditorUtils.AutoOrientRoof(CurrentSelectionInfo.ObjectIDs);
            InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
            SetDirty();
        }

        /// <summary>
        /// Every model of the library is placed in turn at the screenshot spot and captured.
        /// </summary>
        private void TakeScreenshots()
        {
            selectedScreenshotModels = ModelBankManager.Models.ToList();
            currentModelIndex = 0;
            currentModelInfo = null;
            changeAirplaneTimer = 0;
            takingScreenshots = true;
        }

        /// <summary>
        /// A model stands two seconds, then the screen is
        /// saved as its ref name and the next model takes its place.
        /// </summary>
        private void UpdateScreenshotMode(float p)
        {
            if (!takingScreenshots)
                return;

            changeAirplaneTimer += p;
            if (changeAirplaneTimer < 2)
                return;

            if (modelID != -1)
            {
                InfiniteRunwayGame.Instance.Screenshot(currentModelInfo.ModelRefName + ".png");
                SceneryDataModel.DeleteObject(modelID);
                modelID = -1;
            }

            if (currentModelIndex >= selectedScreenshotModels.Count)
            {
                takingScreenshots = false;
                return;
            }

            currentModelInfo = selectedScreenshotModels[currentModelIndex++];
            modelID = SceneryDataModel.AddObject(currentModelInfo.ModelRefName, screenshotLatitude, screenshotLongitude, (float)FlightSimUtils.ConvertFeetToMeters(CurrentAirport.ElevationInFeet), 0, 1, currentModelInfo.Name);

            changeAirplaneTimer = 0;
        }

        /// <summary>
        /// While two fingers pinch, the ruler measures the ground between them.
        /// </summary>
        private void PanningAreaPinched(object sender, PinchActionEventArgs e)
        {
            if (!isPinching)
            {
                isPinching = true;
                startAction = e;
            }

            SceneryEditor.GetProjectedPosition(e.Position1.X, e.Position1.Y, out rulerPinchPosition1);
            SceneryEditor.GetProjectedPosition(e.Position2.X, e.Position2.Y, out rulerPinchPosition2);
            showRuler = true;
            rulerStopwatch.Restart();
        }

        private void PanningAreaPinchedCompleted(object sender, EventArgs e)
        {
            isPinching = false;
            rulerStopwatch.Restart();
        }

        /// <summary>
        /// The ruler's line and length, shown while pinching and two seconds after.
        /// </summary>
        private void DrawRuler(RenderingContext context)
        {
            if (!showRuler)
                return;

            if (!isPinching && rulerStopwatch.ElapsedMilliseconds > 2000)
            {
                showRuler = false;
                return;
            }

            var p1 = SceneryEditor.ProjectCoordinates(rulerPinchPosition1);
            var p2 = SceneryEditor.ProjectCoordinates(rulerPinchPosition2);
            var a = new Vector2((float)p1.X, (float)p1.Y) + new Vector2(rulerOffset.X, rulerOffset.Y);
            var b = new Vector2((float)p2.X, (float)p2.Y) + new Vector2(rulerOffset.X, rulerOffset.Y);
            context.DrawLine(a, b, Theme.OrangeColor, 2);

            stringBuilder.Clear();
            stringBuilder.AppendFormat("{0:0.0} m", (rulerPinchPosition2 - rulerPinchPosition1).Length());
            var center = (a + b) * 0.5f;
            context.DrawString(stringBuilder.ToString(), (int)center.X, (int)center.Y, 200, 40, UIUtils.GetFont("Consolas", Theme.TextSizes.Normal), Color.White, TextFormatFlags.Left | TextFormatFlags.Top);
        }
    }
}
