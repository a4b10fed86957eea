namespace Alvatec.InfiniteRunway.Weather
{
    public enum TemperatureUnit { Celsius, Fahrenheit }

    /// <summary>
    /// A temperature in degrees Celsius shown in the unit the settings name.
    /// </summary>
    public partial class Temperature
    {
        public static double ConvertCelsius(double celsius, TemperatureUnit unit)
        {
            return unit == TemperatureUnit.Fahrenheit ? UnitConvert.C2F(celsius, 0) : celsius;
        }

        public static string GetUnitName(TemperatureUnit unit)
        {
            return unit == TemperatureUnit.Fahrenheit ? "F" : "C";
        }
    }
}
