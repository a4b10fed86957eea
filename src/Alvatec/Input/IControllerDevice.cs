/*
 * Defines a source of controllers, created from a native handle, advanced with a time step and
 * destroyed through Destroy.
 */
namespace Alvatec.Input
{
	using System;
	using System.Collections.Generic;

	public interface IControllerDevice
	{
		event EventHandler ButtonPressed;

		IEnumerable<IController> Controllers { get; }

		void CreateDevice(IntPtr handle);
		void Update(float dt);

		/// <summary>
		/// Looks up an axis by its controller's DeviceID and its own name.
		/// </summary>
		IControllerAxis FindControllerAxis(Guid controllerDeviceID, string controllerObjectName);
		IControllerButton FindControllerButton(Guid controllerDeviceID, string controllerObjectName);
		void Destroy();
	}
}
