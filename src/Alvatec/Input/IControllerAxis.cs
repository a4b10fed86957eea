/*
 * Defines a controller axis whose Axis property can be reassigned to one of the JoystickAxisType
 * roles.
 */
namespace Alvatec.Input
{
	using System;

	public enum JoystickAxisType
	{
		Roll,
		Pitch,
		Yaw,
		Slider,
		Unknown
	}

	public interface IControllerAxis
	{
		int Index { get; }
		IController Controller { get; }
		string Name { get; }
		JoystickAxisType Axis { get; set; }
		int Value { get; }
	}
}
