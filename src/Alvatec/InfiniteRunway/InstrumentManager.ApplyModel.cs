/*
 * Binds an instrument to an aircraft model, which resolves the node name itself, passing the
 * canvas texture with the instrument's handle or, for an empty name, the invalid handle.
 */
namespace Alvatec.InfiniteRunway
{
    public static partial class InstrumentManager
    {
        public static  void ApplyInstrument(string name, string node, AircraftModel model)
        {
            if (string.IsNullOrEmpty(name))
            {
                model.ApplyInstrumentTexture(InstrumentHandle.Invalid, CanvaTexture, node);
                return;
            }

            int handle;

            // Unknown names are ignored.
            if (instrumentByName.TryGetValue(name, out handle))
            {
                ref Instrument instrument = ref instruments[handle];

                model.ApplyInstrumentTexture((InstrumentHandle)handle, CanvaTexture, node);
            }
        }
    }
}
