namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Maps instrument slots onto the meshes of aircraft and scenery models.
    /// </summary>
    public static partial class InstrumentManager
    {
        /// <summary>
        /// An empty name applies the whole canvas with an invalid handle. An unknown name does
        /// nothing.
        /// </summary>
        public static  void ApplyInstrument(string name, string node, AircraftModel model)
        {
            if (string.IsNullOrEmpty(name))
            {
                model.ApplyInstrumentTexture(InstrumentHandle.Invalid, CanvaTexture, node);
                return;
            }

            int handle;

            if (instrumentByName.TryGetValue(name, out handle))
            {
                ref Instrument instrument = ref instruments[handle];

                model.ApplyInstrumentTexture((InstrumentHandle)handle, CanvaTexture, node);
            }
        }

        /// <summary>
        /// This does nothing when the node is not found in the scenery model (bone index -1).
        /// </summary>
        public static void ApplyInstrument(string name, string nodeName, int sceneryModelID)
        {
            if (string.IsNullOrEmpty(name))
            {
                int nodeId = SceneryModelManager.GetBoneIndex(sceneryModelID, nodeName);

                if (nodeId != -1)
                {
                    SceneryModelManager.SetInstrumentMaterial(sceneryModelID, nodeId, CanvaTexture, InstrumentHandle.Invalid);
                }

                return;
            }

            int handle;

            if (instrumentByName.TryGetValue(name, out handle))
            {
                ref Instrument instrument = ref instruments[handle];

                int nodeId = SceneryModelManager.GetBoneIndex(sceneryModelID, nodeName);

                if (nodeId != -1)
                {
                    SceneryModelManager.SetInstrumentMaterial(sceneryModelID, nodeId, CanvaTexture, (InstrumentHandle)handle);
                }
            }
        }
    }
}
