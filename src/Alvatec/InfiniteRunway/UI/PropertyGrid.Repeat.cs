/*
 * A scrolling property editor that holds a list of PropertyItemControl children. Render and Update
 * pass straight to the ScrollViewer base. Dispose releases each child control, when the list
 * exists, before the viewer itself.
 */
using Alvatec.Framework;
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.UI
{
    public class PropertyGrid : ScrollViewer
    {
        /// <summary>
        /// Pairs a reflected property with its name attribute and its value-converter attribute.
        /// </summary>
        class SortableItem
        {
            public System.Reflection.PropertyInfo Property { get; set; }
            public PropertyNameAttribute NameAttribute { get; set; }
            public ValueConverterAttribute ConverterAttribute { get; set; }
        }
        List<PropertyItemControl> controls;
        Grid grid;
        Canvas canvas;
        public int ItemHeight;
        public bool HideSeparatorLines { get; set; }
        object selectedObject;
        public object SelectedObject { set { selectedObject = value; } }
        public string Category { get; set; }


        public event EventHandler<PropertyGridItemEventArgs> CanAddEnumItem;
        public event EventHandler<PropertyGridItemEventArgs> AddingItem;

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }



        public override void Update(float p)
        {
            base.Update(p);
        }


        void CreateProperties()
        {

        }


        public PropertyGrid()
        {

        }




        void AddProperty(string name, string desc, Type valueConverterType, System.Reflection.PropertyInfo property, string enableWarning, string disableWarning)
        {

        }

        public override void Dispose()
        {
            // The list may be null, in which case only the base is disposed.
            if (controls != null)
            {
                foreach (var control in controls)
                {
                    control.Dispose();
                }
            }

            base.Dispose();
        }
    }
}
