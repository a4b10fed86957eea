/*
 * Float math constants and angle helpers. Degree conversion comes in two forms, one delegating to
 * XNA and one in double precision, plus wrapping degrees into one turn.
 */
namespace Alvatec.InfiniteRunway.ATC {
	internal static class MathHelper {
		public const float E = 2.7182817f;
		public const float Log10E = 0.4342945f;
		public const float Log2E = 1.442695f;
		public const float Pi = 3.1415927f;
		public const float PiOver2 = 1.5707964f;
		public const float PiOver4 = 0.7853982f;
		public const float TwoPi = 6.2831855f;

		public static float ToDegrees(float radians) {
			return Microsoft.Xna.Framework.MathHelper.ToDegrees(radians);
		}

		public const float RadiansToDegreesF = 180.0f / Pi;

		public static double RadiansToDegrees(double radians) {
			return radians * (180.0 / System.Math.PI);
		}

		/// <summary>
		/// An angle in degrees brought into -180..180, e.g. 270 gives -90.
		/// </summary>
		public static float wrapAngle(float degrees) {
			degrees %= 360.0f;
			// C# % keeps the dividend's sign, so -270 stays -270 and then gains 360 to give 90. An
			// input of -180 gives 180, and 540 gives 180, so results fall in (-180, 180].
			return degrees > 180.0f ? degrees - 360.0f : degrees <= -180.0f ? degrees + 360.0f : degrees;
		}
	}
}
