/*
 * Lists the public properties of one or more objects as rows of a touch list box and edits them
 * through reflection. Assigning SelectedObjects runs CreateProperties, which uses AddProperties to
 * build a tree of row models: nested class values and array elements become child rows. With one
 * object, the rows are grouped by category under collapsible PropertyGroup headers and flattened
 * into currentCompleteList, and RefreshExpandedItems picks the visible rows from it. With several
 * objects, only same-named top-level non-array properties are kept, one model array per name.
 * RenderItem draws every row in immediate mode and applies edits at once with
 * PropertyInfo.SetValue, while row expansion and array resizing are queued on the Dispatcher
 * before the row lists are rebuilt.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Alvatec.Framework.Utils;
using System.Reflection;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.UI;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Input;
using System.ComponentModel;
using PropertyNameAttribute = Alvatec.Framework.Utils.PropertyNameAttribute;
using ValueConverterAttribute = Alvatec.Framework.Utils.ValueConverterAttribute;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Each entry in ItemsSource is either a PropertyGroup header or a PropertyItemDataModel2
    /// array. The array holds one model per selected object for the same property, and its first
    /// element drives layout and the shown value.
    /// </summary>
    public class PropertyGrid2 : ListBox
    {
        private object[] selectedObjects;
        /// <summary>
        /// When false, only properties carrying PropertyNameAttribute are listed. When true,
        /// properties without the attribute are also listed under their own property name, but an
        /// attribute whose CanShow is false still hides its property.
        /// </summary>
        public bool ShowAllProperties { get; set; }
        /// <summary>
        /// Assigning this rebuilds every row at once, and null or an empty array clears
        /// ItemsSource. Changing elements of the held array without assigning it again does not
        /// rebuild.
        /// </summary>
        public object[] SelectedObjects
        {
            get
            {
                return this.selectedObjects;
            }

            set
            {
                this.selectedObjects = value;

                this.CreateProperties();
            }
        }

        /// <summary>
        /// Holds the Paths of rows that were expanded before a rebuild. It is filled and emptied
        /// within CreateProperties, so AddItem can reopen rows by Path only during that pass.
        /// </summary>
        List<string> expandedProperties = new List<string>();
        /// <summary>
        /// The complete row list from the previous single-object build, read to carry the expanded
        /// state of headers and rows into the new build.
        /// </summary>
        List<object> previousCompleteList = new List<object>();
        /// <summary>
        /// Flattened rows of the current single-object build, each category header followed by its
        /// property rows. RefreshExpandedItems reads only the headers and their Children from it.
        /// </summary>
        List<object> currentCompleteList = new List<object>();
        /// <summary>
        /// The rows actually shown: every header and, for expanded headers, their children and
        /// expanded descendants. It is assigned to ItemsSource.
        /// </summary>
        List<object> currentVisibleList = new List<object>();
        private int textBlockCount = 0;
        private Vector2 downPosition;

        /// <summary>
        /// Every event starts with an empty delegate, so it can be raised without a null check.
        /// PropertyValueChanging is raised before a slider, button or checkbox writes a value and
        /// PropertyValueChanged after it, so Changing handlers still read the old value.
        /// </summary>
        public event EventHandler<PropertyGrid2ValueChangedEventArgs> PropertyValueChanged = delegate { };
        /// <summary>
        /// Raised from OnClicked with the clicked row's models and the position of the last finger
        /// release.
        /// </summary>
        public event EventHandler<ItemClickedEventArgs> ItemClicked = delegate { };
        public event EventHandler<PropertyGrid2ValueChangedEventArgs> PropertyValueChanging = delegate { };

        public PropertyGrid2()
        {
            SelectedIndexChanged += this.PropertyGrid2_SelectedIndexChanged;
        }


        private void PropertyGrid2_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds all row models from SelectedObjects by reflection and discards the previous
        /// models. The branch for several objects and the branch for one object produce different
        /// ItemsSource shapes, and only the single-object branch keeps expansion state.
        /// </summary>
        private void CreateProperties()
        {
            if (this.SelectedObjects == null || SelectedObjects.Length == 0)
            {
                ItemsSource = null;
                return;
            }

            this.textBlockCount = 0;

            var items = new List<PropertyItemDataModel2>();

            // Only top-level properties end up in items; AddProperties attaches nested values and
            // array elements to their parent's Children instead.
            foreach (var item in this.selectedObjects)
                this.AddProperties(item, items, 0);

            List<PropertyItemDataModel2[]> list = new List<PropertyItemDataModel2[]>();

            if (this.selectedObjects.Length > 1)
            {
                // Grouping by display name pairs the same property across objects. For example,
                // two selected objects that both have a Speed property give one row holding both
                // models, so one edit reaches both objects.
                foreach (var group in items.GroupBy(x => { return x.Name; }))
                {
                    bool match = false;
                    var i = group.First();
                    match = true;
                    // A name group is kept only when its first model has Depth 0 and a non-array
                    // property type. Array rows and their add and remove children are therefore
                    // never offered across several objects.
                    match = i.Depth == 0;

                    if (i.Property.PropertyType.IsArray)
                        match = false;

                    if (match)
                    {
                        var values = new PropertyItemDataModel2[group.Count()];

                        int y = 0;
                        foreach (var item in group)
                        {
                            values[y] = item;
                            y++;
                        }

                        list.Add(values);
                    }
                }

                // This list has no PropertyGroup headers, and OnClicked tells the two modes apart
                // by the runtime type of ItemsSource.
                this.ItemsSource = list;
            }
            else
            {
                foreach (var item in items)
                {
                    list.Add(new PropertyItemDataModel2[] { item });
                }

                // Each row is wrapped in a one-element array so both modes share the row shape,
                // and the categories are then sorted by name.
                var grouped = list.GroupBy(x => { return x[0].Category; }).OrderBy(x => { return x.Key; });

                // The old complete list is kept so that expansion of rows and headers survives the
                // rebuild.
                this.previousCompleteList = currentCompleteList;

                this.expandedProperties.Clear();

                if (previousCompleteList != null)
                {
                    foreach (var item in previousCompleteList)
                    {
                        // Entries other than headers are the one-element model arrays, so the cast
                        // reads the row's model.
                        if (!(item is PropertyGroup) && (item as PropertyItemBase[])[0].Expanded)
                        {
                            this.expandedProperties.Add((item as PropertyItemBase[])[0].Path);
                        }
                    }
                }

                currentCompleteList = new List<object>();
                currentVisibleList = new List<object>();

                foreach (var group in grouped)
                {
                    // The post-increment gives the header Depth 0 and leaves depth at 1, so
                    // property rows sit one indent step below their header and their children
                    // start at 2.
                    int depth = 0;

                    var pg = new PropertyGroup
                    {
                        Name = group.Key,
                        Depth = depth++,
                        Expanded = false
                    };

                    // Headers are matched by category name, so a category that was open before the
                    // rebuild stays open. Model arrays are not PropertyItemBase instances, so the
                    // filter passes only headers.
                    var val = previousCompleteList.Where(x => x is PropertyItemBase).Where(x => (x as PropertyItemBase).Name == pg.Name).FirstOrDefault();
                    if (val != null)
                    {
                        pg.Expanded = (val as PropertyItemBase).Expanded;
                    }

                    currentCompleteList.Add(pg);

                    foreach (var item in group)
                    {
                        item[0].Depth = depth;
                    }

                    // RefreshExpandedItems reaches a category's rows only through these Children,
                    // so a row missing here is never shown.
                    pg.Children.AddRange(group.Select(x => { return x[0]; }));


                    foreach (var item in group)
                    {
                        // AddItemToFullList flattens each property and its descendants into the
                        // complete list and restores expansion from expandedProperties on the way.
                        this.AddItemToFullList(currentCompleteList, item[0], depth + 1);
                    }
                }

                // ImmediateRenderer keys text block state by the same Path string that RenderItem
                // passes to TextBlock. Resetting it for each row keeps edit fields in step with
                // the rebuilt models.
                foreach (var item in currentCompleteList)
                {
                    PropertyItemDataModel2[] test = item as PropertyItemDataModel2[];

                    if (test != null && test[0] != null)
                    {
                        PropertyItemBase tt = test[0];
                        if (!string.IsNullOrEmpty(tt.Path))
                        {
                            ImmediateRenderer.ResetTextBlock(tt.Path);
                        }
                    }
                }

                // The General category is opened on every rebuild, even if it was collapsed
                // before.
                foreach (var item in currentCompleteList)
                {
                    if (item is PropertyGroup)
                    {
                        PropertyGroup group = item as PropertyGroup;
                        if (group.Name == "General")
                        {
                            group.Expanded = true;
                        }
                    }
                }

                this.RefreshExpandedItems();
                // Expansion was restored in the pass above. Emptying the list stops later
                // refreshes from ToggleItem reopening a row that the user has collapsed, because
                // AddItem consults the list only while it is non-empty.
                this.expandedProperties.Clear();

                this.ItemsSource = currentVisibleList;
            }
        }

        /// <summary>
        /// Rebuilds only the visible list from the headers and their Children, reading each row's
        /// Expanded flag. It neither re-reads property values nor changes the model tree, which
        /// makes it the cheap path that ToggleItem uses.
        /// </summary>
        private void RefreshExpandedItems()
        {
            currentVisibleList = new List<object>();

            foreach (var item in currentCompleteList)
            {
                if (item is PropertyGroup)
                {
                    PropertyGroup item2 = (PropertyGroup)item;

                    currentVisibleList.Add(item2);

                    if (item2.Expanded)
                    {
                        foreach (var child in item2.Children)
                        {
                            AddItem(currentVisibleList, child);
                        }
                    }
                }
            }

            ItemsSource = currentVisibleList;
        }

        /// <summary>
        /// Appends the row wrapper and walks its children through AddItem, which reopens rows whose
        /// Paths were expanded before the rebuild. A depth of -1 leaves the children's Depth as it
        /// is.
        /// </summary>
        private void AddItemToFullList(List<object> list, PropertyItemDataModel2 item, int depth = -1)
        {
            list.Add(new PropertyItemDataModel2[] { item });

            foreach (var child in item.Children)
            {
                if (depth != -1)
                {
                    child.Depth = depth;
                    AddItem(list, child, depth + 1);
                }

                AddItem(list, child);
            }
        }

        /// <summary>
        /// Appends the row, reopens it when it is collapsed but its Path is in expandedProperties,
        /// and descends only into expanded rows. Each child gets the parent's Depth plus one; for
        /// example, a row at Depth 2 places its children at 3 and their children at 4.
        /// </summary>
        private void AddItem(List<object> list, PropertyItemDataModel2 item, int depth = -1)
        {
            list.Add(new PropertyItemDataModel2[] { item });

            if (!item.Expanded && expandedProperties.Count > 0)
            {
                item.Expanded = expandedProperties.Contains(item.Path);
            }

            if (item.Expanded)
            {
                foreach (var child in item.Children)
                {
                    child.Depth = item.Depth + 1;
                    AddItem(list, child, child.Depth + 1);
                }
            }
        }

        /// <summary>
        /// Reflects the public properties of item into row models. Rows without a parent go to
        /// rootItems and rows with a parent go to parent.Children. Recursion covers nested class
        /// values and array elements, and a null item adds nothing, so null nested values and null
        /// array slots produce no child rows.
        /// </summary>
        private void AddProperties(object item, List<PropertyItemDataModel2> rootItems, int depth, PropertyItemDataModel2 parent = null)
        {
            if (item == null)
                return;

            var properties = item.GetType().GetProperties();
            foreach (var property in properties)
            {
                // Attributes are read with inheritance, so attributes declared on an overridden
                // base property also count.
                var attributes = property.GetCustomAttributes(true);
                var nameAttribute = attributes.Where(x => x is PropertyNameAttribute).FirstOrDefault() as PropertyNameAttribute;
                var typeConverterAttribute = attributes.Where(x => x is TypeConverterAttribute).FirstOrDefault() as TypeConverterAttribute;
                var settingsAttribute = attributes.Where(x => x is PropertySettingsAttribute).FirstOrDefault() as PropertySettingsAttribute;

                // A property is shown when it has a name attribute or ShowAllProperties is set,
                // and then only if that attribute does not forbid showing it.
                if (nameAttribute != null || this.ShowAllProperties)
                {
                    if (nameAttribute == null || nameAttribute.CanShow)
                    {
                        // if no name attribute, create one with the default name as the property name
                        if (nameAttribute == null)
                            nameAttribute = new PropertyNameAttribute(property.Name, string.Empty);

                        var eventArgs = new PropertyGridItemEventArgs(this);
                        eventArgs.PropertyInfo = property;
                        eventArgs.Validated = true;

                        if (eventArgs.Validated)
                        {
                            var test = property.PropertyType.GetProperty(property.Name);

                            TypeConverter converter = null;
                            // An explicit TypeConverterAttribute is resolved by type name and
                            // instantiated. Vector3 properties without one get
                            // Vector3TypeConverter, so their text is both shown and parsed through
                            // it.
                            if (typeConverterAttribute != null)
                            {
                                converter = Activator.CreateInstance(Type.GetType(typeConverterAttribute.ConverterTypeName, false)) as TypeConverter;
                            }
                            else if (property.PropertyType == typeof(Vector3))
                            {
                                converter = Activator.CreateInstance(typeof(Vector3TypeConverter)) as TypeConverter;
                            }

                            // Instance is the object this property is read from and written to.
                            // For nested rows it is the nested value, not the selected object.
                            var pt = new PropertyItemDataModel2
                            {
                                Property = property,
                                NameAttribute = nameAttribute,
                                PropertySettingsAttribute = settingsAttribute,
                                Name = nameAttribute != null ? nameAttribute.Name : property.Name,
                                Description = nameAttribute != null ? nameAttribute.Description : string.Empty,
                                ValueConverter = converter,
                                ValueOverride = string.Empty,
                                Instance = item,
                                Category = nameAttribute != null ? nameAttribute.Category : (depth == 0 ? "Uncategorized" : string.Empty),
                                Index = nameAttribute != null ? nameAttribute.Index : 0
                            };

                            // The Path appends the Name to the parent's Path, or to "/" at the top
                            // level. For example, a top-level Speed row gets "//Speed", and its
                            // child X gets "//Speed/X".
                            var path = parent != null && !string.IsNullOrEmpty(parent.Path) ? parent.Path : "/";
                            pt.Path = path + '/' + pt.Name;

                            if (parent != null)
                            {
                                parent.Children.Add(pt);
                            }
                            else
                            {
                                rootItems.Add(pt);
                            }

                            // Array properties become a header row that shows the element count,
                            // followed by one child row per element and an add row at the end.
                            if (property.PropertyType.IsArray)
                            {
                                pt.ShowBackground = true;
                                pt.BackgroundColor = new Color(32, 32, 32, 255);

                                var arrayValues = (property.GetValue(item) as Array);
                                var v = property.GetValue(item);

                                if (arrayValues != null)
                                {
                                    // For example, an array of three elements shows "(3 items)" in
                                    // the value column through ValueOverride.
                                    pt.ValueOverride = string.Format("({0} items)", arrayValues.Length);

                                    int i = 0;
                                    foreach (var value in arrayValues)
                                    {
                                        if (value != null)
                                        {
                                            // Primitive and string elements are edited inline as
                                            // text. Any other element becomes a row that can be
                                            // removed and expanded into the element's own
                                            // properties.
                                            if (value.GetType().IsPrimitive || value.GetType() == typeof(string))
                                            {
                                                // Name shows the element's text, because the format
                                                // string uses only its second argument.
                                                var dataValue = new ArrayPrimitiveItemPropertyItemDataModel2
                                                {
                                                    Property = property,
                                                    Name = string.Format("{1}", i, value.ToString()),
                                                    ValueOverride = "Remove Item",
                                                    Instance = item,
                                                    Index = nameAttribute != null ? nameAttribute.Index : 0,
                                                    ArrayIndex = i,
                                                    ShowBackground = true,
                                                    BackgroundColor = new Color(16, 16, 16, 255)
                                                };

                                                // For example, element 0 of a top-level Tags array
                                                // gets the Path "//Tags/0".
                                                dataValue.Path = path + '/' + pt.Name + '/' + i;
                                                pt.Children.Add(dataValue);
                                            }
                                            else
                                            {
                                                var dataValue = new RemoveArrayItemPropertyItemDataModel2
                                                {
                                                    Property = property,
                                                    Name = string.Format("{1}", i, value.ToString()),
                                                    ValueOverride = "Remove Item",
                                                    Instance = item,
                                                    Index = nameAttribute != null ? nameAttribute.Index : 0,
                                                    ArrayIndex = i,
                                                    ShowBackground = true,
                                                    BackgroundColor = new Color(16, 16, 16, 255)
                                                };

                                                pt.Children.Add(dataValue);

                                                dataValue.Path = path + '/' + pt.Name + '/' + i;

                                                // Passing the element row as parent attaches the
                                                // element's properties as its children, two levels
                                                // below the array property.
                                                AddProperties(value, null, depth + 2, dataValue); 
                                            }
                                            i++;
                                        }
                                    }

                                    // The add row always follows the element rows, so in
                                    // RenderItem it sits at the end of the array's children.
                                    var modelAdd2 = new AddArrayItemPropertyItemDataModel2
                                    {
                                        Property = property,
                                        Name = string.Empty,
                                        ValueOverride = "Add New Item",
                                        Instance = item,
                                        Index = nameAttribute != null ? nameAttribute.Index : 0,
                                    };

                                    pt.Children.Add(modelAdd2);
                                }
                                else
                                {
                                    // A null array shows a count of 0.
                                    pt.ValueOverride = string.Format("({0} items)", 0);

                                    var modelAdd = new AddArrayItemPropertyItemDataModel2
                                    {
                                        Property = property,
                                        Name = string.Empty,
                                        ValueOverride = "Add New Item",
                                        Instance = item,
                                        Index = nameAttribute != null ? nameAttribute.Index : 0,
                                    };

                                    if (parent != null)
                                    {
                                        parent.Children.Add(modelAdd);
                                    }
                                }
                            }
                            else if (property.PropertyType.IsClass && property.Name != "SyncRoot" && property.PropertyType != typeof(Type) && property.PropertyType != typeof(string))
                            {
                                var value = property.GetValue(item);
                                AddProperties(value, null, depth + 1, pt);
                            }
                        }
                    }
                }
            }
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            base.OnFingerMoved(e);
        }

        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            // The release position is kept because OnClicked reports it, so a release must have
            // happened before a click is handled.
            this.lastTouchActionEventArgs = e;
            base.OnFingerReleased(e);
        }

        private TouchActionEventArgs lastTouchActionEventArgs = null;

        /// <summary>
        /// Reports the clicked row through ItemClicked and then runs the base click handling.
        /// </summary>
        protected override void OnClicked()
        {
            if (this.SelectedIndex < 0)
                return;

            // In the multi-object list the data comes straight from the indexed entry. In the
            // single-object list SelectedItem is used, which gives null Data for a category
            // header.
            if (this.ItemsSource is List<PropertyItemDataModel2[]>)
            {
                var items = this.ItemsSource as List<PropertyItemDataModel2[]>;

                if (items.Count != 0)
                {
                    ItemClicked(this, new ItemClickedEventArgs
                    {
                        Data = items[this.SelectedIndex],
                        Position = this.lastTouchActionEventArgs.Position,
                    });
                }
            }
            else
            {
                var items = this.ItemsSource as List<object>;
                var item = items[this.SelectedIndex];

                ItemClicked(this, new ItemClickedEventArgs
                {
                    Data = this.SelectedItem as PropertyItemDataModel2[],
                    Position = this.lastTouchActionEventArgs.Position,
                });
            }

            base.OnClicked();
        }

        /// <summary>
        /// Grows each target array by one element and assigns the new array back to the property.
        /// The rebuild and the change event are queued, because this is reached from a button drawn
        /// inside RenderItem.
        /// </summary>
        private void AddItemToArray(PropertyGrid2.AddArrayItemPropertyItemDataModel2[] dataModels)
        {
            foreach (var dataModel in dataModels)
            {
                var arrayValues = dataModel.Property.GetValue(dataModel.Instance) as Array;
                var arrayType = dataModel.Property.PropertyType.GetElementType();
                Array newArray = null;
                object newItem = null;
                // Strings start as empty text. Every other element type is created with
                // Activator.CreateInstance, so it needs a public parameterless constructor unless
                // it is a value type.
                if (arrayType == typeof(string))
                    newItem = string.Empty;
                else
                    newItem = Activator.CreateInstance(arrayType);

                if (arrayValues != null)
                {
                    // The existing elements are copied in order and the new item goes last; for
                    // example, a three-element array becomes four elements with the new item at
                    // index 3. A null array becomes a one-element array.
                    newArray = Array.CreateInstance(arrayType, arrayValues.Length + 1);

                    for (int j = 0; j < arrayValues.Length; j++)
                    {
                        object value = arrayValues.GetValue(j);

                        newArray.SetValue(value, j);
                    }

                    // add new item
                    newArray.SetValue(newItem, arrayValues.Length);
                }
                else
                {
                    newArray = Array.CreateInstance(arrayType, 1);

                    newArray.SetValue(newItem, 0);
                }

                // The whole array is replaced through the property setter rather than changed in
                // place.
                dataModel.Property.SetValue(dataModel.Instance, newArray);

                // The rows are rebuilt before PropertyValueChanged is raised, so handlers see the
                // new row list.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.CreateProperties();

                    this.PropertyValueChanged(this, new PropertyGrid2ValueChangedEventArgs() { Data = new[] { dataModel } });

                }));
            }
        }

        /// <summary>
        /// Builds an array one element shorter that leaves out arrayIndex and assigns it through
        /// the property setter. Only the first model's object is changed.
        /// </summary>
        private void RemoveItemFromArray(PropertyItemDataModel2[] dataModel, int arrayIndex)
        {
            var arrayValues = dataModel[0].Property.GetValue(dataModel[0].Instance) as Array;

            // For example, the array [a, b, c] with arrayIndex 1 becomes [a, c], with later
            // elements moving down one index.
            Array newArray = Array.CreateInstance(dataModel[0].Property.PropertyType.GetElementType(), arrayValues.Length - 1);

            int index = 0;
            for (int i = 0; i < arrayValues.Length; i++)
            {
                if (i != arrayIndex)
                {
                    object value = arrayValues.GetValue(i);

                    newArray.SetValue(value, index++);
                }
            }

            dataModel[0].Property.SetValue(dataModel[0].Instance, newArray);

            // This runs from the confirmation callback rather than during drawing, so the rows are
            // rebuilt at once and only the change event is queued.
            this.CreateProperties();

            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.PropertyValueChanged(this, new PropertyGrid2ValueChangedEventArgs() { Data = new[] { dataModel[0] } });

            }));
        }


        internal override void OnTap(TouchActionEventArgs e)
        {
            base.OnTap(e);
        }

        /// <summary>
        /// Gives the text shared by all the models of one row. It returns false at the first model
        /// whose text differs, leaving value empty; for example, Speed 5 and 5 give true with "5",
        /// while 5 and 6 give false with "". An empty array gives true with "".
        /// </summary>
        private bool GetBoundValueString(PropertyItemDataModel2[] dataModels, out string value)
        {
            string match = string.Empty;
            int i = 0;
            value = string.Empty;

            foreach (var dataModel in dataModels)
            {
                if (i == 0)
                    match = this.GetBoundValueString(dataModel);
                else
                {
                    if (string.Compare(this.GetBoundValueString(dataModel), match) != 0)
                        return false;
                }

                i++;
            }

            value = match;

            return true;
        }

        /// <summary>
        /// Gives the display text of one model. A converter is used when present, otherwise
        /// ToString; a null property, instance or value gives "".
        /// </summary>
        private string GetBoundValueString(PropertyItemDataModel2 data)
        {
            if (data.Property != null)
            {
                if (data.Instance != null)
                {
                    if (data.Property.PropertyType.IsArray)
                    {
                        // Among array rows, only primitive element rows have text, read from the
                        // element at their ArrayIndex. Header, add and remove rows of arrays give
                        // "".
                        if (data is ArrayPrimitiveItemPropertyItemDataModel2)
                        {
                            var value = (data.Property.GetValue(data.Instance, null) as Array).GetValue((data as ArrayPrimitiveItemPropertyItemDataModel2).ArrayIndex);

                            if (value == null)
                                return string.Empty;

                            return value.ToString();
                        }
                    }
                    else
                    {
                        var value = data.Property.GetValue(data.Instance, null);

                        if (data.ValueConverter != null)
                        {
                            string displayValue = (string)data.ValueConverter.ConvertTo(value, typeof(string));

                            return displayValue;
                        }
                        else if (value != null)
                        {
                            return value.ToString();
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Each overload writes the same value to every model's property on that model's own
        /// instance, which is how one edit reaches all selected objects. PropertyInfo.SetValue
        /// rejects a value whose type does not fit the property.
        /// </summary>
        private void SetPropertyValue(PropertyItemDataModel2[] dataModels, double value)
        {
            for (int i = 0; i < dataModels.Length; i++)
                dataModels[i].Property.SetValue(dataModels[i].Instance, value);
        }
        private void SetPropertyValue(PropertyItemDataModel2[] dataModels, float value)
        {
            for (int i = 0; i < dataModels.Length; i++)
                dataModels[i].Property.SetValue(dataModels[i].Instance, value);
        }
        private void SetPropertyValue(PropertyItemDataModel2[] dataModels, int value)
        {
            for (int i = 0; i < dataModels.Length; i++)
                dataModels[i].Property.SetValue(dataModels[i].Instance, value);
        }
        /// <summary>
        /// For array properties, the text is stored into the existing array at each model's
        /// ArrayIndex instead of replacing the property value.
        /// </summary>
        private void SetPropertyValue(PropertyItemDataModel2[] dataModels, string value)
        {
            for (int i = 0; i < dataModels.Length; i++)
            {
                if (dataModels[i].Property.PropertyType.IsArray)
                {
                    var arrayValues = dataModels[i].Property.GetValue(dataModels[i].Instance, null) as Array;

                    arrayValues.SetValue(value, dataModels[i].ArrayIndex);
                }
                else
                {
                    dataModels[i].Property.SetValue(dataModels[i].Instance, value);
                }
            }
        }
        private void SetPropertyValue(PropertyItemDataModel2[] dataModels, bool value)
        {
            for (int i = 0; i < dataModels.Length; i++)
                dataModels[i].Property.SetValue(dataModels[i].Instance, value);
        }

        /// <summary>
        /// Raised for each entry drawn in the enum selection menu, with the menu's rendering
        /// arguments passed through unchanged.
        /// </summary>
        public event RenderingItemDelegate EnumContextMenuRenderingItem = delegate { };

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }

        /// <summary>
        /// Draws one row every frame in immediate mode and also handles its input. Buttons,
        /// sliders, checkboxes and text blocks return their interaction results while being drawn,
        /// so edits are applied inside this method.
        /// </summary>
        protected override void RenderItem(RenderingContext context, int yIndex, object item, Rectangle itemBounds, Color foregroundColor)
        {
            context.DrawRectangle(itemBounds, Color.Black, Color.Transparent, 1.0f, 0.0f);

            if (item == null)
                return;

            bool selected = false;

            if (SelectedItem != null)
            {
                if (SelectedItem.Equals(item))
                    selected = true;
            }

            // The Segoe font handle is chosen for the current DPI and the list's FontSize.
            int font = UIUtils.GetFontForCurrentDpi("SegoeWP", (int)FontSize);

            // The row is split into 40 percent for the name and 60 percent for the value; for
            // example, a 500-pixel row gives a 200-pixel name column and a 300-pixel value column.
            const float segmentOne = (0.4f);
            const float segmentTwo = (0.6f);

            var segmentOneWidth = itemBounds.Width * segmentOne;
            var segmentTwoWidth = itemBounds.Width * segmentTwo;


            int wheelPadding = UIUtils.ScaleForCurrentDPI(5);

            Color bgColor = Color.Black;
            if (selected)
            {
                bgColor = Color.Orange;
                // Selected rows are drawn orange with black text, and the header branch below
                // repeats the rule over its own grey background.
                foregroundColor = Color.Black;
            }

            if (item is PropertyGroup)
            {
                PropertyGroup i = item as PropertyGroup;

                // Headers are indented one extra ItemHeight to leave room for the toggle button;
                // for example, with ItemHeight 40 and Depth 0 the name starts 40 pixels in.
                int depth = this.ItemHeight * (i.Depth + 1);

                bgColor = new Color(32, 32, 32, 255);

                if (selected)
                {
                    bgColor = Color.Orange;
                    foregroundColor = Color.Black;
                }

                context.DrawRectangle(new Rectangle(itemBounds.X, itemBounds.Y, itemBounds.Width, itemBounds.Height), bgColor, Color.Transparent, 1.0f, 0.0f);

                context.DrawLine(
                    new Vector2(itemBounds.X, itemBounds.Bottom),
                    new Vector2(itemBounds.Right, itemBounds.Bottom),
                    Color.Gray,
                    1.0f);

                context.DrawString(
                    i.Name,
                    itemBounds.X + depth + wheelPadding,
                    itemBounds.Y,
                    segmentOneWidth,
                    itemBounds.Height,
                    font,
                    foregroundColor,
                    TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter);

                // The square toggle sits at the row's left edge. ToggleItem queues the change, so
                // the visible list is not replaced while rows are being drawn.
                if (ImmediateRenderer.Button(context, i.Expanded ? "-" : "+", new Rectangle(itemBounds.X, itemBounds.Y, this.ItemHeight, this.ItemHeight)))
                {
                    this.ToggleItem(i);
                }

            }
            else
            {
                context.DrawRectangle(new Rectangle(itemBounds.X, itemBounds.Y, itemBounds.Width, itemBounds.Height), bgColor, Color.Transparent, 1.0f, 0.0f);



                var dataModels = item as PropertyItemDataModel2[];
                // Every non-header row is a model array, and its first model decides the layout.
                var data = dataModels[0];

                // Each Depth step indents by one ItemHeight; for example, Depth 2 with ItemHeight
                // 40 starts the content 80 pixels in.
                int depth = this.ItemHeight * data.Depth;

                bool showNameText = true;

                if (data is RemoveArrayItemPropertyItemDataModel2)
                {
                    showNameText = false;
                }
                else
                {
                    if (data is ArrayPrimitiveItemPropertyItemDataModel2)
                    {
                        showNameText = false;
                    }
                }

                string value;
                // value is empty when the selected objects disagree, so mixed values show as blank
                // text.
                bool hasValue = this.GetBoundValueString(dataModels, out value);

                context.DrawLine(
                    new Vector2(itemBounds.X, itemBounds.Bottom),
                    new Vector2(itemBounds.Right, itemBounds.Bottom),
                    Color.Gray,
                    1.0f);

                if (data is AddArrayItemPropertyItemDataModel2)
                {
                    // The add button is a square as tall as the row, placed at the right edge.
                    int width = itemBounds.Height;
                    var removeButton = new Rectangle(itemBounds.Right - width, itemBounds.Y, (int)(width), itemBounds.Height);

                    if (ImmediateRenderer.Button(context, "+", removeButton))
                    {
                        this.AddItemToArray(dataModels.Select(x => { return x as AddArrayItemPropertyItemDataModel2; }).ToArray());
                    }
                }
                else if (data is ArrayPrimitiveItemPropertyItemDataModel2)
                {
                    int width = itemBounds.Height;

                    var removeButton = new Rectangle(itemBounds.Right - width, itemBounds.Y, (int)(width), itemBounds.Height);

                    // Removal waits for the first modal button, and the element index is taken
                    // from the row's first model.
                    if (ImmediateRenderer.Button(context, "-", removeButton))
                    {
                        ModalAlert.Show("Airfield Editor", "Remove Item?", "Yes", "Cancel", res =>
                        {
                            if (res == ModalAlert.ModalAlertResult.Button1)
                            {
                                var dm = dataModels.Select(x => { return x as ArrayPrimitiveItemPropertyItemDataModel2; }).ToArray();
                                this.RemoveItemFromArray(dm, ((data as ArrayPrimitiveItemPropertyItemDataModel2).ArrayIndex));
                            }
                        });
                    }

                    // The editable text spans from the indent to just left of the remove button.
                    // On commit only this row's model is written, through UpdateText.
                    var strasdf = new StringBuilder(value);

                    int x = itemBounds.X + depth + wheelPadding;

                    if (ImmediateRenderer.TextBlock(strasdf, context, x, itemBounds.Y, removeButton.X - x - wheelPadding, itemBounds.Height, font, Color.White, TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter, data.Path, selected, ImmediateRenderer.KeyboardType.Text))
                    {
                        this.currentDataItem = new PropertyItemDataModel2[] { data };
                        this.UpdateText(strasdf.ToString());
                    }
                }
                else if (data is RemoveArrayItemPropertyItemDataModel2)
                {
                    int width = itemBounds.Height;

                    // An expand button is drawn only for rows with children, and the indent then
                    // grows by one ItemHeight so the name clears the button.
                    if (data.Children.Count > 0)
                    {
                        if (ImmediateRenderer.Button(context, data.Expanded ? "-" : "+", new Rectangle(itemBounds.X + depth, itemBounds.Y, this.ItemHeight, this.ItemHeight)))
                        {
                            this.ToggleItem(data);
                        }

                        depth += this.ItemHeight;
                    }

                    var removeButton = new Rectangle(itemBounds.Right - width, itemBounds.Y, (int)(width), itemBounds.Height);

                    if (ImmediateRenderer.Button(context, "-", removeButton))
                    {
                        ModalAlert.Show("Airfield Editor", "Remove Item?", "Yes", "Cancel", res =>
                        {
                            if (res == ModalAlert.ModalAlertResult.Button1)
                            {
                                var dm = dataModels.Select(x => { return x as RemoveArrayItemPropertyItemDataModel2; }).ToArray();
                                this.RemoveItemFromArray(dm, ((data as RemoveArrayItemPropertyItemDataModel2).ArrayIndex));
                            }
                        });
                    }

                    ImmediateRenderer.TextBlock(data.Name,
                        context,
                        itemBounds.X + depth + wheelPadding,
                        itemBounds.Y,
                        segmentOneWidth,
                        itemBounds.Height,
                        font,
                        foregroundColor,
                        TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter,
                        -1,
                        false);

                }
                else if (!string.IsNullOrEmpty(data.ValueOverride))
                {
                    // Rows with a ValueOverride, such as array headers, show that fixed text in
                    // the value column instead of an editor.
                    if (data.Children.Count > 0)
                    {
                        if (ImmediateRenderer.Button(context, data.Expanded ? "-" : "+", new Rectangle(itemBounds.X + depth, itemBounds.Y, this.ItemHeight, this.ItemHeight)))
                        {
                            this.ToggleItem(data);
                        }

                        depth += this.ItemHeight;
                    }

                    context.DrawString(
                        data.Name,
                        itemBounds.X + depth + wheelPadding,
                        itemBounds.Y,
                        segmentOneWidth,
                        itemBounds.Height,
                        font,
                        foregroundColor,
                        TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter);

                    ImmediateRenderer.TextBlock(data.ValueOverride, context, itemBounds.X + (itemBounds.Width * segmentOne), itemBounds.Y, segmentTwoWidth - wheelPadding, itemBounds.Height, font, foregroundColor, TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter, -1);
                }
                else
                {
                    if (data.Children.Count > 0)
                    {
                        if (ImmediateRenderer.Button(context, data.Expanded ? "-" : "+", new Rectangle(itemBounds.X + depth, itemBounds.Y, this.ItemHeight, this.ItemHeight)))
                        {
                            this.ToggleItem(data);
                        }

                        depth += this.ItemHeight;
                    }

                    if (showNameText)
                    {
                        context.DrawString(
                            data.Name,
                            itemBounds.X + depth + wheelPadding,
                            itemBounds.Y,
                            segmentOneWidth,
                            itemBounds.Height,
                            font,
                            foregroundColor,
                            TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter);
                    }

                    // The value is read from the first model only, and the editor below writes to
                    // every model of the row.
                    if (data.Property != null &&
                        data.Property.DeclaringType != typeof(string))
                    {
                        var value2 = data.Property.GetValue(data.Instance, null);
                        // The float and int editors are used only when a PropertySettingsAttribute
                        // is present. The bool, enum and text editors are reached only when it is
                        // absent.
                        if (data.PropertySettingsAttribute != null)
                        {
                            if (data.Property.PropertyType == typeof(float))
                            {
                                int wheelSize = itemBounds.Height;
                                var fValue = (float)value2;

                                var sliderBounds = new Rectangle(
                                    (int)(itemBounds.X + segmentOneWidth),
                                    itemBounds.Y + 1,
                                    (int)segmentTwoWidth,
                                    itemBounds.Height - 2);

                                var plusButton = new Rectangle(
                                    itemBounds.Right - wheelSize,
                                    itemBounds.Y,
                                    (int)(wheelSize),
                                    itemBounds.Height);

                                var minusButton = new Rectangle(
                                    itemBounds.Right - (wheelSize * 2),
                                    itemBounds.Y,
                                    (int)(wheelSize),
                                    itemBounds.Height);

                                // The text box leaves room for two square buttons. For example,
                                // with the value column at 200 to 500 and a height of 40, the text
                                // box spans 300 minus 80 pixels, minus covers 420 to 460 and plus
                                // covers 460 to 500.
                                var textBox = new Rectangle(sliderBounds.X, sliderBounds.Y, sliderBounds.Width - (wheelSize * 2), sliderBounds.Height);

                                // The attribute's Min, Max and Increment replace these defaults,
                                // since this branch requires the attribute.
                                float sliderMin = 0.0f;
                                float sliderMax = 100.0f;
                                float sliderInc = 0.1f;

                                if (data.PropertySettingsAttribute != null)
                                {
                                    sliderMin = data.PropertySettingsAttribute.Min;
                                    sliderMax = data.PropertySettingsAttribute.Max;
                                }

                                bool propertyValueChanging = false;

                                var oldValue = fValue;

                                ImmediateRenderer.Slider(context, value, ref fValue, sliderMin, sliderMax, textBox, 3);

                                // A change made by dragging the slider is detected by comparing
                                // the value before and after the call.
                                if (oldValue != fValue)
                                {
                                    propertyValueChanging = true;
                                }

                                if (data.PropertySettingsAttribute != null)
                                {
                                    sliderInc = data.PropertySettingsAttribute.Increment;
                                }

                                if (ImmediateRenderer.Button(context, "+", plusButton))
                                {
                                    fValue += sliderInc;
                                    propertyValueChanging = true;
                                }

                                if (ImmediateRenderer.Button(context, "-", minusButton))
                                {
                                    fValue -= sliderInc;
                                    propertyValueChanging = true;
                                }

                                // The three checks keep the order Changing, then write, then
                                // Changed, and nothing is raised when the value is unchanged.
                                if (propertyValueChanging)
                                {
                                    this.PropertyValueChanging(this, new PropertyGrid2ValueChangedEventArgs() { Data = dataModels });
                                }

                                if (propertyValueChanging)
                                {
                                    this.SetPropertyValue(dataModels, fValue);
                                }

                                if (propertyValueChanging)
                                    this.PropertyValueChanged(this, new PropertyGrid2ValueChangedEventArgs() { Data = dataModels });
                            }
                            else if (data.Property.PropertyType == typeof(int))
                            {
                                // Here the buttons are one sixth of the row width; for example, a
                                // 600-pixel row gives 100-pixel buttons.
                                int wheelSize = itemBounds.Width / 6;
                                // The int is held as a float so it can share the slider and step
                                // logic with the float editor.
                                float fValue = (int)value2;

                                var sliderBounds = new Rectangle(
                                    (int)(itemBounds.X + segmentOneWidth),
                                    itemBounds.Y + 1,
                                    (int)segmentTwoWidth,
                                    itemBounds.Height - 2);

                                var plusButton = new Rectangle(
                                    itemBounds.Right - wheelSize,
                                    itemBounds.Y,
                                    (int)(wheelSize),
                                    itemBounds.Height);

                                var minusButton = new Rectangle(
                                    itemBounds.Right - (wheelSize * 2),
                                    itemBounds.Y,
                                    (int)(wheelSize),
                                    itemBounds.Height);

                                var textBox = new Rectangle(sliderBounds.X, sliderBounds.Y, sliderBounds.Width - (wheelSize * 2), sliderBounds.Height);

                                float sliderMin = 0.0f;
                                float sliderMax = 100.0f;
                                float sliderInc = 0.1f;

                                if (data.PropertySettingsAttribute != null)
                                {
                                    sliderMin = data.PropertySettingsAttribute.Min;
                                    sliderMax = data.PropertySettingsAttribute.Max;
                                }

                                bool propertyValueChanging = false;

                                var oldValue = fValue;

                                ImmediateRenderer.Slider(context, value, ref fValue, sliderMin, sliderMax, textBox, 0);

                                if (oldValue != fValue)
                                {
                                    propertyValueChanging = true;
                                }

                                if (data.PropertySettingsAttribute != null)
                                {
                                    sliderInc = data.PropertySettingsAttribute.Increment;
                                }

                                if (ImmediateRenderer.Button(context, "+", plusButton))
                                {
                                    fValue += sliderInc;
                                    propertyValueChanging = true;
                                }

                                if (ImmediateRenderer.Button(context, "-", minusButton))
                                {
                                    fValue -= sliderInc;
                                    propertyValueChanging = true;
                                }

                                if (propertyValueChanging)
                                {
                                    this.PropertyValueChanging(this, new PropertyGrid2ValueChangedEventArgs() { Data = dataModels });
                                }

                                if (propertyValueChanging)
                                {
                                    // The cast truncates toward zero, so for example 7.9 is stored
                                    // as 7 and -2.5 as -2.
                                    this.SetPropertyValue(dataModels, (int)fValue);
                                }

                                if (propertyValueChanging)
                                    this.PropertyValueChanged(this, new PropertyGrid2ValueChangedEventArgs() { Data = dataModels });
                            }
                        }
                        else if (data.Property.PropertyType == typeof(bool))
                        {
                            bool currentValue = (bool)value2;
                            bool oldCurrentValue = currentValue;
                            var checkBounds = new Rectangle((int)(itemBounds.X + segmentOneWidth), itemBounds.Y + 1, (int)segmentTwoWidth, itemBounds.Height - 2);
                            // The checkbox is a square slightly shorter than the row, aligned to
                            // the right end of the value column.
                            var newChecked = itemBounds.Height - UIUtils.ScaleForCurrentDPI(3);
                            checkBounds = new Rectangle(checkBounds.Right - newChecked, checkBounds.Y, newChecked, newChecked);

                            ImmediateRenderer.Checkbox(context, ref currentValue, checkBounds);

                            bool propertyValueChanging = false;

                            if (oldCurrentValue != currentValue)
                            {
                                propertyValueChanging = true;
                            }

                            if (propertyValueChanging)
                                this.PropertyValueChanging(this, new PropertyGrid2ValueChangedEventArgs() { Data = dataModels });

                            if (propertyValueChanging)
                            {
                                this.SetPropertyValue(dataModels, currentValue);
                            }

                            if (propertyValueChanging)
                                this.PropertyValueChanged(this, new PropertyGrid2ValueChangedEventArgs() { Data = dataModels });
                        }
                        else if (data.Property.PropertyType.IsEnum)
                        {
                            // The enum value is drawn in light green, and when TextBlock returns
                            // true a menu opens to pick a new value.
                            if (ImmediateRenderer.TextBlock(value, context, itemBounds.X + (itemBounds.Width * segmentOne), itemBounds.Y, segmentTwoWidth - wheelPadding, itemBounds.Height, font, Color.LightGreen, TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter, -1))
                            {
                                this.OpenEnumSelection(dataModels, itemBounds);
                            }
                        }
                        else
                        {
                            StringBuilder strbdr = new StringBuilder(value);

                            // String rows are always editable, while other types go through the
                            // name attribute's CanEdit check below.
                            if (data.Property.PropertyType == typeof(String))
                            {
                                if (ImmediateRenderer.TextBlock(strbdr, context, itemBounds.X + (int)segmentOneWidth, itemBounds.Y, (int)segmentTwoWidth - wheelPadding, itemBounds.Height, font, Color.White, TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter, data.Path, selected, ImmediateRenderer.KeyboardType.Text))
                                {
                                    // A string edit is applied to the models of this row, so all
                                    // selected objects receive the text.
                                    this.currentDataItem = dataModels;

                                    this.UpdateText(strbdr.ToString());
                                }
                            }
                            else
                                if (ImmediateRenderer.TextBlock(strbdr, context, (int)(itemBounds.X + (int)segmentOneWidth), itemBounds.Y, (int)segmentTwoWidth - wheelPadding, itemBounds.Height, font, Color.White, TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter, data.Path, selected, ImmediateRenderer.KeyboardType.Text)
                                    && data.NameAttribute.CanEdit)
                                {
                                    // Non-string edits go only to the first model, and UpdateText
                                    // then parses the text by the property's type.
                                    this.currentDataItem = new PropertyItemDataModel2[] { data };
                                    this.UpdateText(strbdr.ToString());
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers, from every row in the base list's internalList, each model whose PropertyInfo
        /// equals data's. Header rows are skipped.
        /// </summary>
        private PropertyItemDataModel2[] GetMatchingProperties(PropertyItemDataModel2 data)
        {
            var matches = new List<PropertyItemDataModel2>();

            foreach (object item in this.internalList)
            {
                if (item is PropertyItemDataModel2[])
                {
                    foreach (var i in item as PropertyItemDataModel2[])
                    {
                        if (i.Property.Equals(data.Property))
                        {
                            matches.Add(i);
                        }
                    }
                }
            }

            return matches.ToArray();
        }

        /// <summary>
        /// Created on first use and reused, so its handlers are subscribed only once.
        /// </summary>
        private ContextMenuEx enumContextMenu = null;

        /// <summary>
        /// Opens a menu of the enum's values beside the row and preselects the current value. The
        /// row's models are stored in Tag, so the click handler knows which objects to write.
        /// </summary>
        private void OpenEnumSelection(PropertyItemDataModel2[] data, Rectangle itemBounds)
        {
            var dataModel = data[0];

            if (this.enumContextMenu == null)
            {
                this.enumContextMenu = new ContextMenuEx();
                this.enumContextMenu.ItemClicked += this.EnumContextMenu_ItemClicked;
                this.enumContextMenu.RenderingItem += this.EnumContextMenu_RenderingItem;
            }

            var values = Enum.GetValues(dataModel.Property.PropertyType);
            var list = new List<object>();

            foreach (var value in values)
            {
                var t = dataModel.Property.PropertyType;
                // Values whose enum field carries a PropertyGridAttribute with Exclude set are
                // left out of the menu.
                var test = t.GetMember(value.ToString()).FirstOrDefault(m => m.DeclaringType == t)
                    .GetCustomAttributes(typeof(PropertyGridAttribute), false);
                if (test != null && test.Length > 0)
                {
                    var att = test[0] as PropertyGridAttribute;

                    if (att.Exclude)
                        continue;
                }

                list.Add(value);
            }

            this.enumContextMenu.ItemsSource = list;

            var currentValue = dataModel.Property.GetValue(dataModel.Instance);

            // The current value is searched in the full value list; if several enum names share
            // its value, the last match is the one selected.
            for (int i = 0; i < values.Length; i++)
            {
                var val = values.GetValue(i);

                if (val.Equals(currentValue))
                {
                    this.enumContextMenu.SelectedItem = val;
                }
            }

            this.enumContextMenu.Tag = data;

            // The menu opens at the row's top-right corner.
            this.enumContextMenu.Open(new Vector2(itemBounds.Right, itemBounds.Y));
        }

        private void EnumContextMenu_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            this.EnumContextMenuRenderingItem(list, context, item, bounds, foreground, rowIndex);
        }

        /// <summary>
        /// Writes the chosen enum value to every model stored in the menu's Tag and raises
        /// PropertyValueChanged once per model.
        /// </summary>
        private void EnumContextMenu_ItemClicked(object sender, EventArgs e)
        {
            var data = this.enumContextMenu.Tag as PropertyItemDataModel2[];
            try
            {
                foreach (var dataModel in data)
                {
                    // The selected item is turned back into text and parsed as each model's own
                    // enum type. Any exception in the loop shows the alert, and models written
                    // before the failure keep their new value.
                    var val = Enum.Parse(dataModel.Property.PropertyType, this.enumContextMenu.SelectedItem.ToString());
                    dataModel.Property.SetValue(dataModel.Instance, val);
                    this.PropertyValueChanged(this, new PropertyGrid2ValueChangedEventArgs() { Data = new[] { dataModel } });
                }
            }
            catch (Exception)
            {
                ModalAlert.Show("Unable to set property. Incorrect value.", HorizontalAlignment.Center);
            }
        }

        /// <summary>
        /// Flips the row's expanded state and refreshes the visible list on the Dispatcher, so
        /// ItemsSource is not replaced while RenderItem is running.
        /// </summary>
        private void ToggleItem(PropertyItemBase item)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                item.Expanded = !item.Expanded;
                this.RefreshExpandedItems();

            }));
        }

        /// <summary>
        /// Completes an asynchronous keyboard input and applies the typed text to currentDataItem.
        /// </summary>
        private void Callback(IAsyncResult ar)
        {
            string r = InputDialog.EndShowKeyboardInput(ar);
            this.UpdateText(r);
        }

        public override void Update(float p)
        {
            // The property rows are rebuilt from the current object values whenever the F key
            // reports Pressed.
            if (InputService.Instance.Keyboard.GetKeyState(Key.F) == eButtonState.Pressed)
            {
                this.CreateProperties();
            }

            base.Update(p);
        }

        /// <summary>
        /// The rows that the next UpdateText call writes to, set by RenderItem just before each
        /// call. It is not cleared afterwards.
        /// </summary>
        PropertyItemDataModel2[] currentDataItem = null;

        /// <summary>
        /// Parses text for the current rows and writes it. A converter takes precedence over the
        /// property type, and any parse failure shows an alert instead of raising
        /// PropertyValueChanged.
        /// </summary>
        private void UpdateText(string value)
        {
            if (this.currentDataItem != null)
            {
                bool innvalidValue = false;

                // The first model's converter is used for all models, so all of them must accept
                // the same converted value.
                if (this.currentDataItem[0].ValueConverter != null)
                {
                    // The converter's result is written to all models. Text the converter
                    // cannot read is treated as an invalid value.
                    try
                    {
                        var ft = this.currentDataItem[0].ValueConverter.ConvertFrom(value);

                        for (int i = 0; i < this.currentDataItem.Length; i++)
                            this.currentDataItem[i].Property.SetValue(this.currentDataItem[i].Instance, ft);
                    }
                    catch (Exception)
                    {
                        innvalidValue = true;
                    }
                }
                else if (this.currentDataItem[0].Property.PropertyType == typeof(float))
                {
                    float f;
                    // Parsing uses the current culture; for example, "1.5" gives 1.5, while "abc"
                    // raises the alert.
                    if (float.TryParse(value, out f))
                    {
                        this.SetPropertyValue(this.currentDataItem, f);
                    }
                    else
                    {
                        innvalidValue = true;
                    }
                }
                else if (this.currentDataItem[0].Property.PropertyType == typeof(double))
                {
                    double dValue;

                    if (double.TryParse(value, out dValue))
                    {
                        this.SetPropertyValue(this.currentDataItem, dValue);
                    }
                    else
                    {
                        innvalidValue = true;
                    }
                }
                else if (this.currentDataItem[0].Property.PropertyType == typeof(int))
                {
                    int dValue;

                    if (int.TryParse(value, out dValue))
                    {
                        this.SetPropertyValue(this.currentDataItem, dValue);
                    }
                    else
                    {
                        innvalidValue = true;
                    }
                }
                else if (this.currentDataItem[0].Property.PropertyType == typeof(string))
                {
                    this.SetPropertyValue(this.currentDataItem, value);
                }
                else if (this.currentDataItem[0].Property.PropertyType == typeof(String[]))
                {
                    // String arrays take the same path as strings, so the text goes into the
                    // element at each model's ArrayIndex.
                    this.SetPropertyValue(this.currentDataItem, value);
                }
                else if (this.currentDataItem[0].Property.PropertyType.IsArray && this.currentDataItem[0].Property.PropertyType.GetElementType().IsPrimitive)
                {
                    try
                    {
                        // The text is converted once to the element type and then stored at each
                        // model's ArrayIndex in its own array.
                        var elementValue = Convert.ChangeType(value, this.currentDataItem[0].Property.PropertyType.GetElementType());

                        for (int i = 0; i < this.currentDataItem.Length; i++)
                        {
                            var arrayValues = this.currentDataItem[i].Property.GetValue(this.currentDataItem[i].Instance, null) as Array;
                            arrayValues.SetValue(elementValue, this.currentDataItem[i].ArrayIndex);
                        }
                    }
                    catch (Exception)
                    {
                        innvalidValue = true;
                    }
                }
                else
                {
                    // Types with no converter and no parsing case here are reported as invalid
                    // values.
                    innvalidValue = true;
                }

                if (innvalidValue)
                {
                    ModalAlert.Show("Unable to set property. Incorrect value.", HorizontalAlignment.Center);
                }
                else
                {
                    // The change event is raised only once every write has succeeded.
                    this.PropertyValueChanged(this, new PropertyGrid2ValueChangedEventArgs() { Data = this.currentDataItem });
                }
            }
        }

        private class SortableItem
        {
            public PropertyInfo Property { get; set; }
            public PropertyNameAttribute NameAttribute { get; set; }
            public ValueConverterAttribute ConverterAttribute { get; set; }
        }

        /// <summary>
        /// These subclasses add no members; their runtime type alone selects the row layout in
        /// RenderItem and the text shown by GetBoundValueString.
        /// </summary>
        public class AddArrayItemPropertyItemDataModel2 : PropertyItemDataModel2
        {
        }

        public class RemoveArrayItemPropertyItemDataModel2 : PropertyItemDataModel2
        {
        }

        public class ArrayPrimitiveItemPropertyItemDataModel2 : PropertyItemDataModel2
        {
        }
    }
}
