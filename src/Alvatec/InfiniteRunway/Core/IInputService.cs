/*
 * Holds simulator commands and flight commands. Commands has no setter, but it returns a List that
 * callers can still modify.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IInputService
    {
        List<SimulatorCommand> Commands { get; }

        FlightCommands FlightCommands { get; set; }

        void RegisterCommand(SimulatorCommand command);
    }
}
