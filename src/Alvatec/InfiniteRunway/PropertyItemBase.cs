/*
 * Holds the data model for a property grid. PropertyItemBase carries tree placement (path, name,
 * depth, expansion state, array index and child items). PropertyGroup adds nothing to it, and
 * PropertyItemDataModel2 adds reflected property metadata, the target instance and display
 * settings. The two EventArgs classes pass arrays of these items for click and value-change
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Alvatec.Framework.Utils;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;

using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace Alvatec.InfiniteRunway
{
    public class PropertyItemBase
    {
        /// <summary>
        /// Only code in the same assembly can set Path, Name, Depth and ArrayIndex; other code can
        /// only read them.
        /// </summary>
        public string Path { get; internal set; }

        public string Name { get; internal set; }

        /// <summary>
        /// Starts as an empty list, so a new item never has null Children. Groups also hold
        /// PropertyItemDataModel2 children.
        /// </summary>
        public List<PropertyItemDataModel2> Children { get; set; } = new List<PropertyItemDataModel2>();

        public bool Expanded { get; set; }

        public int Depth { get; internal set; }

        /// <summary>
        /// Defaults to -1 until assembly code assigns an index.
        /// </summary>
        public int ArrayIndex { get; internal set; } = -1;
    }

    public class PropertyGroup : PropertyItemBase
    {
    }

    /// <summary>
    /// Main data model class of the PropertyGrid2.
    /// </summary>
    public class PropertyItemDataModel2 : PropertyItemBase
    {
        public bool ShowBackground { get; set; }

        public Color BackgroundColor { get; set; }

        public global::System.Reflection.PropertyInfo Property { get; set; }

        public Alvatec.Framework.Utils.PropertyNameAttribute NameAttribute { get; set; }

        public Alvatec.Framework.Utils.PropertySettingsAttribute PropertySettingsAttribute { get; set; }

        public global::System.ComponentModel.TypeConverter ValueConverter { get; set; }

        public string Description { get; set; }

        public object Instance { get; set; }

        public string ValueOverride { get; internal set; }

        public float Index { get; internal set; }

        public string Category { get; internal set; }
    }

    public class ItemClickedEventArgs : EventArgs
    {
        public PropertyItemDataModel2[] Data { get; set; }

        /// <summary>
        /// Click position can be set only from inside the assembly, while Data is publicly
        /// settable.
        /// </summary>
        public Vector2 Position { get; internal set; }
    }

    public class PropertyGrid2ValueChangedEventArgs : EventArgs
    {
        public PropertyItemDataModel2[] Data { get; set; }
    }
}
