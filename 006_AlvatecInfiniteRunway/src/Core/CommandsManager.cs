using System;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Holds one SimulatorCommand per user action, grouped as flight controls, cameras, radio and
    /// ATC, ground and surfaces, lights, flight plan, autopilot, engines and display. Each command
    /// is built once in Initialize and stored in a private field. The CommandExecuted event is how
    /// other parts of the simulator learn that a command ran.
    /// </summary>
    public class CommandsManager
    {
        SimulatorCommand rollLeftCommand;

        SimulatorCommand rollRightCommand;

        SimulatorCommand pitchUpCommand;

        SimulatorCommand pitchDownCommand;

        SimulatorCommand throttleUpCommand;

        SimulatorCommand throttleDownCommand;

        SimulatorCommand resetControlSurfacesCommand;

        SimulatorCommand elevatorTrimUpCommand;

        SimulatorCommand elevatorTrimDownCommand;

        SimulatorCommand setThrottleCommand;

        SimulatorCommand setCockpitCameraCommand;

        SimulatorCommand setVirtualCockpitCameraCommand;

        SimulatorCommand setTowerCameraCommand;

        SimulatorCommand setOnboardCameraCommand;

        SimulatorCommand setFlyByCameraCommand;

        SimulatorCommand setFollowCameraCommand;

        SimulatorCommand nextCameraCommand;

        SimulatorCommand previousCameraCommand;

        SimulatorCommand cameraMoveLeft;

        SimulatorCommand cameraMoveRight;

        SimulatorCommand cameraMoveDown;

        SimulatorCommand cameraMoveUp;

        SimulatorCommand cameraMoveHorizontal;

        SimulatorCommand cameraMoveVertical;

        SimulatorCommand cameraZoomIn;

        SimulatorCommand cameraZoomOut;

        SimulatorCommand cameraReset;

        SimulatorCommand setCOMFrequenciesCommand;

        SimulatorCommand toggleATCWindowCommand;

        SimulatorCommand atcEntry1Command;

        SimulatorCommand atcEntry2Command;

        SimulatorCommand atcEntry3Command;

        SimulatorCommand atcEntry4Command;

        SimulatorCommand atcEntry5Command;

        SimulatorCommand atcEntry6Command;

        SimulatorCommand atcEntry7Command;

        SimulatorCommand atcEntry8Command;

        SimulatorCommand atcEntry9Command;

        SimulatorCommand atcEntry10Command;

        SimulatorCommand brakesCommand;

        SimulatorCommand parkingBrakesCommand;

        SimulatorCommand flapsDown;

        SimulatorCommand flapsUp;

        SimulatorCommand flapsFullDown;

        SimulatorCommand flapsFullUp;

        SimulatorCommand setFlapsState;

        SimulatorCommand spoilers;

        SimulatorCommand landingGear;

        SimulatorCommand pushbackCommand;

        SimulatorCommand fuelDumpCommand;

        SimulatorCommand reverseThrust;

        SimulatorCommand taxiLightsCommand;

        SimulatorCommand landingLightsCommand;

        SimulatorCommand strobeLightsCommand;

        SimulatorCommand beaconLightsCommand;

        SimulatorCommand navLightsCommand;

        SimulatorCommand setTaxiLightsCommand;

        SimulatorCommand setLandingLightsCommand;

        SimulatorCommand setStrobeLightsCommand;

        SimulatorCommand setBeaconLightsCommand;

        SimulatorCommand setNavLightsCommand;

        SimulatorCommand addWaypointsCommand;

        SimulatorCommand clearFlightPlanCommand;

        SimulatorCommand activateFlightPlanLegCommand;

        SimulatorCommand autopilotToggleCommand;

        SimulatorCommand autopilotSetStateCommand;

        SimulatorCommand autopilotSetHeadingCommand;

        SimulatorCommand autopilotSetAltitudeCommand;

        SimulatorCommand autopilotSetVSCommand;

        SimulatorCommand autopilotSetSpeedCommand;

        SimulatorCommand autopilotSetHeadingStateCommand;

        SimulatorCommand autopilotSetAltitudeStateCommand;

        SimulatorCommand autopilotSetVSStateCommand;

        SimulatorCommand autopilotSetSpeedStateCommand;

        SimulatorCommand autopilotSetApproachModeStateCommand;

        SimulatorCommand autopilotSetLNavApproachModeStateCommand;

        SimulatorCommand autoStart;

        SimulatorCommand startEngine;

        SimulatorCommand stopEngine;

        SimulatorCommand toggleHUD;

        SimulatorCommand toggleFlightPathVector;

        SimulatorCommand togglePause;

        /// <summary>
        /// Raised only through NotifyCommandExecuted, so a command execution that does not call
        /// that method reaches no listener.
        /// </summary>
        public event EventHandler<CommandExecutedEventArgs> CommandExecuted;

        /// <summary>
        /// Every command property is write-only. Code outside this class can replace a command but
        /// cannot read it back through these properties. The getter-less shape repeats for every
        /// property below.
        /// </summary>
        public SimulatorCommand RollLeftCommand
        {
            set { rollLeftCommand = value; }
        }

        public SimulatorCommand RollRightCommand
        {
            set { rollRightCommand = value; }
        }

        public SimulatorCommand PitchUpCommand
        {
            set { pitchUpCommand = value; }
        }

        public SimulatorCommand PitchDownCommand
        {
            set { pitchDownCommand = value; }
        }

        public SimulatorCommand ThrottleUpCommand
        {
            set { throttleUpCommand = value; }
        }

        public SimulatorCommand ThrottleDownCommand
        {
            set { throttleDownCommand = value; }
        }

        public SimulatorCommand ResetControlSurfacesCommand
        {
            set { resetControlSurfacesCommand = value; }
        }

        public SimulatorCommand ElevatorTrimUpCommand
        {
            set { elevatorTrimUpCommand = value; }
        }

        public SimulatorCommand ElevatorTrimDownCommand
        {
            set { elevatorTrimDownCommand = value; }
        }

        public SimulatorCommand SetThrottleCommand
        {
            set { setThrottleCommand = value; }
        }

        public SimulatorCommand SetCockpitCameraCommand
        {
            set { setCockpitCameraCommand = value; }
        }

        public SimulatorCommand SetVirtualCockpitCameraCommand
        {
            set { setVirtualCockpitCameraCommand = value; }
        }

        public SimulatorCommand SetTowerCameraCommand
        {
            set { setTowerCameraCommand = value; }
        }

        public SimulatorCommand SetOnboardCameraCommand
        {
            set { setOnboardCameraCommand = value; }
        }

        public SimulatorCommand SetFlyByCameraCommand
        {
            set { setFlyByCameraCommand = value; }
        }

        public SimulatorCommand SetFollowCameraCommand
        {
            set { setFollowCameraCommand = value; }
        }

        public SimulatorCommand NextCameraCommand
        {
            set { nextCameraCommand = value; }
        }

        public SimulatorCommand PreviousCameraCommand
        {
            set { previousCameraCommand = value; }
        }

        public SimulatorCommand CameraMoveLeft
        {
            set { cameraMoveLeft = value; }
        }

        public SimulatorCommand CameraMoveRight
        {
            set { cameraMoveRight = value; }
        }

        public SimulatorCommand CameraMoveDown
        {
            set { cameraMoveDown = value; }
        }

        public SimulatorCommand CameraMoveUp
        {
            set { cameraMoveUp = value; }
        }

        public SimulatorCommand CameraMoveHorizontal
        {
            set { cameraMoveHorizontal = value; }
        }

        public SimulatorCommand CameraMoveVertical
        {
            set { cameraMoveVertical = value; }
        }

        public SimulatorCommand CameraZoomIn
        {
            set { cameraZoomIn = value; }
        }

        public SimulatorCommand CameraZoomOut
        {
            set { cameraZoomOut = value; }
        }

        public SimulatorCommand CameraReset
        {
            set { cameraReset = value; }
        }

        public SimulatorCommand SetCOMFrequenciesCommand
        {
            set { setCOMFrequenciesCommand = value; }
        }

        public SimulatorCommand ToggleATCWindowCommand
        {
            set { toggleATCWindowCommand = value; }
        }

        public SimulatorCommand ATCEntry1Command
        {
            set { atcEntry1Command = value; }
        }

        public SimulatorCommand ATCEntry2Command
        {
            set { atcEntry2Command = value; }
        }

        public SimulatorCommand ATCEntry3Command
        {
            set { atcEntry3Command = value; }
        }

        public SimulatorCommand ATCEntry4Command
        {
            set { atcEntry4Command = value; }
        }

        public SimulatorCommand ATCEntry5Command
        {
            set { atcEntry5Command = value; }
        }

        public SimulatorCommand ATCEntry6Command
        {
            set { atcEntry6Command = value; }
        }

        public SimulatorCommand ATCEntry7Command
        {
            set { atcEntry7Command = value; }
        }

        public SimulatorCommand ATCEntry8Command
        {
            set { atcEntry8Command = value; }
        }

        public SimulatorCommand ATCEntry9Command
        {
            set { atcEntry9Command = value; }
        }

        public SimulatorCommand ATCEntry10Command
        {
            set { atcEntry10Command = value; }
        }

        public SimulatorCommand BrakesCommand
        {
            set { brakesCommand = value; }
        }

        public SimulatorCommand ParkingBrakesCommand
        {
            set { parkingBrakesCommand = value; }
        }

        public SimulatorCommand FlapsDown
        {
            set { flapsDown = value; }
        }

        public SimulatorCommand FlapsUp
        {
            set { flapsUp = value; }
        }

        public SimulatorCommand FlapsFullDown
        {
            set { flapsFullDown = value; }
        }

        public SimulatorCommand FlapsFullUp
        {
            set { flapsFullUp = value; }
        }

        public SimulatorCommand SetFlapsState
        {
            set { setFlapsState = value; }
        }

        public SimulatorCommand Spoilers
        {
            set { spoilers = value; }
        }

        public SimulatorCommand LandingGear
        {
            set { landingGear = value; }
        }

        public SimulatorCommand PushbackCommand
        {
            set { pushbackCommand = value; }
        }

        public SimulatorCommand FuelDumpCommand
        {
            set { fuelDumpCommand = value; }
        }

        public SimulatorCommand ReverseThrust
        {
            set { reverseThrust = value; }
        }

        public SimulatorCommand TaxiLightsCommand
        {
            set { taxiLightsCommand = value; }
        }

        public SimulatorCommand LandingLightsCommand
        {
            set { landingLightsCommand = value; }
        }

        public SimulatorCommand StrobeLightsCommand
        {
            set { strobeLightsCommand = value; }
        }

        public SimulatorCommand BeaconLightsCommand
        {
            set { beaconLightsCommand = value; }
        }

        public SimulatorCommand NavLightsCommand
        {
            set { navLightsCommand = value; }
        }

        public SimulatorCommand SetTaxiLightsCommand
        {
            set { setTaxiLightsCommand = value; }
        }

        public SimulatorCommand SetLandingLightsCommand
        {
            set { setLandingLightsCommand = value; }
        }

        public SimulatorCommand SetStrobeLightsCommand
        {
            set { setStrobeLightsCommand = value; }
        }

        public SimulatorCommand SetBeaconLightsCommand
        {
            set { setBeaconLightsCommand = value; }
        }

        public SimulatorCommand SetNavLightsCommand
        {
            set { setNavLightsCommand = value; }
        }

        public SimulatorCommand AddWaypointsCommand
        {
            set { addWaypointsCommand = value; }
        }

        public SimulatorCommand ClearFlightPlanCommand
        {
            set { clearFlightPlanCommand = value; }
        }

        public SimulatorCommand ActivateFlightPlanLegCommand
        {
            set { activateFlightPlanLegCommand = value; }
        }

        public SimulatorCommand AutopilotToggleCommand
        {
            set { autopilotToggleCommand = value; }
        }

        public SimulatorCommand AutopilotSetStateCommand
        {
            set { autopilotSetStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetHeadingCommand
        {
            set { autopilotSetHeadingCommand = value; }
        }

        public SimulatorCommand AutopilotSetAltitudeCommand
        {
            set { autopilotSetAltitudeCommand = value; }
        }

        public SimulatorCommand AutopilotSetVSCommand
        {
            set { autopilotSetVSCommand = value; }
        }

        public SimulatorCommand AutopilotSetSpeedCommand
        {
            set { autopilotSetSpeedCommand = value; }
        }

        public SimulatorCommand AutopilotSetHeadingStateCommand
        {
            set { autopilotSetHeadingStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetAltitudeStateCommand
        {
            set { autopilotSetAltitudeStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetVSStateCommand
        {
            set { autopilotSetVSStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetSpeedStateCommand
        {
            set { autopilotSetSpeedStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetApproachModeStateCommand
        {
            set { autopilotSetApproachModeStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetLNavApproachModeStateCommand
        {
            set { autopilotSetLNavApproachModeStateCommand = value; }
        }

        public SimulatorCommand AutoStart
        {
            set { autoStart = value; }
        }

        public SimulatorCommand StartEngine
        {
            set { startEngine = value; }
        }

        public SimulatorCommand StopEngine
        {
            set { stopEngine = value; }
        }

        public SimulatorCommand ToggleHUD
        {
            set { toggleHUD = value; }
        }

        public SimulatorCommand ToggleFlightPathVector
        {
            set { toggleFlightPathVector = value; }
        }

        public SimulatorCommand TogglePause
        {
            set { togglePause = value; }
        }

        /// <summary>
        /// Must run before any command field is used. Until then every field is null. Each property
        /// is assigned through its setter, so calling Initialize again replaces every command with
        /// a new instance. Any reference taken to an earlier instance keeps pointing at the old
        /// command.
        /// </summary>
        public void Initialize()
        {
            // Discrete commands use the single-argument form, where the action receives a
            // parameter list. Continuous commands, such as SetThrottle and the camera moves and
            // zooms, use the two-argument (value, dt) form instead. So SimulatorCommand accepts
            // both action shapes, and a command that changes from one group to the other must also
            // change its lambda signature.
            RollLeftCommand = new SimulatorCommand("RollLeft", paramList =>
            {
            });

            RollRightCommand = new SimulatorCommand("RollRight", paramList =>
            {
            });

            PitchUpCommand = new SimulatorCommand("PitchUp", paramList =>
            {
            });

            PitchDownCommand = new SimulatorCommand("PitchDown", paramList =>
            {
            });

            ThrottleUpCommand = new SimulatorCommand("ThrottleUp", paramList =>
            {
            });

            ThrottleDownCommand = new SimulatorCommand("ThrottleDown", paramList =>
            {
            });

            ResetControlSurfacesCommand = new SimulatorCommand("ResetControlSurfaces", paramList =>
            {
            });

            ElevatorTrimUpCommand = new SimulatorCommand("ElevatorTrimUp", paramList =>
            {
            });

            ElevatorTrimDownCommand = new SimulatorCommand("ElevatorTrimDown", paramList =>
            {
            });

            // Uses the (value, dt) form, like the camera move and zoom commands, so its action
            // takes a value together with a time step instead of a parameter list.
            SetThrottleCommand = new SimulatorCommand("SetThrottle", (value, dt) =>
            {
            });

            SetCockpitCameraCommand = new SimulatorCommand("SetCockpitCamera", paramList =>
            {
            });

            SetVirtualCockpitCameraCommand = new SimulatorCommand("SetVirtualCockpitCamera", paramList =>
            {
            });

            SetTowerCameraCommand = new SimulatorCommand("SetTowerCamera", paramList =>
            {
            });

            SetOnboardCameraCommand = new SimulatorCommand("SetOnboardCamera", paramList =>
            {
            });

            SetFlyByCameraCommand = new SimulatorCommand("SetFlyByCamera", paramList =>
            {
            });

            SetFollowCameraCommand = new SimulatorCommand("SetFollowCamera", paramList =>
            {
            });

            NextCameraCommand = new SimulatorCommand("NextCamera", paramList =>
            {
            });

            PreviousCameraCommand = new SimulatorCommand("PreviousCamera", paramList =>
            {
            });

            // The camera move and zoom commands take a value and a time step. A handler can then
            // scale the movement by elapsed time instead of applying a fixed step per call.
            CameraMoveLeft = new SimulatorCommand("CameraMoveLeft", (value, dt) =>
            {
            });

            CameraMoveRight = new SimulatorCommand("CameraMoveRight", (value, dt) =>
            {
            });

            CameraMoveDown = new SimulatorCommand("CameraMoveDown", (value, dt) =>
            {
            });

            CameraMoveUp = new SimulatorCommand("CameraMoveUp", (value, dt) =>
            {
            });

            CameraMoveHorizontal = new SimulatorCommand("CameraMoveHorizontal", (value, dt) =>
            {
            });

            CameraMoveVertical = new SimulatorCommand("CameraMoveVertical", (value, dt) =>
            {
            });

            CameraZoomIn = new SimulatorCommand("CameraZoomIn", (value, dt) =>
            {
            });

            CameraZoomOut = new SimulatorCommand("CameraZoomOut", (value, dt) =>
            {
            });

            // Unlike the move and zoom commands above it, CameraReset uses the parameter-list
            // form.
            CameraReset = new SimulatorCommand("CameraReset", paramList =>
            {
            });

            // The radio and ATC commands name their parameter "list" instead of "paramList". The
            // shape is the same single-argument form.
            SetCOMFrequenciesCommand = new SimulatorCommand("SetCOMFrequencies", (list) =>
            {

            });

            ToggleATCWindowCommand = new SimulatorCommand("ToggleATCWindow", (list) =>
            {
            });

            // Ten fixed ATC entry commands, named ATCEntry1 through ATCEntry10. Adding an eleventh
            // entry needs a new field, a new property and a new line here.
            ATCEntry1Command = new SimulatorCommand("ATCEntry1", (list) =>
            {
            });

            ATCEntry2Command = new SimulatorCommand("ATCEntry2", (list) =>
            {
            });

            ATCEntry3Command = new SimulatorCommand("ATCEntry3", (list) =>
            {
            });

            ATCEntry4Command = new SimulatorCommand("ATCEntry4", (list) =>
            {
            });

            ATCEntry5Command = new SimulatorCommand("ATCEntry5", (list) =>
            {
            });

            ATCEntry6Command = new SimulatorCommand("ATCEntry6", (list) =>
            {
            });

            ATCEntry7Command = new SimulatorCommand("ATCEntry7", (list) =>
            {
            });

            ATCEntry8Command = new SimulatorCommand("ATCEntry8", (list) =>
            {
            });

            ATCEntry9Command = new SimulatorCommand("ATCEntry9", (list) =>
            {
            });

            ATCEntry10Command = new SimulatorCommand("ATCEntry10", (list) =>
            {
            });


            BrakesCommand = new SimulatorCommand("Brakes", paramList =>
            {
            });
            ParkingBrakesCommand = new SimulatorCommand("ParkingBrakes", paramList =>
            {
            });
            FlapsDown = new SimulatorCommand("FlapsDown", paramList =>
            {
            });
            FlapsUp = new SimulatorCommand("FlapsUp", paramList =>
            {
            });
            FlapsFullDown = new SimulatorCommand("FlapsFullDown", paramList =>
            {
            });
            FlapsFullUp = new SimulatorCommand("FlapsFullUp", paramList =>
            {
            });
            // SetFlapsState uses the parameter-list form, while FlapsDown, FlapsUp, FlapsFullDown
            // and FlapsFullUp step or jump without needing one.
            SetFlapsState = new SimulatorCommand("SetFlapsState", paramList =>
            {
            });
            Spoilers = new SimulatorCommand("Spoilers", paramList =>
            {
            });
            LandingGear = new SimulatorCommand("LandingGear", paramList =>
            {
            });
            PushbackCommand = new SimulatorCommand("Pushback", paramList =>
            {
            });
            FuelDumpCommand = new SimulatorCommand("FuelDump", paramList =>
            {
            });
            ReverseThrust = new SimulatorCommand("ReverseThrust", paramList =>
            {
            });

            // Each light has a toggle command, like TaxiLights, and a matching Set command, like
            // SetTaxiLights. Keep the two lists of five in step when adding a light.
            TaxiLightsCommand = new SimulatorCommand("TaxiLights", paramList => { });
            LandingLightsCommand = new SimulatorCommand("LandingLights", paramList => { });
            StrobeLightsCommand = new SimulatorCommand("StrobeLights", paramList => { });
            BeaconLightsCommand = new SimulatorCommand("BeaconLights", paramList => { });
            NavLightsCommand = new SimulatorCommand("NavLights", paramList => { });
            SetTaxiLightsCommand = new SimulatorCommand("SetTaxiLights", paramList => { });
            SetLandingLightsCommand = new SimulatorCommand("SetLandingLights", paramList => { });
            SetStrobeLightsCommand = new SimulatorCommand("SetStrobeLights", paramList => { });
            SetBeaconLightsCommand = new SimulatorCommand("SetBeaconLights", paramList => { });
            SetNavLightsCommand = new SimulatorCommand("SetNavLights", paramList => { });

            AddWaypointsCommand = new SimulatorCommand("AddWaypoints", paramList => { });
            ClearFlightPlanCommand = new SimulatorCommand("ClearFlightPlan", paramList => { });
            ActivateFlightPlanLegCommand = new SimulatorCommand("ActivateFlightPlanLeg", paramList => { });

            // AutopilotToggle and AutopilotSetState both act on the autopilot as a whole. The
            // commands below split into setters for targets (heading, altitude, VS, speed) and
            // setters for each mode's engaged state.
            AutopilotToggleCommand = new SimulatorCommand("AutopilotToggle", paramList => { });
            AutopilotSetStateCommand = new SimulatorCommand("AutopilotSetState", paramList => { });
            AutopilotSetHeadingCommand = new SimulatorCommand("AutopilotSetHeading", paramList => { });
            AutopilotSetAltitudeCommand = new SimulatorCommand("AutopilotSetAltitude", paramList => { });
            AutopilotSetVSCommand = new SimulatorCommand("AutopilotSetVS", paramList => { });
            AutopilotSetSpeedCommand = new SimulatorCommand("AutopilotSetSpeed", paramList => { });

            // Each target setter above has a matching state command here. The two approach-mode
            // commands have only a state command.
            AutopilotSetHeadingStateCommand = new SimulatorCommand("AutopilotSetHeadingState", paramList => { });
            AutopilotSetAltitudeStateCommand = new SimulatorCommand("AutopilotSetAltitudeState", paramList => { });
            AutopilotSetVSStateCommand = new SimulatorCommand("AutopilotSetVSState", paramList => { });
            AutopilotSetSpeedStateCommand = new SimulatorCommand("AutopilotSetSpeedState", paramList => { });
            AutopilotSetApproachModeStateCommand = new SimulatorCommand("AutopilotSetApproachModeState", paramList => { });
            AutopilotSetLNavApproachModeStateCommand = new SimulatorCommand("AutopilotSetLNavApproachModeState", paramList => { });

            AutoStart = new SimulatorCommand("AutoStart", paramList => { });
            StartEngine = new SimulatorCommand("StartEngine", paramList => { });
            StopEngine = new SimulatorCommand("StopEngine", paramList => { });

            ToggleHUD = new SimulatorCommand("ToggleHUD", paramList => { });
            ToggleFlightPathVector = new SimulatorCommand("ToggleFlightPathVector", paramList => { });

            // Pause is registered like any other command, so it goes through the same command path
            // as flight controls.
            TogglePause = new SimulatorCommand("TogglePause", paramList => { });

            // Every command reports to this manager and is handed to the input service to be bound.
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (field.GetValue(this) is SimulatorCommand command)
                {
                    command.Manager = this;
                    InputService.Instance?.RegisterCommand(command);
                }
            }
        }

        /// <summary>
        /// Listeners receive the command that ran. The method is internal, so only code in this
        /// assembly can raise the event.
        /// </summary>
        internal void NotifyCommandExecuted(SimulatorCommand simulatorCommand)
        {

            // With no subscribers the method returns without building event args. In that case a
            // null simulatorCommand passes unnoticed; with subscribers it throws a
            // NullReferenceException when its members are read.
            if (CommandExecuted != null)
            {
                var eventArgs = new CommandExecutedEventArgs { Command = simulatorCommand };
                CommandExecuted(this, eventArgs);
            }
        }
    }
}
