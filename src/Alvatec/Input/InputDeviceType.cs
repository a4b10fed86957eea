/*
 * Lists input device kinds, and Unknown is the default value, 0.
 */
namespace Alvatec.Input
{
    public enum InputDeviceType
    {
        Unknown,
        Joystick,
        NetworkJoystick,
        Accelerometer,
        Gamepad,
        Keyboard
    }
}
