/*
 * Describes one editable property: its display name and description, the reflected property and
 * its instance, an optional value-converter type, and warning texts that only this assembly can
 * set.
 */
using System;

namespace Alvatec.InfiniteRunway.UI
{
    public class PropertyItemDataModel
    {
        public string Description { get; set; }
        public string Name { get; set; }
        public System.Reflection.PropertyInfo Property { get; set; }
        public object Instance { get; set; }
        public System.Type ValueConverter { get; set; }
        public string EnableWarning { get; internal set; }
        public string DisableWarning { get; internal set; }
    }
}
