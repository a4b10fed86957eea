using System.Collections.Generic;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// The aircraft's models among the scene's models, kept like an airport's scenery models: an
    /// object per model instance, with its place, the ground under it and whether it is shown, in
    /// packed arrays that are submitted to the models each frame.
    /// </summary>
    public partial class AircraftManager {
        private static readonly List<SceneryManagerModelItem> objects = new List<SceneryManagerModelItem>();
        private static int[] modelIDs = new int[16];
        private static MatrixD[] transforms = new MatrixD[16];
        private static double[] groundElevations = new double[16];
        private static bool[] visibility = new bool[16];

        /// <summary>
        /// Creates an instance of the model (-1 when it cannot be loaded), shown, and returns its
        /// object's ID.
        /// </summary>
        public static int AddSceneryObject(ModelInfo model, AircraftDataModel dataModel) {
            int modelID = SceneryModelManager.Create(model);
            if (modelID == -1)
                return -1;
            SceneryManagerModelItem item = new SceneryManagerModelItem {
                ID = UniqueIDHelper.GetUniqueID(),
                ModelID = modelID,
                Name = dataModel.Name,
                ModelName = model.ModelPath,
                Radius = SceneryModelManager.GetBoundingRadius(modelID),
                ObjectType = SceneryObjectType.Model
            };
            int index = objects.Count;
            if (index == modelIDs.Length) {
                System.Array.Resize(ref modelIDs, index * 2);
                System.Array.Resize(ref transforms, index * 2);
                System.Array.Resize(ref groundElevations, index * 2);
                System.Array.Resize(ref visibility, index * 2);
            }
            objects.Add(item);
            modelIDs[index] = modelID;
            transforms[index] = MatrixD.Identity;
            groundElevations[index] = 0;
            visibility[index] = true;
            return item.ID;
        }

        public static SceneryManagerItemBase GetObjectInfo(int id) {
            return objects.Find(x => x.ID == id);
        }

        public static void SetTransform(int id, ref MatrixD transform) {
            transforms[IndexOf(id)] = transform;
        }

        public static void UpdateGroundElevation(int id, double groundElevation) {
            groundElevations[IndexOf(id)] = groundElevation;
        }

        public static void SetVisibility(int id, bool visible) {
            visibility[IndexOf(id)] = visible;
        }

        /// <summary>
        /// Destroys the object's model instance; the last object moves into its place.
        /// </summary>
        public static void DeleteObject(int id) {
            int index = IndexOf(id);
            if (index == -1)
                return;
            SceneryModelManager.Destroy(modelIDs[index]);
            int last = objects.Count - 1;
            objects[index] = objects[last];
            modelIDs[index] = modelIDs[last];
            transforms[index] = transforms[last];
            groundElevations[index] = groundElevations[last];
            visibility[index] = visibility[last];
            objects.RemoveAt(last);
            UniqueIDHelper.ReleaseUniqueID(id);
        }

        /// <summary>
        /// Submits the shown aircraft models for this frame.
        /// </summary>
        public static void Render() {
            SceneryModelManager.Submit(modelIDs, transforms, groundElevations, visibility, objects.Count);
        }

        private static int IndexOf(int id) {
            return objects.FindIndex(x => x.ID == id);
        }
    }
}
