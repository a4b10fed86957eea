/*
 * Adds or subtracts 64-bit values stored as separate high and low 32-bit halves.
 */
namespace FMOD
{
	public class DELAYTYPE_UTILITY
	{
		void FMOD_64BIT_ADD(ref uint hi1, ref uint lo1, uint hi2, uint lo2)
		{
			// The carry uses the old lo1, so hi1 must be updated first. For example, lo1
			// 0xFFFFFFFF plus lo2 1 wraps to 0, and 1 is carried into hi1.
			hi1 = hi1 + hi2 + (uint)((lo1 + lo2 < lo1) ? 1 : 0);
			lo1 = lo1 + lo2;
		}
		
		void FMOD_64BIT_SUB(ref uint hi1, ref uint lo1, uint hi2, uint lo2)
		{
			hi1 = hi1 - hi2 - (uint)((lo1 - lo2 > lo1) ? 1 : 0);
			lo1 = lo1 - lo2;
		}
	}
}
