/*
 * A button that edits an enum-typed property through a pop-up context menu. SetBinding reads the
 * enum's named values by reflection, orders them by index and writes the current value into the
 * title. Clicking the button rebuilds the menu rows from those values and marks the current
 * selection. Choosing a row stores its value through SetBoundValue. Flags enums get a comma-joined
 * title and may mark several rows, and a click does not change their title.
 */
using Alvatec.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Alvatec.InfiniteRunway.UI
{
    public class EnumButton : Button
    {
        ContextMenuEx contextMenu;
        /// <summary>
        /// The type of the bound property, set by SetBinding. Both click handlers read it, so
        /// SetBinding must run before the first click.
        /// </summary>
        Type boundEnum;
        /// <summary>
        /// Named enum values, sorted by Index ascending.
        /// </summary>
        EnumValue[] values;
        object selected;
        PropertyGrid propertyGrid;


        struct EnumValue
        {
            public string Name;
            public object value;
            public int Index;
        }

        public EnumButton(PropertyGrid propertyGrid)
        {
            this.propertyGrid = propertyGrid;

            // The menu starts with three fixed entries, which stay ahead of every rebuilt set of
            // value rows.
            contextMenu = ElementFactory.CreateContextMenu(new float[] { 50, 50, 50 },
                20, 1,
                new string[]
                {
                "", "Up", "Down"
                }, 0, true);
            contextMenu.SharesContainer = false;
            // The fade-out tween hides the menu when it ends.
            contextMenu.SetTween("Animate_Out", () =>
            {
                contextMenu.IsVisible = false;
            });
            contextMenu.Id = 134; // slightly higher priority than PageNavigationControl
            contextMenu.IsClickOutsideEnabled = true;
            contextMenu.IsClickOutsideDismissed = true;
            contextMenu.Container = new RectangleF(0, 0, 200, 300);
            contextMenu.ItemClicked += contextMenu_ItemClicked;
            Clicked += EnumButton_Clicked;
        }

        /// <summary>
        /// A row's RelativeObject is the enum value it stands for; rows with no value are ignored.
        /// For Flags enums the chosen value replaces the selection and the title is left unchanged.
        /// </summary>
        void contextMenu_ItemClicked(object sender, EventArgs e)
        {
            var item = contextMenu.SelectedItem;
            var rel = (item as ListBoxItem).RelativeObject;

            if (rel != null)
            {
                selected = rel;
                SetBoundValue(selected);
                if (boundEnum.IsDefined(typeof(FlagsAttribute), false))
                    return;
                Title.Text = (item as ListBoxItem).Title;
            }
        }

        void EnumButton_Clicked(object sender, EventArgs e)
        {
            contextMenu.Container = new RectangleF(
                AbsolutePosition.X / contextMenu.Size.Width + contextMenu.Size.Width / 2,
                0,
                this.Size.Width,
                ApplicationViewController.FrameSize.Height);
            contextMenu.SelectedItem = null;
            // The rows of the last opening go; the three header entries stay in front.
            contextMenu.Elements.RemoveRange(3, contextMenu.Elements.Count - 3);
            // The query is lazy. It runs in the Flags loop below, against the value held in
            // selected at that point.
            var selValues = from value in values where IsSet(value.value, selected) orderby value.Index ascending select value;
            // Flags rows are matched to their values by position. Row Index + 3 assumes each Index
            // equals the value's place among the rows just added, so indexes must run 0, 1, 2
            // without gaps.
            if (boundEnum.IsDefined(typeof(FlagsAttribute), false))
            {
                foreach (var i in values)
                {
                    contextMenu.AddItem(new ListBoxItem(i.Index, true, i.value, true, ListBoxAlignment.Right, i.Name.Replace('_', ' ')), true);
                }
                foreach (var i in selValues)
                {
                    var items = contextMenu.Elements;
                    ((ListBoxItem)items[i.Index + 3]).IgnoreSelection = true;
                    ((ListBoxItem)items[i.Index + 3]).IsSelected = true;
                }
            }
            else
            {
                // gc holds the previous step's s, and s is 2 − Index of the previous row. With
                // indexes 0, 1, 2, 3 the rows come out as 0, 1, separator, 2, separator, 3. The
                // first two rows never get a separator; later ones get one when the two earlier s
                // values differ, gc is not −1 and s is not 2.
                int gc = -1;
                int s = -1;
                foreach (var i in values)
                {
                    if ((gc != s && gc != -1) && s != 2)
                    {
                        contextMenu.AddItem(new ListBoxItem(-1, true, this, true, ListBoxAlignment.Center, ""), true);
                    }
                    gc = s;
                    var row = new ListBoxItem(i.Index, true, i.value, true, ListBoxAlignment.Right, i.Name.Replace('_', ' '));
                    contextMenu.AddItem(row, true);
                    if (object.Equals(i.value, selected))
                    {
                        row.IgnoreSelection = true;
                        row.IsSelected = true;
                    }
                    s = 2 - i.Index;
                }
            }

            contextMenu.IsVisible = true;
            contextMenu.FitContentSize();
            // The menu opens to the left of the button, aligned with its top.
            contextMenu.PositionX = (AbsolutePosition.X - contextMenu.Size.Width);
            contextMenu.PositionY = (AbsolutePosition.Y);
            contextMenu.Animate_In();
        }

        /// <summary>
        /// Indexes come from PropertyNameAttribute where present. Other fields are numbered by a
        /// counter that counts only those fields: A with attribute index 5, followed by B and C
        /// without one, gives B 0, C 1, A 5. Equal indexes keep field order, because OrderBy is
        /// stable.
        /// </summary>
        public override void SetBinding(object parent, string propertyName)
        {
            base.SetBinding(parent, propertyName);
            boundEnum = this.SourceObj.GetType().GetProperty(this.BoundProperty.Name).PropertyType;
            var values = new List<EnumValue>();
            var x = 0;
            foreach (var field in boundEnum.GetFields(BindingFlags.Public | BindingFlags.Static))
            {

                // For a static field GetValue ignores its argument, so this yields the enum value
                // itself.
                var d = field.GetValue(parent);
                var name = field.Name;
                var ee = new EnumValue();
                ee.Name = name;
                ee.value = d;
                var sortAttributes = field.GetCustomAttributes(typeof(PropertyNameAttribute), false);
                if (sortAttributes.Length > 0)
                {
                    var sortAttribute = (PropertyNameAttribute)sortAttributes[0];
                    ee.Index = sortAttribute.Index;
                }
                else
                {
                    ee.Index = x;
                    x++;
                }

                values.Add(ee);
            }
            this.values = values.OrderBy(c => c.Index).ToArray();

            var da = this.BoundProperty.GetValue(parent);
            selected = da;

            if (boundEnum.IsDefined(typeof(FlagsAttribute), false))
            {
                if (selected == null)
                {
                    Title.Text = "";
                }
                else
                {
                    // Uses the unsorted local list, so the names appear in field order.
                    var me = from value in values where IsSet(value.value, selected) select value.Name.Replace('_', ' ');
                    Title.Text = string.Join(", ", me.ToArray());
                }
            }
            else
            {
                if (selected == null) Title.Text = "";
                else Title.Text = this.values.FirstOrDefault(c => object.Equals(c.value, selected)).Name.Replace('_', ' ');
            }

            this.Update();
        }

        /// <summary>
        /// A zero value counts as set only when the selection is zero; any other value needs all of
        /// its bits present in the selection. Example: value 4 with selection 6 gives 6 &amp; 4 =
        /// 4, so it is set. Value 0 with selection 6 is not set.
        /// </summary>
        static bool IsSet(object value, object selected)
        {
            var v = Convert.ToInt64(value);
            var s = Convert.ToInt64(selected);
            return v == 0 ? s == 0 : (s & v) == v;
        }

        public override void Dispose()
        {
            // The menu is a separate element, so it is disposed along with the button.
            contextMenu.Dispose();
            base.Dispose();
        }
    }
}
