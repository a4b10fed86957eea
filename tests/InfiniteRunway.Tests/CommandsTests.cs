/*
 * Checks that an axis bound to a command through the input service runs that command once for each
 * new value, and that it stops running it while commands are disabled or after the axis is bound
 * elsewhere. The test counts CommandExecuted events for SetThrottle and drives the service with
 * Update calls. The axis must be assigned before its value changes, because each Update compares
 * the axis against what it last saw.
 */
using System;
using System.Linq;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Input;
using Xunit;

namespace InfiniteRunway.Tests
{
    // The commands register with the one input service, which the aircraft tests use too.
    [Collection("Aircraft")]
    public class CommandsTests
    {
        /// <summary>
        /// An axis with no device behind it: the test writes Value directly, so each Update reads a
        /// value chosen by the test.
        /// </summary>
        class TestAxis : IControllerAxis
        {
            public int Index { get; set; }
            public IController Controller { get; set; }
            public string Name { get; set; }
            public JoystickAxisType Axis { get; set; }
            public int Value { get; set; }
        }

        [Fact]
        public void BoundAxisRunsItsCommandOncePerNewValue()
        {
            InputService input = new InputService(IntPtr.Zero);
            CommandsManager commands = new CommandsManager();
            commands.Initialize();
            int runs = 0;
            commands.CommandExecuted += (s, e) => { if (e.Command.Command == "SetThrottle") runs++; };
            SimulatorCommand throttle = input.Commands.Single(c => c.Name == "SetThrottle");
            int lastValue = 0;
            throttle.AxisValueChanged = (id, value) => lastValue = (int)value;
            TestAxis axis = new TestAxis();
            input.AssignAxis(throttle, axis);

            axis.Value = 700;
            input.Update(0.016f);
            // The second Update sees the same 700, so runs stays at 1 and lastValue holds 700.
            input.Update(0.016f);
            Assert.Equal(1, runs);
            Assert.Equal(700, lastValue);

            // Disabled commands ignore input; bound to another command, the axis leaves this one.
            input.DisableCommands = true;
            axis.Value = 100;
            input.Update(0.016f);
            Assert.Equal(1, runs);
            input.DisableCommands = false;
            // The value changed to 100 while commands were disabled. Once the axis is rebound to
            // CameraZoomIn, that change no longer reaches SetThrottle, so runs stays at 1.
            input.AssignAxis(input.Commands.Single(c => c.Name == "CameraZoomIn"), axis);
            input.Update(0.016f);
            Assert.Equal(1, runs);
        }
    }
}
