using System;
using System.Collections.Generic;
using System.Reflection;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// What PropertyGrid asks its handlers: the names of the properties to hide (Item), or
    /// whether one property (PropertyInfo) may be added.
    /// </summary>
    public class PropertyGridItemEventArgs : EventArgs
    {
        public PropertyGridItemEventArgs(object source)
        {
            Source = source;
        }

        public object Source { get; private set; }
        public List<string> Item { get; } = new List<string>();
        public PropertyInfo PropertyInfo { get; set; }
        public string PropertyName { get { return PropertyInfo?.Name; } }
        public bool AllowAdd { get; set; } = true;
        public bool Validated { get; set; }
    }
}
