/*
 * Holds one scenery-check finding: severity, affected object IDs, error code and message text,
 * with the code formatted for display and the message joined to optional extra detail.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public class SceneryCheckItem
	{
		public SceneryCheckSeverity Severity { get; set; }
		public int[] IDs { get; set; }
		public SceneryCheckErrorCodes ErrorCode { get; set; }
		public string Message { get; set; }
		public string AdditionalInfo { get; set; }
		public string ErrorCodeString
		{
			get
			{
				// Zero-padded to four digits, so code 42 becomes "0042".
				return $"{((int)ErrorCode).ToString("D4")}";
			}
		}

		public string FullMessage
		{
			get
			{
				var additionalInfo = string.Empty;
				// Extra info is added after " - " only when non-empty; "Gap" and "2 m" give "Gap -
				// 2 m", otherwise Message stands alone.
				if(!string.IsNullOrEmpty(AdditionalInfo))
				{
					additionalInfo = " - " + AdditionalInfo;
				}
				var result = $"{Message}{additionalInfo}";

				return result;
			}
		}
	}
}
