/*
 * Builds and holds the simulator's named commands, each a SimulatorCommand pairing a name with an
 * action and, for some, a default keyboard key. Initialize creates the commands behind the
 * settable properties. It then walks the private fields by reflection, so each command found gets
 * this manager as its Manager and is passed to InputService.Instance for binding. Initialize must
 * therefore run before the commands are used, and after the input service exists if they are to be
 * bound. Actions reach the simulation through the UserAircraft.Instance and
 * InfiniteRunwayCore.Instance singletons and do nothing when those are null. Stick, trim and
 * throttle presses go through StepAxis, and camera choices through SetCamera.
 */
using System;
using System.Linq;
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
        /// <summary>
        /// Every private instance field holding a SimulatorCommand is picked up by the reflection
        /// loop at the end of Initialize. A command added as a new field here is therefore given
        /// this manager and registered with the input service without further code, as long as
        /// Initialize assigns it.
        /// </summary>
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

        /// <summary>
        /// Unlike the flap step and full-travel fields around it, this command reads a target index
        /// from its parameter list.
        /// </summary>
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
        /// The setters are public and only assign the field. A command swapped in after Initialize
        /// is not given this manager as Manager and is not registered with the input service unless
        /// the caller does that itself.
        /// </summary>
        public SimulatorCommand RollLeftCommand
        {
            get { return rollLeftCommand; }
            set { rollLeftCommand = value; }
        }

        public SimulatorCommand RollRightCommand
        {
            get { return rollRightCommand; }
            set { rollRightCommand = value; }
        }

        public SimulatorCommand PitchUpCommand
        {
            get { return pitchUpCommand; }
            set { pitchUpCommand = value; }
        }

        public SimulatorCommand PitchDownCommand
        {
            get { return pitchDownCommand; }
            set { pitchDownCommand = value; }
        }

        public SimulatorCommand ThrottleUpCommand
        {
            get { return throttleUpCommand; }
            set { throttleUpCommand = value; }
        }

        public SimulatorCommand ThrottleDownCommand
        {
            get { return throttleDownCommand; }
            set { throttleDownCommand = value; }
        }

        public SimulatorCommand ResetControlSurfacesCommand
        {
            get { return resetControlSurfacesCommand; }
            set { resetControlSurfacesCommand = value; }
        }

        public SimulatorCommand ElevatorTrimUpCommand
        {
            get { return elevatorTrimUpCommand; }
            set { elevatorTrimUpCommand = value; }
        }

        public SimulatorCommand ElevatorTrimDownCommand
        {
            get { return elevatorTrimDownCommand; }
            set { elevatorTrimDownCommand = value; }
        }

        public SimulatorCommand SetThrottleCommand
        {
            get { return setThrottleCommand; }
            set { setThrottleCommand = value; }
        }

        public SimulatorCommand SetCockpitCameraCommand
        {
            get { return setCockpitCameraCommand; }
            set { setCockpitCameraCommand = value; }
        }

        public SimulatorCommand SetVirtualCockpitCameraCommand
        {
            get { return setVirtualCockpitCameraCommand; }
            set { setVirtualCockpitCameraCommand = value; }
        }

        public SimulatorCommand SetTowerCameraCommand
        {
            get { return setTowerCameraCommand; }
            set { setTowerCameraCommand = value; }
        }

        public SimulatorCommand SetOnboardCameraCommand
        {
            get { return setOnboardCameraCommand; }
            set { setOnboardCameraCommand = value; }
        }

        public SimulatorCommand SetFlyByCameraCommand
        {
            get { return setFlyByCameraCommand; }
            set { setFlyByCameraCommand = value; }
        }

        public SimulatorCommand SetFollowCameraCommand
        {
            get { return setFollowCameraCommand; }
            set { setFollowCameraCommand = value; }
        }

        public SimulatorCommand NextCameraCommand
        {
            get { return nextCameraCommand; }
            set { nextCameraCommand = value; }
        }

        public SimulatorCommand PreviousCameraCommand
        {
            get { return previousCameraCommand; }
            set { previousCameraCommand = value; }
        }

        public SimulatorCommand CameraMoveLeft
        {
            get { return cameraMoveLeft; }
            set { cameraMoveLeft = value; }
        }

        public SimulatorCommand CameraMoveRight
        {
            get { return cameraMoveRight; }
            set { cameraMoveRight = value; }
        }

        public SimulatorCommand CameraMoveDown
        {
            get { return cameraMoveDown; }
            set { cameraMoveDown = value; }
        }

        public SimulatorCommand CameraMoveUp
        {
            get { return cameraMoveUp; }
            set { cameraMoveUp = value; }
        }

        public SimulatorCommand CameraMoveHorizontal
        {
            get { return cameraMoveHorizontal; }
            set { cameraMoveHorizontal = value; }
        }

        public SimulatorCommand CameraMoveVertical
        {
            get { return cameraMoveVertical; }
            set { cameraMoveVertical = value; }
        }

        public SimulatorCommand CameraZoomIn
        {
            get { return cameraZoomIn; }
            set { cameraZoomIn = value; }
        }

        public SimulatorCommand CameraZoomOut
        {
            get { return cameraZoomOut; }
            set { cameraZoomOut = value; }
        }

        public SimulatorCommand CameraReset
        {
            get { return cameraReset; }
            set { cameraReset = value; }
        }

        /// <summary>
        /// The scenery editor's commands; the open editor sets what they run.
        /// </summary>
        public SimulatorCommand EditorSelectMode { get; } = new SimulatorCommand("EditorSelectMode", list => { });
        /// <summary>
        /// These three are created when the manager is constructed, not in Initialize. They
        /// therefore exist before Initialize runs and, having no setter, are not replaced by a
        /// second Initialize call. Their private storage is still reached by the reflection loop,
        /// so they are registered along with the rest.
        /// </summary>
        public SimulatorCommand EditorTranslateMode { get; } = new SimulatorCommand("EditorTranslateMode", list => { });
        public SimulatorCommand EditorDeleteSelection { get; } = new SimulatorCommand("EditorDeleteSelection", list => { });

        public SimulatorCommand SetCOMFrequenciesCommand
        {
            get { return setCOMFrequenciesCommand; }
            set { setCOMFrequenciesCommand = value; }
        }

        public SimulatorCommand ToggleATCWindowCommand
        {
            get { return toggleATCWindowCommand; }
            set { toggleATCWindowCommand = value; }
        }

        /// <summary>
        /// The ten ATC entry properties differ only in their number. Code that needs the Nth entry
        /// must pick the property itself, because there is no indexed access.
        /// </summary>
        public SimulatorCommand ATCEntry1Command
        {
            get { return atcEntry1Command; }
            set { atcEntry1Command = value; }
        }

        public SimulatorCommand ATCEntry2Command
        {
            get { return atcEntry2Command; }
            set { atcEntry2Command = value; }
        }

        public SimulatorCommand ATCEntry3Command
        {
            get { return atcEntry3Command; }
            set { atcEntry3Command = value; }
        }

        public SimulatorCommand ATCEntry4Command
        {
            get { return atcEntry4Command; }
            set { atcEntry4Command = value; }
        }

        public SimulatorCommand ATCEntry5Command
        {
            get { return atcEntry5Command; }
            set { atcEntry5Command = value; }
        }

        public SimulatorCommand ATCEntry6Command
        {
            get { return atcEntry6Command; }
            set { atcEntry6Command = value; }
        }

        public SimulatorCommand ATCEntry7Command
        {
            get { return atcEntry7Command; }
            set { atcEntry7Command = value; }
        }

        public SimulatorCommand ATCEntry8Command
        {
            get { return atcEntry8Command; }
            set { atcEntry8Command = value; }
        }

        public SimulatorCommand ATCEntry9Command
        {
            get { return atcEntry9Command; }
            set { atcEntry9Command = value; }
        }

        public SimulatorCommand ATCEntry10Command
        {
            get { return atcEntry10Command; }
            set { atcEntry10Command = value; }
        }

        public SimulatorCommand BrakesCommand
        {
            get { return brakesCommand; }
            set { brakesCommand = value; }
        }

        public SimulatorCommand ParkingBrakesCommand
        {
            get { return parkingBrakesCommand; }
            set { parkingBrakesCommand = value; }
        }

        public SimulatorCommand FlapsDown
        {
            get { return flapsDown; }
            set { flapsDown = value; }
        }

        public SimulatorCommand FlapsUp
        {
            get { return flapsUp; }
            set { flapsUp = value; }
        }

        public SimulatorCommand FlapsFullDown
        {
            get { return flapsFullDown; }
            set { flapsFullDown = value; }
        }

        public SimulatorCommand FlapsFullUp
        {
            get { return flapsFullUp; }
            set { flapsFullUp = value; }
        }

        public SimulatorCommand SetFlapsState
        {
            get { return setFlapsState; }
            set { setFlapsState = value; }
        }

        public SimulatorCommand Spoilers
        {
            get { return spoilers; }
            set { spoilers = value; }
        }

        public SimulatorCommand LandingGear
        {
            get { return landingGear; }
            set { landingGear = value; }
        }

        public SimulatorCommand PushbackCommand
        {
            get { return pushbackCommand; }
            set { pushbackCommand = value; }
        }

        public SimulatorCommand FuelDumpCommand
        {
            get { return fuelDumpCommand; }
            set { fuelDumpCommand = value; }
        }

        public SimulatorCommand ReverseThrust
        {
            get { return reverseThrust; }
            set { reverseThrust = value; }
        }

        public SimulatorCommand TaxiLightsCommand
        {
            get { return taxiLightsCommand; }
            set { taxiLightsCommand = value; }
        }

        public SimulatorCommand LandingLightsCommand
        {
            get { return landingLightsCommand; }
            set { landingLightsCommand = value; }
        }

        public SimulatorCommand StrobeLightsCommand
        {
            get { return strobeLightsCommand; }
            set { strobeLightsCommand = value; }
        }

        public SimulatorCommand BeaconLightsCommand
        {
            get { return beaconLightsCommand; }
            set { beaconLightsCommand = value; }
        }

        public SimulatorCommand NavLightsCommand
        {
            get { return navLightsCommand; }
            set { navLightsCommand = value; }
        }

        public SimulatorCommand SetTaxiLightsCommand
        {
            get { return setTaxiLightsCommand; }
            set { setTaxiLightsCommand = value; }
        }

        public SimulatorCommand SetLandingLightsCommand
        {
            get { return setLandingLightsCommand; }
            set { setLandingLightsCommand = value; }
        }

        public SimulatorCommand SetStrobeLightsCommand
        {
            get { return setStrobeLightsCommand; }
            set { setStrobeLightsCommand = value; }
        }

        public SimulatorCommand SetBeaconLightsCommand
        {
            get { return setBeaconLightsCommand; }
            set { setBeaconLightsCommand = value; }
        }

        public SimulatorCommand SetNavLightsCommand
        {
            get { return setNavLightsCommand; }
            set { setNavLightsCommand = value; }
        }

        public SimulatorCommand AddWaypointsCommand
        {
            get { return addWaypointsCommand; }
            set { addWaypointsCommand = value; }
        }

        public SimulatorCommand ClearFlightPlanCommand
        {
            get { return clearFlightPlanCommand; }
            set { clearFlightPlanCommand = value; }
        }

        public SimulatorCommand ActivateFlightPlanLegCommand
        {
            get { return activateFlightPlanLegCommand; }
            set { activateFlightPlanLegCommand = value; }
        }

        public SimulatorCommand AutopilotToggleCommand
        {
            get { return autopilotToggleCommand; }
            set { autopilotToggleCommand = value; }
        }

        public SimulatorCommand AutopilotSetStateCommand
        {
            get { return autopilotSetStateCommand; }
            set { autopilotSetStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetHeadingCommand
        {
            get { return autopilotSetHeadingCommand; }
            set { autopilotSetHeadingCommand = value; }
        }

        public SimulatorCommand AutopilotSetAltitudeCommand
        {
            get { return autopilotSetAltitudeCommand; }
            set { autopilotSetAltitudeCommand = value; }
        }

        public SimulatorCommand AutopilotSetVSCommand
        {
            get { return autopilotSetVSCommand; }
            set { autopilotSetVSCommand = value; }
        }

        public SimulatorCommand AutopilotSetSpeedCommand
        {
            get { return autopilotSetSpeedCommand; }
            set { autopilotSetSpeedCommand = value; }
        }

        public SimulatorCommand AutopilotSetHeadingStateCommand
        {
            get { return autopilotSetHeadingStateCommand; }
            set { autopilotSetHeadingStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetAltitudeStateCommand
        {
            get { return autopilotSetAltitudeStateCommand; }
            set { autopilotSetAltitudeStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetVSStateCommand
        {
            get { return autopilotSetVSStateCommand; }
            set { autopilotSetVSStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetSpeedStateCommand
        {
            get { return autopilotSetSpeedStateCommand; }
            set { autopilotSetSpeedStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetApproachModeStateCommand
        {
            get { return autopilotSetApproachModeStateCommand; }
            set { autopilotSetApproachModeStateCommand = value; }
        }

        public SimulatorCommand AutopilotSetLNavApproachModeStateCommand
        {
            get { return autopilotSetLNavApproachModeStateCommand; }
            set { autopilotSetLNavApproachModeStateCommand = value; }
        }

        public SimulatorCommand AutoStart
        {
            get { return autoStart; }
            set { autoStart = value; }
        }

        public SimulatorCommand StartEngine
        {
            get { return startEngine; }
            set { startEngine = value; }
        }

        public SimulatorCommand StopEngine
        {
            get { return stopEngine; }
            set { stopEngine = value; }
        }

        public SimulatorCommand ToggleHUD
        {
            get { return toggleHUD; }
            set { toggleHUD = value; }
        }

        public SimulatorCommand ToggleFlightPathVector
        {
            get { return toggleFlightPathVector; }
            set { toggleFlightPathVector = value; }
        }

        public SimulatorCommand TogglePause
        {
            get { return togglePause; }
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
            // The roll axis rolls left and the pitch axis pitches up the higher it is.
            RollLeftCommand = new SimulatorCommand("RollLeft", paramList =>
            {
                // The chained null-conditional reads yield null when there is no user aircraft or
                // no FlightCommands, and StepAxis then returns without doing anything. From an
                // override value of 0, three presses give 100, 200 and 300, and the clamp stops
                // the value at 1000 after ten presses.
                StepAxis(UserAircraft.Instance?.FlightCommands?.RollAxis, ControlStep);
            }) { DefaultKeyboardKey = Key.Left };

            RollRightCommand = new SimulatorCommand("RollRight", paramList =>
            {
                // This works on the same axis as RollLeft with the opposite sign, so the two
                // cancel out unless the clamp cuts in. For example, at 950 a RollLeft clamps to
                // 1000, and a RollRight then gives 900, not 950.
                StepAxis(UserAircraft.Instance?.FlightCommands?.RollAxis, -ControlStep);
            }) { DefaultKeyboardKey = Key.Right };

            PitchUpCommand = new SimulatorCommand("PitchUp", paramList =>
            {
                // The pitch commands share ControlStep with roll, so one press moves either stick
                // axis by the same amount.
                StepAxis(UserAircraft.Instance?.FlightCommands?.PitchAxis, ControlStep);
            }) { DefaultKeyboardKey = Key.Down };

            PitchDownCommand = new SimulatorCommand("PitchDown", paramList =>
            {
                StepAxis(UserAircraft.Instance?.FlightCommands?.PitchAxis, -ControlStep);
            }) { DefaultKeyboardKey = Key.Up };

            ThrottleUpCommand = new SimulatorCommand("ThrottleUp", paramList =>
            {
                // The throttle commands step by ThrottleStep rather than ControlStep, so their
                // press size can be tuned apart from the stick.
                StepAxis(UserAircraft.Instance?.FlightCommands?.ThrottleAxis, -ThrottleStep);
            }) { DefaultKeyboardKey = Key.PageUp };

            ThrottleDownCommand = new SimulatorCommand("ThrottleDown", paramList =>
            {
                StepAxis(UserAircraft.Instance?.FlightCommands?.ThrottleAxis, ThrottleStep);
            }) { DefaultKeyboardKey = Key.PageDown };

            ResetControlSurfacesCommand = new SimulatorCommand("ResetControlSurfaces", paramList =>
            {
            });

            ElevatorTrimUpCommand = new SimulatorCommand("ElevatorTrimUp", paramList =>
            {
                // Trim moves by TrimStep, half of ControlStep. From 0, two presses give 100, and
                // forty presses cover the full range from -1000 to 1000.
                StepAxis(UserAircraft.Instance?.FlightCommands?.ElevatorTrimAxis, TrimStep);
            }) { DefaultKeyboardKey = Key.Home };

            ElevatorTrimDownCommand = new SimulatorCommand("ElevatorTrimDown", paramList =>
            {
                StepAxis(UserAircraft.Instance?.FlightCommands?.ElevatorTrimAxis, -TrimStep);
            }) { DefaultKeyboardKey = Key.End };

            // Uses the (value, dt) form, like the camera move and zoom commands, so its action
            // takes a value together with a time step instead of a parameter list.
            SetThrottleCommand = new SimulatorCommand("SetThrottle", (value, dt) =>
            {
                // The time step dt is not used here. Each call sets an absolute position instead
                // of adding to the current one.
                FlightCommandAxis throttle = UserAircraft.Instance?.FlightCommands?.ThrottleAxis;
                if (throttle == null)
                    return;
                // Setting Override takes the axis from its controller, so the value written next
                // is the one the axis reports.
                throttle.Override = true;
                // Out-of-range input is pinned to the ends rather than rejected: 1500 becomes
                // 1000, -2000 becomes -1000, and -20 stays -20.
                throttle.OverrideValue = MathHelper.Clamp(value, -1000, 1000);
            });

            SetCockpitCameraCommand = new SimulatorCommand("SetCockpitCamera", paramList =>
            {
                // The match is a type test, so a camera of any class derived from HUDCockpitCamera
                // also qualifies, and the first one in container order wins.
                SetCamera(c => c is HUDCockpitCamera);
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
                // The match compares each camera's ToString text exactly and case-sensitively. A
                // camera whose ToString returns "FlyBy" or "flyby" will not be found, and the
                // current camera then stays as it is.
                SetCamera(c => c.ToString() == "Flyby");
            });

            SetFollowCameraCommand = new SimulatorCommand("SetFollowCamera", paramList =>
            {
                SetCamera(c => c.ToString() == "Follow");
            });

            NextCameraCommand = new SimulatorCommand("NextCamera", paramList =>
            {
                // The core may be absent, for example before it is created, and the press is then
                // ignored. The camera order used for cycling is decided by NextCamera and
                // PreviousCamera in the core.
                InfiniteRunwayCore.Instance?.NextCamera();
            });

            PreviousCameraCommand = new SimulatorCommand("PreviousCamera", paramList =>
            {
                InfiniteRunwayCore.Instance?.PreviousCamera();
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


            // The brakes, and the parking brake holding them, toggle.
            BrakesCommand = new SimulatorCommand("Brakes", paramList =>
            {
                // Each press reads the current flag and writes its opposite. The first press turns
                // braking on and the next turns it off.
                if (UserAircraft.Instance != null)
                    UserAircraft.Instance.IsBraking = !UserAircraft.Instance.IsBraking;
            }) { DefaultKeyboardKey = Key.B };
            ParkingBrakesCommand = new SimulatorCommand("ParkingBrakes", paramList =>
            {
                // This flips the same IsBraking flag as BrakesCommand. A press of either command
                // undoes a press of the other.
                if (UserAircraft.Instance != null)
                    UserAircraft.Instance.IsBraking = !UserAircraft.Instance.IsBraking;
            });
            FlapsDown = new SimulatorCommand("FlapsDown", paramList =>
            {
                // If Instance is null, the whole call is skipped, including the argument, so
                // FlapsIndex is not read on a null instance. FlapsDown and FlapsUp move one index
                // at a time from the current FlapsIndex, for example from 2 to 3 or from 2 to 1.
                UserAircraft.Instance?.SetFlapsIndex(UserAircraft.Instance.FlapsIndex + 1);
            }) { DefaultKeyboardKey = Key.F7 };
            FlapsUp = new SimulatorCommand("FlapsUp", paramList =>
            {
                UserAircraft.Instance?.SetFlapsIndex(UserAircraft.Instance.FlapsIndex - 1);
            }) { DefaultKeyboardKey = Key.F6 };
            FlapsFullDown = new SimulatorCommand("FlapsFullDown", paramList =>
            {
                // int.MaxValue is larger than any real flap index. The setting that results
                // depends on how SetFlapsIndex treats an index beyond its range.
                UserAircraft.Instance?.SetFlapsIndex(int.MaxValue);
            });
            FlapsFullUp = new SimulatorCommand("FlapsFullUp", paramList =>
            {
                // Index 0 is passed directly rather than stepping down from the current index, so
                // one press reaches the lowest index from any setting.
                UserAircraft.Instance?.SetFlapsIndex(0);
            });
            // SetFlapsState uses the parameter-list form, while FlapsDown, FlapsUp, FlapsFullDown
            // and FlapsFullUp step or jump without needing one.
            SetFlapsState = new SimulatorCommand("SetFlapsState", paramList =>
            {
                // Only the first parameter is read. A null or empty list, or text that is not an
                // integer, leaves the flaps unchanged. "2" and " 2 " both give index 2, while
                // "2.0" fails to parse. A negative value such as "-1" parses and is passed on
                // unchanged.
                if (paramList != null && paramList.Length > 0 && int.TryParse(paramList[0].Value, out int index))
                    UserAircraft.Instance?.SetFlapsIndex(index);
            });
            Spoilers = new SimulatorCommand("Spoilers", paramList =>
            {
            });
            LandingGear = new SimulatorCommand("LandingGear", paramList =>
            {
                // Each press flips the gear state through the aircraft's ToogleLandingGearState
                // method. No gear position is passed from here.
                UserAircraft.Instance?.ToogleLandingGearState();
            }) { DefaultKeyboardKey = Key.G };
            PushbackCommand = new SimulatorCommand("Pushback", paramList =>
            {
            });
            FuelDumpCommand = new SimulatorCommand("FuelDump", paramList =>
            {
            });
            ReverseThrust = new SimulatorCommand("ReverseThrust", paramList =>
            {
                // The new state is the negation of the current ReverseThrustState, so each press
                // switches reverse thrust. State is read only when Instance is not null, because
                // the null-conditional call skips its arguments otherwise.
                UserAircraft.Instance?.SetReverseState(!UserAircraft.Instance.State.ReverseThrustState, false);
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

            // AutoStart brings the engines to idle at once; StartEngine runs their start-up.
            AutoStart = new SimulatorCommand("AutoStart", paramList => UserAircraft.Instance?.Systems.AutoStart(true));
            // AutoStart and StartEngine call the same Systems.AutoStart method and differ only in
            // the flag they pass.
            StartEngine = new SimulatorCommand("StartEngine", paramList => UserAircraft.Instance?.Systems.AutoStart(false));
            StopEngine = new SimulatorCommand("StopEngine", paramList =>
            {
                // The null check covers only Instance. Each engine in Systems.Engines is then
                // stopped in turn through its own AutoStop.
                if (UserAircraft.Instance != null)
                    foreach (IAircraftEngine engine in UserAircraft.Instance.Systems.Engines)
                        engine.AutoStop();
            });

            ToggleHUD = new SimulatorCommand("ToggleHUD", paramList => { });
            ToggleFlightPathVector = new SimulatorCommand("ToggleFlightPathVector", paramList => { });

            // Pause is registered like any other command, so it goes through the same command path
            // as flight controls.
            TogglePause = new SimulatorCommand("TogglePause", paramList => { });

            // Every command reports to this manager and is handed to the input service to be bound.
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                // The type pattern is false for a null field and for fields of any other type,
                // such as the event's delegate storage, so only assigned commands are handled.
                // GetFields returns fields in no guaranteed order, so commands are registered in
                // an order that should not be relied on.
                if (field.GetValue(this) is SimulatorCommand command)
                {
                    // Each command is linked back to this manager before registration, so it is
                    // already linked when the input service receives it.
                    command.Manager = this;
                    // With no input service instance the command is still linked to this manager,
                    // but nothing binds it to keys. A second Initialize call registers the new
                    // instances as well.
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
                // The executed command is passed through unchanged in the event arguments, so
                // listeners receive the same instance that ran.
                var eventArgs = new CommandExecutedEventArgs { Command = simulatorCommand };
                // Handlers run synchronously on the caller's thread, in subscription order. An
                // exception in one handler stops the handlers after it and propagates to the code
                // that called NotifyCommandExecuted.
                CommandExecuted(this, eventArgs);
            }
        }

        /// <summary>
        /// A throttle key press moves the lever a twentieth of its travel; a trim press a fortieth; a
        /// pitch or roll press the stick a twentieth.
        /// </summary>
        const float ThrottleStep = 100;
        /// <summary>
        /// TrimStep is half of ControlStep. The full trim range of -1000 to 1000 takes forty
        /// presses, against twenty for the stick.
        /// </summary>
        const float TrimStep = 50;
        /// <summary>
        /// ControlStep is shared by the roll and pitch commands, so changing it alters both axes at
        /// once.
        /// </summary>
        const float ControlStep = 100;

        /// <summary>
        /// Makes the core's first camera that matches current.
        /// </summary>
        static void SetCamera(Func<CameraBase, bool> match)
        {
            // SelectMany flattens the cameras of every container, in container order and then
            // camera order, before FirstOrDefault applies the match. With no core instance, the
            // null-conditional gives null. With no match, FirstOrDefault also gives null.
            CameraBase camera = InfiniteRunwayCore.Instance?.CameraContainers.SelectMany(c => c.Cameras).FirstOrDefault(match);
            // A null result from either an absent core or an unmatched predicate leaves the
            // current camera unchanged.
            if (camera != null)
                InfiniteRunwayCore.Instance.SetCurrentCamera(camera);
        }

        /// <summary>
        /// Takes the axis over from its controller and moves it by step, within -1000..1000.
        /// </summary>
        static void StepAxis(FlightCommandAxis axis, float step)
        {
            // A null axis, such as when there is no user aircraft, makes the call do nothing
            // instead of throwing.
            if (axis == null)
                return;
            // Override is raised on every step, so the first press takes the axis from its
            // controller. The new value is built from OverrideValue, not from any live reading.
            // The first press after the controller had the axis therefore starts from the last
            // override value.
            axis.Override = true;
            // The sum is clamped after adding, so a step that would pass the end stops exactly on
            // it. For example, 950 + 100 = 1050 becomes 1000, and -980 - 50 = -1030 becomes -1000.
            axis.OverrideValue = MathHelper.Clamp(axis.OverrideValue + step, -1000, 1000);
        }
    }
}
