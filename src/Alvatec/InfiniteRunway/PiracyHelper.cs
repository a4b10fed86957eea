/*
 * Static hook for an installation-error modal; its body is empty, so a call returns at once.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	public class PiracyHelper
	{
		public static void ShowInstallationErrorModal()
		{
		}
	}
}
