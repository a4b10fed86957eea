using System;
using System.Globalization;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A font by its family name.
    /// </summary>
    public class DynamicSpriteFont
    {
        public DynamicSpriteFont(string family)
        {
            Family = family;
        }

        public string Family { get; }
    }
}

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// The look of the settings rows.
    /// </summary>
    public class Settings
    {
        public static Settings Current { get; } = new Settings();

        public static Settings Instance => Current;

        /// <summary>
        /// The unit temperatures show in (0 Celsius, 1 Fahrenheit); the settings offer no choice.
        /// </summary>
        public int TemperatureUnit { get; set; }

        public int ItemHeight { get; set; } = 85;

        /// <summary>
        /// The speed the instruments show (true airspeed) and the controls' opacity.
        /// </summary>
        public SpeedUnitType UnitSpeedType { get; set; } = SpeedUnitType.KTAS;

        public float Opacity { get; set; } = 1;
    }

    public enum SpeedUnitType { KTAS, KIAS }

    /// <summary>
    /// A settings row's button, its text dimmed while it is held down.
    /// </summary>
    public class SettingsButton : Button
    {
        public Color MouseDownTextColor { set { PressedForegroundColor = value; } }
    }

    /// <summary>
    /// The checkbox of a property grid's row.
    /// </summary>
    public class CheckBox : Alvatec.InfiniteRunway.CheckBox
    {
        public CheckBox()
        {
        }

        public CheckBox(PropertyGrid propertyGrid)
        {
        }
    }

    namespace PropertyValueConverters
    {
        /// <summary>
        /// Shows a callsign setting as its text.
        /// </summary>
        public class AsyncGridCallSignToString : IAlvatecValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value?.ToString() ?? string.Empty;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }
        }
    }
}
