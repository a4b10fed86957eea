/*
 * Delegate for a converter that takes a value and a target unit given as an int, and returns the
 * converted value.
 */
namespace Alvatec.InfiniteRunway.Weather
{
	public delegate double Conversion(double val, int toUnit);
}
