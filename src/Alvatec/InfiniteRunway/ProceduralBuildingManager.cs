/*
 * Keeps the buildings, painted taxiway lines and pavements that callers add, and turns them into
 * drawable geometry through BuildingBuilder and TaxiwayBuilder. The static constructor loads the
 * facade definitions from JSON files once per process, then their textures. Each building is
 * linked to a definition by name when it is added. The Add methods and the clear step take a
 * static reader-writer lock in write mode. Render calls CreateBuffers, which rebuilds all three
 * builders only after InvalidateBuildings has cleared the built flag, and then draws pavements,
 * lines and buildings in that order. The line and pavement lists are emptied after each rebuild,
 * so they must be filled again before the next invalidation.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public class ProceduralBuildingManager
    {

        /// <summary>
        /// Shared by every instance. Each Add method returns the current value and then increments
        /// it, so the first item added in the process gets 0, the next 1, and so on. These numbers
        /// are separate from the building IDs used as keys in buildingDictionary.
        /// </summary>
        public static int count;
        /// <summary>
        /// Static, so one lock guards the lists of every manager instance. ReaderWriterLockSlim is
        /// non-recursive by default, so entering the write lock again on a thread that already
        /// holds it throws LockRecursionException.
        /// </summary>
        static System.Threading.ReaderWriterLockSlim dictionaryLock = new System.Threading.ReaderWriterLockSlim();

        static RenleLixContentManager contentManager;
        /// <summary>
        /// Textures are appended in load order. Albedo and PBR entries are added even when null
        /// (file not found), but emissive maps are added only when found, so these lists do not
        /// line up index for index with the definitions.
        /// </summary>
        static List<Texture2D> AlbedoTextures = new List<Texture2D>();
        static List<Texture2D> GlossOcclusionMetalTextures = new List<Texture2D>();
        static List<Texture2D> EmissiveTextures = new List<Texture2D>();

        /// <summary>
        /// Filled by LoadFacadeDefinitions in file enumeration order. The setter replaces only this
        /// list, not the RefName dictionary below.
        /// </summary>
        static List<BuildingBuilder.FacadesDefinition> objectDefinitions = new List<BuildingBuilder.FacadesDefinition>();
        public static List<BuildingBuilder.FacadesDefinition> ObjectDefinitions { get => objectDefinitions; set => objectDefinitions = value; }

        /// <summary>
        /// Keyed by RefName. A later file with the same RefName overwrites the earlier entry here,
        /// while both stay in the list.
        /// </summary>
        static Dictionary<string, BuildingBuilder.FacadesDefinition> objectDefinitionsDictionary = new Dictionary<string, BuildingBuilder.FacadesDefinition>();
        private AirportPackageDataModel sceneryDataModel;

        /// <summary>
        /// Runs once, before the class is first used. If no game instance exists yet, the content
        /// manager stays null and only the JSON definitions are loaded, without textures.
        /// </summary>
        static ProceduralBuildingManager()
        {
            CreateFacadesData();
        }

        public BuildingBuilder buildingBuilder = new BuildingBuilder();
        public TaxiwayBuilder taxiwayBuilder = new TaxiwayBuilder();
        public TaxiwayBuilder pavementBuilder = new TaxiwayBuilder();

        /// <summary>
        /// Insertion order here is the order in which geometry is built.
        /// </summary>
        List<SceneryManagerProceduralBuildingItem> buildingList = new List<SceneryManagerProceduralBuildingItem>();
        /// <summary>
        /// Keyed by the item's own ID. Adding a second item with the same ID replaces the
        /// dictionary entry but appends another copy to the list.
        /// </summary>
        public Dictionary<int, SceneryManagerProceduralBuildingItem> buildingDictionary = new Dictionary<int, SceneryManagerProceduralBuildingItem>();
        List<SceneryManagerTaxiwayLine> taxiwayLineList = new List<SceneryManagerTaxiwayLine>();
        List<SceneryManagerPavementItem> pavementList = new List<SceneryManagerPavementItem>();

        public Airport Airport { get; internal set; }

        public MatrixD ReferenceTangentFrame { get; internal set; }

        public ProceduralBuildingManager(AirportPackageDataModel sceneryDataModel)
        {
            this.sceneryDataModel = sceneryDataModel;
        }

        /// <summary>
        /// An unknown facade name makes TryGetValue yield null, and CreateBuffers skips buildings
        /// without a definition. A null or empty name leaves whatever FacadeDefinition the item
        /// already had.
        /// </summary>
        internal int AddBuilding(string facadeName, SceneryManagerProceduralBuildingItem sceneryModelInfo)
        {
            dictionaryLock.EnterWriteLock();
            if (!string.IsNullOrEmpty(facadeName))
            {
                BuildingBuilder.FacadesDefinition facadeDefinition;
                objectDefinitionsDictionary.TryGetValue(facadeName, out facadeDefinition);
                sceneryModelInfo.FacadeDefinition = facadeDefinition;
            }
            // Both collections are updated under the same write lock, so the list and the
            // dictionary change together.
            buildingDictionary[sceneryModelInfo.ID] = sceneryModelInfo;
            buildingList.Add(sceneryModelInfo);
            dictionaryLock.ExitWriteLock();
            return count++;
        }

        internal void RemoveBuilding(int buildingModelID)
        {
            // List.Remove drops only the first list entry equal to the found item.
            if (buildingDictionary.TryGetValue(buildingModelID, out SceneryManagerProceduralBuildingItem info))
            {
                buildingDictionary.Remove(buildingModelID);
                buildingList.Remove(info);
            }
        }

        /// <summary>
        /// Called at the end of CreateBuffers, so each batch of lines and pavements feeds exactly
        /// one rebuild.
        /// </summary>
        internal void ClearTaxiwayAndPavementsGenerationData()
        {
            dictionaryLock.EnterWriteLock();
            taxiwayLineList.Clear();
            dictionaryLock.ExitWriteLock();

            dictionaryLock.EnterWriteLock();
            pavementList.Clear();
            dictionaryLock.ExitWriteLock();
        }

        /// <summary>
        /// A non-negative index inserts at that position and shifts later lines back; it must not
        /// exceed the list's Count. Order matters because lines are built in list order.
        /// </summary>
        internal int AddPaintedLine(SceneryManagerTaxiwayLine sceneryModelInfo, int index = -1)
        {
            dictionaryLock.EnterWriteLock();
            if (index >= 0)
            {
                taxiwayLineList.Insert(index, sceneryModelInfo);
            }
            else
            {
                taxiwayLineList.Add(sceneryModelInfo);
            }
            dictionaryLock.ExitWriteLock();
            return count++;
        }

        internal int AddPavement(SceneryManagerPavementItem sceneryModelInfo)
        {
            dictionaryLock.EnterWriteLock();
            pavementList.Add(sceneryModelInfo);
            dictionaryLock.ExitWriteLock();
            return count++;
        }

        /// <summary>
        /// Creates the content manager once, and only when the game instance exists. Later calls do
        /// nothing.
        /// </summary>
        public static void LoadTextureLibrary()
        {
            if (contentManager == null && InfiniteRunwayGame.Instance != null)
            {
                contentManager = new RenleLixContentManager(InfiniteRunwayGame.Instance.Services);
                contentManager.UseIsolatedStorage = true;
            }
        }

        /// <summary>
        /// Reads every .json file in the Facades folder. A missing folder leaves the definitions
        /// empty, and a file that fails to deserialize is skipped. The file name is stored so
        /// SaveFacadeDefinitions writes each definition back to the same file.
        /// </summary>
        static void LoadFacadeDefinitions()
        {
            // Paths are written with backslashes and converted for the platform here and in
            // SaveFacadeDefinitions.
            string todcDirectory = FileSystem.FixPathForPlatform(FileSystem.ContentRoot + "\\Content\\Airport Assets\\Facades\\");
            if (System.IO.Directory.Exists(todcDirectory))
            {
                foreach (string facadeFile in FileSystem.GetFiles(todcDirectory, "*.json"))
                {
                    try
                    {
                        BuildingBuilder.FacadesDefinition facadesDefinition = Serializer.DeserializeJsonFromFile<BuildingBuilder.FacadesDefinition>(facadeFile);
                        facadesDefinition.Filename = Path.GetFileName(facadeFile);
                        ObjectDefinitions.Add(facadesDefinition);
                        objectDefinitionsDictionary[facadesDefinition.RefName] = facadesDefinition;
                    }
                    catch (Exception)
                    {

                    }
                }
                foreach (var facadeDefinition in ObjectDefinitions.OrderBy(x => x.Name))
                {
                    foreach (var facade in facadeDefinition.Facades)
                    {
                        foreach (var vert in facade.VerticalSections)
                        {
                            // Gives each vertical section a reference back to the definition that
                            // owns it.
                            vert.ParentDefinition = facadeDefinition;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes every definition in the list back to its file. It also refreshes the RefName
        /// dictionary, so definitions added to ObjectDefinitions or renamed become findable by
        /// AddBuilding.
        /// </summary>
        public static void SaveFacadeDefinitions()
        {
            string todcDirectory = FileSystem.FixPathForPlatform(FileSystem.ContentRoot + "\\Content\\Airport Assets\\Facades\\");
            foreach (var definition in objectDefinitions)
            {
                objectDefinitionsDictionary[definition.RefName] = definition;
                Serializer.SerializeJsonToFile(todcDirectory + definition.Filename, definition);
            }
        }

        /// <summary>
        /// Loads the definitions first, then stops before any texture work if no content manager
        /// could be created. Texture names are relative to the Airport Assets folder. An exception
        /// while loading one definition's textures abandons only the rest of that definition.
        /// </summary>
        static void CreateFacadesData()
        {
            LoadFacadeDefinitions();

            LoadTextureLibrary();
            string content = FileSystem.FixPathForPlatform(FileSystem.ContentRoot + "\\Content\\Airport Assets\\");
            if (contentManager == null)
            {
                return;
            }
            foreach (var facadeDefinitions in ObjectDefinitions)
            {
                try
                {
                    Texture2D texture = null;
                    var filePath = FileSystem.FixPathForPlatform(content + facadeDefinitions.TextureName);
                    if (FileSystem.FileExists(filePath))
                    {
                        texture = contentManager.Load<Texture2D>(filePath);
                    }

                    AlbedoTextures.Add(texture);
                    facadeDefinitions.Albedo = texture;
                    // The PBR map sits next to the albedo, e.g. "Hangar.xnb" becomes
                    // "Hangar_PBR.xnb". The replacement ignores case, so "Hangar.XNB" also maps to
                    // "Hangar_PBR.xnb".
                    filePath = FileSystem.FixPathForPlatform(content + System.Text.RegularExpressions.Regex.Replace(facadeDefinitions.TextureName, ".xnb", "_PBR.xnb", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                    texture = null;
                    if (FileSystem.FileExists(filePath))
                    {
                        texture = contentManager.Load<Texture2D>(filePath);
                    }
                    GlossOcclusionMetalTextures.Add(texture);
                    facadeDefinitions.GlossOcclusionMetal = texture;

                    // Only the exact spellings ".xnb" and ".XNB" are rewritten, e.g. "Hangar.xnb"
                    // becomes "Hangar_Emissive.xnb". When the file is absent, Emissive is left
                    // unset.
                    filePath = content + facadeDefinitions.TextureName.Replace(".xnb", "_Emissive.xnb").Replace(".XNB", "_Emissive.xnb");
                    if (FileSystem.FileExists(filePath))
                    {
                        var emissiveMap = contentManager.Load<Texture2D>(filePath);
                        EmissiveTextures.Add(emissiveMap);
                        facadeDefinitions.Emissive = EmissiveTextures[EmissiveTextures.Count - 1];
                    }

                    // roof textures
                    texture = null;
                    filePath = FileSystem.FixPathForPlatform(content + facadeDefinitions.RoofTextureName);
                    if (FileSystem.FileExists(filePath))
                    {
                        texture = contentManager.Load<Texture2D>(filePath);
                    }
                    AlbedoTextures.Add(texture);
                    facadeDefinitions.RoofTextureAlbedo = texture;

                    // An explicit roof PBR name takes priority. Otherwise the name is derived from
                    // the roof albedo name, the same way as for the facade.
                    if (string.IsNullOrEmpty(facadeDefinitions.RoofTexturePBRName))
                    {
                        texture = null;
                        filePath = FileSystem.FixPathForPlatform(content + System.Text.RegularExpressions.Regex.Replace(facadeDefinitions.RoofTextureName, ".xnb", "_PBR.xnb", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                        if (FileSystem.FileExists(filePath))
                        {
                            texture = contentManager.Load<Texture2D>(filePath);
                        }
                        GlossOcclusionMetalTextures.Add(texture);
                        facadeDefinitions.RoofTextureGlossOcclusionMetal = texture;
                    }
                    else
                    {
                        texture = null;
                        filePath = FileSystem.FixPathForPlatform(content + facadeDefinitions.RoofTexturePBRName);
                        if (FileSystem.FileExists(filePath))
                        {
                            texture = contentManager.Load<Texture2D>(filePath);
                        }
                        GlossOcclusionMetalTextures.Add(texture);
                        facadeDefinitions.RoofTextureGlossOcclusionMetal = texture;
                    }

                    // The derived roof emissive path lowercases the whole roof name before the
                    // replacement, e.g. "Roofs\Flat.XNB" becomes "roofs\flat_Emissive.xnb".
                    if (string.IsNullOrEmpty(facadeDefinitions.RoofTextureEmissiveName))
                    {
                        filePath = content + facadeDefinitions.RoofTextureName.ToLower().Replace(".xnb", "_Emissive.xnb");
                    }
                    else
                    {
                        filePath = content + facadeDefinitions.RoofTextureEmissiveName;
                    }
                    if (FileSystem.FileExists(filePath))
                    {
                        var emissiveMap = contentManager.Load<Texture2D>(filePath);
                        EmissiveTextures.Add(emissiveMap);
                        facadeDefinitions.RoofTextureEmissive = EmissiveTextures[EmissiveTextures.Count - 1];
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        bool fastInvalidate;
        bool buildingCreated;

        /// <summary>
        /// Clearing buildingCreated makes the next Render rebuild everything. When fast is true,
        /// CreateBuffers skips the rebuild for as long as fastInvalidate stays set.
        /// </summary>
        internal void InvalidateBuildings(bool fast = false)
        {
            buildingCreated = false;
            fastInvalidate = fast;
        }

        /// <summary>
        /// Rebuilds the building, pavement and taxiway geometry in that order. Each builder is
        /// disposed and replaced, so only the newest buffers are drawn. atReferencePoint is reset
        /// before each group, so every builder picks its own frame.
        /// </summary>
        private void CreateBuffers()
        {
            if (!buildingCreated && !fastInvalidate)
            {
                // Set by the first building that qualifies, so the whole set shares one local
                // frame.
                bool atReferencePoint = false;

                // Calculation the transformation
                // matrix from the airport's
                // coordinate system to the world
                // coordinate system


                buildingBuilder?.Dispose();
                buildingBuilder = new BuildingBuilder();
                buildingBuilder.Begin();
                for (int i = 0; i < buildingList.Count; i++)
                {
                    var building = buildingList[i];
                    // A building needs at least three coordinates to form a footprint, and a
                    // resolved facade definition.
                    if (building.Coordinates.Count >= 3 && building.FacadeDefinition != null)
                    {
                        var points = building.Coordinates;
                        if (!atReferencePoint)
                        {
                            atReferencePoint = true;
                            MatrixD m1;
                            // The tangent frame is taken at the first corner of the first
                            // qualifying building, at that building's altitude. Its inverse is
                            // handed to the builder as the transform.
                            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(points[0].Location.Latitude), MathHelperD.ToRadians(points[0].Location.Longitude), building.Altitude, 0, 0, 0, out m1);
                            MatrixD m2 = MatrixD.Invert(m1);
                            buildingBuilder.SetTransform(m2);
                        }
                        buildingBuilder.ProcessBuilding(building);
                    }
                }
                // Roofs are added in a second pass, after the walls of every building have been
                // processed.
                for (int i = 0; i < buildingList.Count; i++)
                {
                    var building = buildingList[i];
                    if (building.Coordinates.Count >= 3 && building.FacadeDefinition != null)
                    {
                        var points = building.Coordinates;
                        if (!atReferencePoint)
                        {
                            atReferencePoint = true;
                            MatrixD m;
                            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(points[0].Location.Latitude), MathHelperD.ToRadians(points[0].Location.Longitude), building.Altitude, 0, 0, 0, out m);
                            buildingBuilder.SetTransform(m);
                        }
                        buildingBuilder.BuildRoof(building);
                    }
                }
                // Finalises the building geometry. The flag is set here and again after the
                // taxiway step.
                buildingBuilder.Build();
                buildingCreated = true;

                atReferencePoint = false;

                // The old pavement builder is disposed and replaced even when pavements are
                // hidden; Render then draws an empty builder.
                pavementBuilder?.Dispose();
                if (SceneryEditor.ShowPavements == SceneryEditor.ShowMode.On)
                {
                    pavementBuilder = new TaxiwayBuilder();
                    pavementBuilder.Begin();

                    for (int i = 0; i < pavementList.Count; i++)
                    {
                        var pavment = pavementList[i];

                        var pointsPavement = pavment.Coordinates;
                        // The pavement frame comes from the first coordinate of the first pavement
                        // in the list.
                        if (!atReferencePoint)
                        {
                            atReferencePoint = true;
                            MatrixD m;
                            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(pointsPavement[0].Location.Latitude), MathHelperD.ToRadians(pointsPavement[0].Location.Longitude), pavment.Altitude, 0, 0, 0, out m);
                            pavementBuilder.SetTransform(m);
                        }
                        pavementBuilder.BuildPavements(pavment);
                    }
                    pavementBuilder.Build();
                }
                else
                {
                    // With pavements hidden, an empty builder is still created and built, so
                    // Render always has a pavement builder to draw.
                    pavementBuilder = new TaxiwayBuilder();
                    pavementBuilder.Begin();
                    pavementBuilder.Build();
                }

                atReferencePoint = false;

                taxiwayBuilder?.Dispose();
                taxiwayBuilder = new TaxiwayBuilder();
                taxiwayBuilder.Begin();

                // Lines and satellite tiles use the externally set ReferenceTangentFrame rather
                // than a frame taken from the items.
                taxiwayBuilder.SetTransform(ReferenceTangentFrame);

                // Tiles are loaded from file on first use and cached in the data model's array, so
                // later rebuilds reuse them. The tile and path arrays must be at least as long as
                // the bounds list. The elevation comes from AirportEditorControl's static model,
                // not from sceneryDataModel.
                if (sceneryDataModel.CurrentSatelliteTileBounds.Count > 0 && SceneryEditor.ShowSatelliteBackground)
                {
                    for (var i = 0; i < sceneryDataModel.CurrentSatelliteTileBounds.Count; i++)
                    {
                        if (sceneryDataModel.CurrentSatelliteTiles[i] == null)
                        {
                            using (var stream = FileSystem.OpenFile(sceneryDataModel.CurrentSatelliteTilePaths[i]))
                            {
                                sceneryDataModel.CurrentSatelliteTiles[i] = Texture2D.FromStream(InfiniteRunwayGame.Instance.GraphicsDevice, stream);
                            }
                        }
                        var bounds = sceneryDataModel.CurrentSatelliteTileBounds[i];
                        taxiwayBuilder.AddSatelliteTile(sceneryDataModel.CurrentSatelliteTiles[i], bounds, AirportEditorControl.SceneryDataModel.Airport.ElevationInMeters);
                    }
                }

                // Pavement-variant lines are never built. Runway-variant lines need both
                // ShowRunways and ShowTaxiwayLines, and other lines need ShowTaxiwayLines. With
                // only ShowRunways on, no line is built.
                if (SceneryEditor.ShowTaxiwayLines || SceneryEditor.ShowRunways)
                {
                    for (int i = 0; i < taxiwayLineList.Count; i++)
                    {
                        if (taxiwayLineList[i] != null)
                        {
                            var taxiwayLine = taxiwayLineList[i];

                            if (taxiwayLine.PaintLineType != LineType.LinePavementVariant)
                            {
                                if (taxiwayLine.PaintLineType != LineType.LineRunwayVariant || SceneryEditor.ShowRunways)
                                {
                                    if (SceneryEditor.ShowTaxiwayLines)
                                    {
                                        taxiwayBuilder.BuildLine(taxiwayLine);
                                    }
                                }
                            }
                        }
                    }
                }

                taxiwayBuilder.Build();

                buildingCreated = true;

                // Lines and pavements are consumed by this rebuild; the buildings stay for later
                // rebuilds.
                ClearTaxiwayAndPavementsGenerationData();
            }
        }

        /// <summary>
        /// Each access returns a new delegate that forwards a builder's flushed batch to the
        /// matching static draw method.
        /// </summary>
        Action<BuildingBuilder.DrawCommand[], int, VertexBuffer, int, IndexBuffer, int> flushActionBuildings
        {
            get
            {
                return (drawCommands, drawCommandCount, vertexBuffer, vertexCount, indexBuffer, indexCount) =>
                {
                    DrawBuildings(drawCommands, drawCommandCount, vertexBuffer, vertexCount, indexBuffer, indexCount);
                };
            }
        }

        Action<BuildingBuilder.DrawCommand[], int, VertexBuffer, int, IndexBuffer, int> flushActionTaxiwayLines
        {
            get
            {
                return (drawCommands, drawCommandCount, vertexBuffer, vertexCount, indexBuffer, indexCount) =>
                {
                    DrawTaxiwayLines(drawCommands, drawCommandCount, vertexBuffer, vertexCount, indexBuffer, indexCount);
                };
            }
        }

        Action<BuildingBuilder.DrawCommand[], int, VertexBuffer, int, IndexBuffer, int> flushActionPavements
        {
            get
            {
                return (drawCommands, drawCommandCount, vertexBuffer, vertexCount, indexBuffer, indexCount) =>
                {
                    DrawPavements(drawCommands, drawCommandCount, vertexBuffer, vertexCount, indexBuffer, indexCount);
                };
            }
        }

        static void DrawBuildings(BuildingBuilder.DrawCommand[] drawCommands, int drawCommandCount, VertexBuffer vertexBuffer, int vertexCount, IndexBuffer indexBuffer, int indexCount)
        {
            Renderer.BatchBuildings(drawCommands, drawCommandCount, vertexBuffer, vertexCount, indexBuffer, indexCount);
        }

        /// <summary>
        /// Lines are batched with the same Renderer.Type.Pavement value as pavements.
        /// </summary>
        static void DrawTaxiwayLines(BuildingBuilder.DrawCommand[] drawCommands, int drawCommandCount, VertexBuffer vertexBuffer, int vertexCount, IndexBuffer indexBuffer, int indexCount)
        {
            Renderer.BatchTaxiways(drawCommands, drawCommandCount, vertexBuffer, vertexCount, indexBuffer, indexCount, Renderer.Type.Pavement);
        }

        static void DrawPavements(BuildingBuilder.DrawCommand[] drawCommands, int drawCommandCount, VertexBuffer vertexBuffer, int vertexCount, IndexBuffer indexBuffer, int indexCount)
        {
            Renderer.BatchTaxiways(drawCommands, drawCommandCount, vertexBuffer, vertexCount, indexBuffer, indexCount, Renderer.Type.Pavement);
        }

        /// <summary>
        /// Rebuilds first if invalidated, then draws pavements, lines and buildings, in that order.
        /// </summary>
        public void Render()
        {
            CreateBuffers();
            pavementBuilder.Draw(flushActionPavements);
            taxiwayBuilder.Draw(flushActionTaxiwayLines);
            buildingBuilder.Draw(flushActionBuildings);
        }

        /// <summary>
        /// Disposes the three builders and clears Airport. The static facade definitions and
        /// textures are kept.
        /// </summary>
        internal void Destroy()
        {
            buildingBuilder.Dispose();
            taxiwayBuilder.Dispose();
            pavementBuilder.Dispose();
            Airport = null;
        }
    }
}
