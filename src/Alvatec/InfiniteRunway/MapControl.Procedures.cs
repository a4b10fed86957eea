/*
 * Gives MapControl a field that holds its ATC procedure selection control.
 */
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    public sealed partial class MapControl
    {
        private ATCMapProceduresSelectionControl procedureSelectionControl;
    }
}
