/*
 * Edits one enum-typed property of an object through reflection. SetBinding reads the current
 * value and builds the list of enum values. Each click rebuilds a context menu from that list and
 * shows it through the property grid's root. Picking an item stores its value in selected and
 * refreshes the button text. The OnValueChanged handler added in SetBinding writes selected back
 * to the bound property. SetBinding has to run before the first click, because values is filled
 * only there.
 */
using System;
using System.Linq;
using System.Reflection;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.UI
{
    public class EnumButton : Button
    {
        ContextMenuEx contextMenu;
        Type boundEnum;
        EnumValue[] values;
        object selected;
        PropertyGrid propertyGrid;

        /// <summary>
        /// One context menu is created here and reused; its items are rebuilt on every click.
        /// </summary>
        public EnumButton(PropertyGrid propertyGrid)
        {
            this.propertyGrid = propertyGrid;
            contextMenu = new ContextMenuEx();
            contextMenu.ItemClicked += contextMenu_ItemClicked;
            Clicked += EnumButton_Clicked;
        }

        void contextMenu_ItemClicked(object sender, EventArgs e)
        {
            selected = (sender as ListBoxItem).Object;
            SetTextBasedOnEnum();
        }

        /// <summary>
        /// Clears and refills the menu on each click, so it always matches values.
        /// </summary>
        void EnumButton_Clicked(object sender, EventArgs e)
        {
            contextMenu.Items.Clear();
            contextMenu.Alignment = HAlignment.Left;
            foreach (var item in values)
                contextMenu.Items.Add(new ListBoxItem()
                {
                    Text = item.Name,
                    Object = item.value
                });

            propertyGrid.Root.ShowContextMenu(contextMenu);
        }

        public override void SetBinding(object parent, string propertyName)
        {
            // The property is found by name on the parent's runtime type.
            PropertyInfo property = parent.GetType().GetProperty(propertyName);
            selected = property.GetValue(parent);
            boundEnum = property.PropertyType;
            // Every enum field must carry at least one PropertyNameAttribute; the Index of the
            // last one is used. LINQ's OrderBy is stable, so the list ends up ordered by Index
            // with ties in Name order. For example, A (2), C (1), B (1) becomes B, C, A.
            values = Enum.GetValues(boundEnum).Cast<object>().Select(x => new EnumValue()
            {
                Name = x.ToString(),
                value = x,
                Index = ((PropertyNameAttribute[])boundEnum.GetField(x.ToString()).GetCustomAttributes(typeof(PropertyNameAttribute), true))[((PropertyNameAttribute[])boundEnum.GetField(x.ToString()).GetCustomAttributes(typeof(PropertyNameAttribute), true)).Length - 1].Index
            })
            .OrderBy(x => x.Name)
            .OrderBy(x => x.Index)
            .ToArray();
            SetTextBasedOnEnum();
            // Captures parent and property, and writes the current selected value back whenever
            // OnValueChanged is raised.
            OnValueChanged += (a, b) =>
            {
                property.SetValue(parent, selected);
            };
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        struct EnumValue{
            public string Name;
            public object value;
            public int Index;
        }
    }
}
