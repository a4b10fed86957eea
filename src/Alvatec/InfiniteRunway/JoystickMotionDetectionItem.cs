/*
 * Public arrays hold controller axes with start and current integer values; the constructor stores
 * nothing, so every field stays null.
 */
using Alvatec.Input;

namespace Alvatec.InfiniteRunway
{
	public class JoystickMotionDetectionItem
	{
		public int[] startValues;
		public int[] currentValues;
		public IControllerAxis[] joystickAxes;
		private IController joystick;

		public JoystickMotionDetectionItem (IController controller)
		{
		}
	}
}
