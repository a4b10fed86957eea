/*
 * Binds a named instrument to a named node of a scenery model by giving that node the shared
 * canvas texture along with the instrument's handle.
 */
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Maps instrument slots onto the meshes of aircraft and scenery models.
    /// </summary>
    public static partial class InstrumentManager
    {
        public static void ApplyInstrument(string name, string nodeName, int sceneryModelID)
        {
            // An empty or null name still gives the node the canvas texture, but with the invalid
            // handle, so no instrument is tied to it.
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

            // A name that is not registered leaves the model untouched.
            if (instrumentByName.TryGetValue(name, out handle))
            {
                ref Instrument instrument = ref instruments[handle];

                int nodeId = SceneryModelManager.GetBoneIndex(sceneryModelID, nodeName);

                // A bone index of -1 means the model has no such node, and nothing is set.
                if (nodeId != -1)
                {
                    SceneryModelManager.SetInstrumentMaterial(sceneryModelID, nodeId, CanvaTexture, (InstrumentHandle)handle);
                }
            }
        }
    }
}
