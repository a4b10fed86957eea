/*
 * Binds one simulator command to up to two keyboard keys and a controller axis, and runs it when
 * they change. The owner calls Update each frame with the time step. A changed axis value goes to
 * AxisValueChanged and the value action, and the manager is notified. A key reported pressed sets
 * the pressed flag, raises Pressed and runs Execute, which calls Executing and then notifies the
 * manager. A key reported released clears the flag and raises Released. CommandParameter is the
 * name/value pair handed to Executing.
 */
using System;
using System.Diagnostics;
using Alvatec.Input;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// A command parameter.
    /// </summary>
    public class CommandParameter
    {
        string _name;

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        string _value;

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
    }

    

    public class SimulatorCommand
    {
        #region EventDispatching
        /// <summary>
        /// Starts as a no-op so Execute can call it without a null check. The string-and-action
        /// constructor replaces it, and the continuous-command constructor keeps it.
        /// </summary>
        public Action<CommandParameter[]> Executing = a => { };
        #endregion

        #region Canvas Commands
        /// <summary>
        /// Empty defaults here and on Released let ButtonPressed and ButtonReleased raise them
        /// unguarded.
        /// </summary>
        public Action Pressed = () => { };

        public bool IsPressed
        {
            get { return _isPressed; }
            set
            {
            }
        }
        public Action Released = () => { };
        #endregion

        /// <summary>
        /// This has no default, unlike the actions above, so Update invokes it with a
        /// null-conditional call.
        /// </summary>
        public Action<int, float> AxisValueChanged;

        bool _isPressed;
        IControllerButton _controllerButton;

        /// <summary>
        /// Gets or sets the controller button the command is bound to.
        /// </summary>
        public IControllerButton ControllerButton
        {
            set
            {
            }
        }

        IControllerAxis axis;
        public IControllerAxis Axis
        {
            get { return axis; }
            set
            {
                axis = value;
            }
        }

        Key keyboardKey;
        public Key KeyboardKey
        {
            get { return keyboardKey; }
            set
            {                
                keyboardKey = value;
            }
        }

        Key alternateKeyboardKey;
        public Key AlternateKeyboardKey
        {
            get { return alternateKeyboardKey; }
            set
            {
                alternateKeyboardKey = value;
            }
        }
        bool repeat;
        int repeatFrequency;

        public bool Repeat
        {
            set
            {
                repeat = value;
            }
        }
        public int RepeatFrequency
        {
            set
            {
                repeatFrequency = value;
            }
        }

        string _name;

        /// <summary>
        /// Gets or sets the user-friendly name of the command.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// The command's fixed identifier, as given to the constructor.
        /// </summary>
        public string Command { get; }

        Action<float, float> valueChanged;

        double lastTime = 0.0;
        Stopwatch repeatWatch;
        /// <summary>
        /// Starts at 0, so an axis that is already at 0 fires nothing on the first Update.
        /// </summary>
        int lastAxisValue;
        string _description;

   
        public string Description
        {
            set
            {
            }
        }

        void ButtonPressed(object sender, System.EventArgs e)
        {
            _isPressed = true;
            Pressed();
            // Key presses run Execute with no parameters, so Executing handlers must accept a null
            // array.
            Execute();
        }

        void ButtonRepeated(object sender, System.EventArgs e)
        {

        }

        void ButtonReleased(object sender, System.EventArgs e)
        {
            _isPressed = false;
            Released();
        }
        
        public void Execute(CommandParameter[] parameters = null)
        {          
            Executing(parameters);
            // The manager is optional; without one, only Executing runs.
            _Manager?.NotifyCommandExecuted(this);
        }

        CommandsManager _Manager;

        public SimulatorCommand()
        {
        }

        public SimulatorCommand(CommandsManager manager)
        {
            // This constructor leaves Command null, since Command is set only in the two
            // identifier constructors.
            Manager = manager;                        
        }

        public SimulatorCommand(string command, Action<CommandParameter[]> executing)
        {
            // Name starts equal to the identifier and can be renamed later; Command stays fixed.
            Command = _name = command;
            Executing = executing;
        }

        /// <summary>
        /// For continuous commands: the action gets the axis value and the time step.
        /// </summary>
        public SimulatorCommand(string command, Action<float, float> valueChanged)
        {
            Command = _name = command;
            // Here Executing stays the no-op default, so a key press on this command only raises
            // Pressed and notifies the manager.
            this.valueChanged = valueChanged;
        }

        /// <summary>
        /// Reads the bound axis and keys: a new axis value goes to the value action, a key press runs the command.
        /// </summary>
        internal void Update(float p)
        {
            // Fires only on a change. For example, an axis moving 0 → 250 reports 250 once; if it
            // still reads 250 next frame, nothing fires.
            if (axis != null && axis.Value != lastAxisValue)
            {
                lastAxisValue = axis.Value;
                AxisValueChanged?.Invoke(_joystickID, lastAxisValue);
                // The value action gets the axis value and the time step p passed to Update.
                valueChanged?.Invoke(lastAxisValue, p);
                // The manager is notified per axis change, as Execute does for key presses.
                _Manager?.NotifyCommandExecuted(this);
            }
            // Both keys are polled each frame. If both are bound and both report pressed in the
            // same frame, the command executes twice.
            CheckKey(keyboardKey);
            CheckKey(alternateKeyboardKey);
        }
        
        void CheckKey(Key keyboardKey)
        {
            // An unbound key is skipped without querying the keyboard.
            if (keyboardKey == Key.None)
                return;
            eButtonState state = InputService.Instance.Keyboard.GetKeyState(keyboardKey);
            // Any state other than Pressed or Released leaves the command as it is, so a key that
            // stays down does not execute again.
            if (state == eButtonState.Pressed)
                ButtonPressed(this, EventArgs.Empty);
            else if (state == eButtonState.Released)
                ButtonReleased(this, EventArgs.Empty);
        }

        public CommandsManager Manager
        {
            get { return _Manager; }
            set
            {
                _Manager = value;
            }
        }

        Key modifierKey;
        public Key ModifierKey
        {
            set
            {
            }
        }
        string _friendlyName;
        public string FriendlyName
        {
            set
            {
            }
        }
        string _group;

        public string Group
        {
            set
            {
            }
        }

        Key defaultKeyboardKey;

        /// <summary>
        /// Gets or sets the default keyboard key this command is bound to.
        /// </summary>
        public Key DefaultKeyboardKey
        {
            get { return defaultKeyboardKey; }
            set
            {
                defaultKeyboardKey = value;
            }
        }

        SupportedBindings supportedBindings;

        /// <summary>
        /// Gets or sets which keyboard bindings to support for this command.
        /// </summary>
        public SupportedBindings SupportedBindings
        {
            set
            {
            }
        }

        int _joystickID;

        public int AxisValue
        {
            set
            {
            }
        }
    }
}
