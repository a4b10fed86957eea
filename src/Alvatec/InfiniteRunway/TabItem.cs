/*
 * A Button used as a tab header: it holds the tab's content control and its position in the
 * TabControl, and its RenderBackground sets the background to opaque white.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public class TabItem : Button
    {
        private UIControl control;

        /// <summary>
        /// Backs Index, which holds the header's position in its tab control.
        /// </summary>
        private int selectedTabIndex = 0;

        private Color checkedBackgroundColor = new Color(255, 255, 255, 255);
        public UIControl Control
        {
            get
            {
                return control;
            }
            set
            {
                if (control == value)
                {
                    return;
                }

                control = value;
            }
        }

        /// <summary>
        /// Set by TabControl.AddTab and renumbered by RemoveTab; clicking the header selects this
        /// value.
        /// </summary>
        public int Index
        {
            get
            {
                return selectedTabIndex;
            }
            set
            {
                if (selectedTabIndex == value)
                {
                    return;
                }

                selectedTabIndex = value;
            }
        }

        /// <summary>
        /// Adds the control as a new tab of the tab control, headed by the control's name.
        /// </summary>
        public static TabItem Create(TabControl tabControl, UIControl control)
        {
            tabControl.AddTab(control.Name, control);
            // The constructor of the tab control adds buttonsGrid before containerGrid, so the
            // first Grid child is the strip, and the header AddTab just placed is its last child.
            return (TabItem)tabControl.Children.OfType<Grid>().First().Children.Last();
        }

        /// <summary>
        /// The id of the header's localised text.
        /// </summary>
        public string StringID { get; set; }

        public TabItem() : base()
        {
            // Every header gets the same name.
            Name = "tabItem";
        }

        protected override void RenderBackground(RenderingContext context, ref Rectangle localBounds, ref Color background)
        {
            // Either branch yields opaque white, since the field holds 255 in every channel.
            background = Index == selectedTabIndex ? checkedBackgroundColor : Color.White;
        }
    }
}
