/*
 * Holds one attitude sample that AHRS decodes from a "$RPYL" sentence.
 */
namespace Alvatec.InfiniteRunway
{
	public class AHRSState
	{
		public float Roll { get; set; }
		public float Pitch { get; set; }
		public float Yaw { get; set; }
		public float SideSlip { get; set; }
		public float YawRate { get; set; }
		public float GForces { get; set; }
		public ErrorCode ErrorCode { get; set; }

		public override string ToString()
		{
			// The #000 format rounds to a whole number padded to three digits, so a Roll of 5.4
			// shows as 005.
			return string.Format("Roll: {0:#000}, Pitch: {1:#000}, Yaw: {2:#000}, SideSlip: {3:#000}, YawRate: {4:#000}, GForces: {5:#000}, Error: {6}", Roll, Pitch, Yaw, SideSlip, YawRate, GForces, ErrorCode);

		}
	}

}
