using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;
using Alvatec.Framework.UI.Localization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Tab button that holds its content control and its position in the tab control.
    /// </summary>
    public class TabItem : Button
    {
        private UIControl control;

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
        /// This is the tab's position and is backed by selectedTabIndex. It never holds the tab
        /// control's selection.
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

        public TabItem() : base()
        {
            StringID = "tabItem";
        }

        protected override void RenderBackground(RenderingContext context, ref Rectangle localBounds, ref Color background)
        {
            // Index is compared with its own backing field, so this is always true and every tab
            // draws the checked colour.
            background = Index == selectedTabIndex ? checkedBackgroundColor : ColorUtils.WHITE;
        }
    }
}
