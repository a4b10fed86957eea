/*
 * Describes a property chain as a list of steps. Each step pairs a reflected PropertyInfo with the
 * object instance it applies to, and SetValue takes the new value as a string.
 */
using System.Collections.Generic;
using System.Reflection;
using Alvatec.Framework;
namespace Alvatec.InfiniteRunway.Core
{
    public class PropertyPath
    {
        public List<PropertyData> PathInfo
        {
            set
            {
            }
        }

        List<PropertyData> iiz;

        public PropertyPath()
        {
        }

        public void SetValue(string value)
        {
        }
    }

    public class PropertyData
    {
        public PropertyInfo PropertyInfo
        {
            set
            {
            }
        }

        public object Instance
        {
            set
            {
            }
        }

        PropertyInfo ija;
        object ijb;
    }
}
