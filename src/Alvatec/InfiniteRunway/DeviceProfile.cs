/*
 * Exposes a static device profile type that starts as Unknown and is read-only; Initialize has an
 * empty body and leaves it at Unknown.
 */
using Alvatec.Framework;
using System.Timers;

namespace Alvatec.InfiniteRunway
{
    public class DeviceProfile
	{
		static ProfileType profileType = ProfileType.Unknown;

		#region Public properties
		public static ProfileType ProfileType => profileType;
		#endregion

		#region Inherited methods
		public static void Initialize()
		{

		}
		#endregion
	}
}
