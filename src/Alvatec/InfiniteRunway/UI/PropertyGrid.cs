/*
 * Rebuilds all rows whenever SelectedObject, Category or HideSeparatorLines is set. AddingItem is
 * asked about each public property and can hide it. CanAddEnumItem is raised once per rebuild. The
 * remaining properties carry the Framework PropertyNameAttribute with a matching Category and
 * CanShow set; they are sorted by Index and each becomes a PropertyItemControl row ItemHeight
 * tall, with separators between rows. TotalHeight and OnBoundsChanged then size the scroll
 * content, and Dispose releases the rows and the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// Scrolling list built by reflection from the properties of SelectedObject that carry a
    /// Alvatec.Framework.Utils.PropertyNameAttribute in the current Category.
    /// </summary>
    public class PropertyGrid : ScrollViewer
    {
        /// <summary>
        /// Rows in display order. Each row's position in this list is also its grid row index.
        /// </summary>
        List<PropertyItemControl> controls = new List<PropertyItemControl>();
        Grid grid;
        Canvas canvas;
        /// <summary>
        /// Read only during a rebuild; changing it alone does not relayout existing rows.
        /// </summary>
        public int ItemHeight = 85;
        bool hideSeparatorLines;
        object selectedObject;
        string category;

        public event EventHandler<PropertyGridItemEventArgs> AddingItem;
        /// <summary>
        /// Each of these setters rebuilds at once. Setting SelectedObject before Category therefore
        /// builds once with the old category and then again.
        /// </summary>
        public bool HideSeparatorLines
        {
            set
            {
                hideSeparatorLines = value;
                CreateProperties();
            }
        }

        public object SelectedObject
        {
            set
            {
                selectedObject = value;
                CreateProperties();
            }
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }

        /// <summary>
        /// Raised once per rebuild. The edited object is the sender, and the args are built around
        /// the grid itself.
        /// </summary>
        public event EventHandler<PropertyGridItemEventArgs> CanAddEnumItem;

        public override void Update(float p)
        {
            base.Update(p);
        }

        void CreateProperties()
        {
            // With no object set, nothing is rebuilt and any previous rows stay.
            if (selectedObject == null)
                return;

            var hideE = new PropertyGridItemEventArgs(selectedObject);
            // Subscribers are asked once per property (PropertyInfo) and hide it by clearing
            // AllowAdd or by naming it in Item. Without a handler hideItem is whatever the event
            // args default to, and the Contains call below depends on that.
            if(AddingItem != null)
                foreach (var info in selectedObject.GetType().GetProperties())
                {
                    hideE.PropertyInfo = info;
                    hideE.AllowAdd = true;
                    AddingItem(selectedObject, hideE);
                    if (!hideE.AllowAdd)
                        hideE.Item.Add(info.Name);
                }
            var hideItem = hideE.Item;

            var canAddE = new PropertyGridItemEventArgs(this);
            if(CanAddEnumItem != null)
                CanAddEnumItem(selectedObject, canAddE);


            var list = new List<SortableItem>();
            // Only the first attribute's Category is compared, using string equality, so a null
            // category matches only attributes whose Category is null.
            var propertyList = selectedObject.GetType().GetProperties()
                .Where(x => !hideItem.Contains(x.Name))
                .Where(x => x.GetCustomAttributes(typeof(Alvatec.Framework.Utils.PropertyNameAttribute), true).Length > 0 && ((Alvatec.Framework.Utils.PropertyNameAttribute)x.GetCustomAttributes(typeof(Alvatec.Framework.Utils.PropertyNameAttribute), true)[0]).Category == category)
                .ToList();

            // Properties whose attribute has CanShow false are dropped.
            propertyList = propertyList.Where(x => ((Alvatec.Framework.Utils.PropertyNameAttribute)x.GetCustomAttributes(typeof(Alvatec.Framework.Utils.PropertyNameAttribute), true)[0]).CanShow).ToList();

            foreach (var x in propertyList)
            {
                var item = new SortableItem();
                item.Property = x;
                item.NameAttribute = (Alvatec.Framework.Utils.PropertyNameAttribute)x.GetCustomAttributes(typeof(Alvatec.Framework.Utils.PropertyNameAttribute), true)[0];
                // The converter is optional; with no ValueConverterAttribute a null type is passed
                // on.
                item.ConverterAttribute = ((Alvatec.Framework.Utils.ValueConverterAttribute[])x.GetCustomAttributes(typeof(Alvatec.Framework.Utils.ValueConverterAttribute), true)).FirstOrDefault();

                list.Add(item);
            }

            // OrderBy is stable, so properties with equal Index keep the order GetProperties
            // returned them in.
            var properties = list
                .OrderBy(x => x.NameAttribute.Index)
                .ToList();

            // Each pass disposes the old rows and builds a new grid and canvas. With no matching
            // properties the loop body never runs, and the previous content is left in place.
            foreach (var property in properties)
            {
                if (canvas != null)
                    canvas.Children.Clear();
                foreach(var ctrl in controls)
                    ctrl.Dispose();
                controls.Clear();
                grid = new Grid();
                canvas = new Canvas();
                grid.ColumnSizes = new double[] { -1 };
                // One row of ItemHeight per property.
                grid.RowSizes = properties.Select(x => (double)ItemHeight).ToArray();

                int i = 0;
                foreach (var item in properties)
                {
                    AddProperty(item.NameAttribute.Name, 
                                item.NameAttribute.Description, 
                                item.ConverterAttribute == null 
                                 ? null 
                                 : item.ConverterAttribute.Type, 
                                item.Property, 
                                item.NameAttribute.EnableWarning, 
                                item.NameAttribute.DisableWarning);
                    // A separator goes under every row except the last; hiding lines only sets
                    // their height to 0.
                    if (i < properties.Count - 1)
                    {
                        var separator = new Grid()
                        {
                            Height = hideSeparatorLines ? 0 : 1,
                            VerticalAlignment = VerticalAlignment.Bottom,
                            Background = Color.GhostWhite
                        };
                        // The separator shares the row control's cell and hugs its bottom edge.
                        grid.AddChild(0, i, separator);
                    }
                    i++;
                }

                // The bottom margin of one ItemHeight and the content's top margin of 10 are what
                // TotalHeight counts. For example, 3 rows of 85 give 10 + 85 × 4 = 350.
                grid.Margin = new Margin(0, 0, 0, ItemHeight);
                var content = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Margin(0, 10, 0, 0) };
                content.AddChild(0, 0, grid);
                content.AddChild(0, 0, canvas);
                // Replaces the whole scroll content, so only the new rows are shown.
                Children.Clear();
                AddChild(content);
                TotalHeight = 10 + ItemHeight * (properties.Count + 1);
                // Applied right away so the new content gets the full-width, TotalHeight-tall
                // bounds.
                OnBoundsChanged();
            }
        }

        /// <summary>
        /// The rows take the grid's whole width and the height of all of them.
        /// </summary>
        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            if (Child != null)
                Child.Bounds = new Rectangle(Bounds.X, Bounds.Y, Bounds.Width, (int)TotalHeight);
        }

        public PropertyGrid()
        {
            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            Background = Color.LightPink;
        }

        /// <summary>
        /// The row index is controls.Count, so rows follow call order. The grid must already be
        /// created by CreateProperties.
        /// </summary>
        void AddProperty(string name, string desc, Type valueConverterType, PropertyInfo property, string enableWarning, string disableWarning)
        {
            var control = new PropertyItemControl(this, controls.Count)
            {
                DataModel = new PropertyItemDataModel()
                {
                    // The attribute's name and description are the keys of their texts in the
                    // app's resources, as the settings' enum values are.
                    Name = name.Localize(),
                    Description = desc.Localize(),
                    ValueConverter = valueConverterType,
                    Property = property,
                    Instance = selectedObject,
                    EnableWarning = enableWarning,
                    DisableWarning = disableWarning
                },
                Height = ItemHeight
            };
            grid.AddChild(0, controls.Count, control);
            controls.Add(control);
        }

        public string Category { set{ category = value; CreateProperties(); } }

        public override void Dispose()
        {
            if (canvas != null)
                canvas.Dispose();
            foreach (var control in controls)
            {
                control.Dispose();
            }
            controls.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Pairs a reflected property with its attributes so the list can be sorted by Index before
        /// the rows are built.
        /// </summary>
        class SortableItem
        {
            PropertyInfo property;
            Alvatec.Framework.Utils.PropertyNameAttribute nameAttribute;
            Alvatec.Framework.Utils.ValueConverterAttribute converterAttribute;

            public PropertyInfo Property{ get{ return property; } set{ property = value; } }
            public Alvatec.Framework.Utils.PropertyNameAttribute NameAttribute{ get{ return nameAttribute; } set{ nameAttribute = value; } }
            public Alvatec.Framework.Utils.ValueConverterAttribute ConverterAttribute{ get{ return converterAttribute; } set{ converterAttribute = value; } }
        }
    }

}
