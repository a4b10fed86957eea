/*
 * Carries what one property row needs: its display name and description, the reflected property
 * and the object it belongs to, an optional converter type, and the enable and disable warning
 * texts. The warnings can only be set from within the same assembly.
 */
using System;
using System.Reflection;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.UI
{
    public class PropertyItemDataModel
    {
        string name;
        string description;
        PropertyInfo property;
        object instance;
        Type valueConverter;
        string enableWarning;
        string disableWarning;

        public string Description
        {
            get{ return description; }
            set{ description = value; }
        }
        public string Name
        {
            get{ return name; }
            set{ name = value; }
        }
        public PropertyInfo Property
        {
            get{ return property; }
            set{ property = value; }
        }
        /// <summary>
        /// PropertyGrid sets this to the object being edited, the one that Property belongs to.
        /// </summary>
        public object Instance
        {
            get{ return instance; }
            set{ instance = value; }
        }
        public Type ValueConverter
        {
            get{ return valueConverter; }
            set{ valueConverter = value; }
        }
        public string EnableWarning
        {
            get{ return enableWarning; }
            // Internal, so only code in this assembly, such as PropertyGrid, can set the warnings.
            internal set{ enableWarning = value; }
        }
        public string DisableWarning
        {
            get{ return disableWarning; }
            internal set{ disableWarning = value; }
        }
    }
}
