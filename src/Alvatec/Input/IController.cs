/*
 * Describes one input controller by name and device ID, with its axes, buttons and POV hats.
 */
namespace Alvatec.Input
{
	using System;
	using System.Collections.Generic;

	public interface IController
	{
		string Name { get; }
		Guid DeviceID { get; }
		IEnumerable<IControllerAxis> Axes { get; }
        IEnumerable<IControllerButton> Buttons { get; }
		IEnumerable<IControllerPOV> PovControllers { get; }
	}
}
