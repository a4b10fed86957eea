using System;
using System.ComponentModel;
using System.Reflection;

namespace Alvatec.Framework
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The value's Description attribute, or its name where it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field != null ? field.GetCustomAttribute<DescriptionAttribute>() : null;
            return attribute != null ? attribute.Description : value.ToString();
        }
    }
}
