/*
 * Pairs a scenery-check error code with its message text and severity.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public class SceneryCheckMessage
	{
		public SceneryCheckErrorCodes Code { get; set; }
		public string Message { get; set; }
		public SceneryCheckSeverity Severity { get; set; }

	}
}
