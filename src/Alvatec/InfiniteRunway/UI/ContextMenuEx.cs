/*
 * A popup menu built as a Grid around a ControlsListBox, whose rows are ContextMenuItemEx controls
 * taken from one static pool of 10000 shared by every menu. Open positions the menu, adds it to
 * the current page's UIManager and selects the first row. A click copies the list's selection into
 * SelectedIndex and SelectedItem, closes the menu and raises ItemClicked. The core's Paused event
 * drives hiding and width recalculation, and justClosed marks a menu that has just closed for a
 * short time.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Device = Alvatec.Framework.Device;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// One menu row: a left-aligned text block filled from the row's DataContext, plus an optional
    /// color bar and glyph for selected non-string items.
    /// </summary>
    public class ContextMenuItemEx : Grid
    {
        TextBlock infoTextBlock;

        public bool IsSelected = false;
        public bool HideSelectedIconColor { set { hideSelectedIconColor = value; } }

        bool hideSelectedIconColor = false;

        string selectedGlyph;
        public string SelectedGlyph { get { return selectedGlyph; } set { selectedGlyph = value; } }

        string unselectedGlyph;
        public string UnselectedGlyph { get { return unselectedGlyph; } set { unselectedGlyph = value; } }

        public ContextMenuItemEx()
        {
            infoTextBlock = new TextBlock();
            infoTextBlock.Color = Color.White;
            infoTextBlock.Texts = null;
            infoTextBlock.Text = null;
            infoTextBlock.Alignment = TextAlignment.MiddleLeft;
            infoTextBlock.FontSize = Theme.TextSizes.Medium;
            infoTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            infoTextBlock.VerticalAlignment = VerticalAlignment.Stretch;

            this.Width = 256;

            this.Add(infoTextBlock);

        }
        /// <summary>
        /// With a template, the text becomes a one-entry Texts array from
        /// ItemRenderFunction(DataContext), or null if there is no function. Without a template,
        /// Text is DataContext.ToString(), or null for a null context. Any exception is swallowed,
        /// leaving the row as it was at that point.
        /// </summary>
        protected override void UpdateDataContext()
        {
            try
            {
                bool isFill = (Fill != null);

                // When a fill is present and the template has a style, the fill is cleared before
                // the base update and the style is applied again afterwards.
                if (isFill == true && DataTemplate != null && DataTemplate.Style != null)
                    Fill = null;

                base.UpdateDataContext();

                if (isFill == true && DataTemplate != null && DataTemplate.Style != null)
                    ApplyStyle(DataTemplate.Style);

                if (infoTextBlock != null)
                    infoTextBlock.HorizontalAlignment = HorizontalAlignment.Left;

                if (DataTemplate != null)
                {
                    if (infoTextBlock != null)
                        infoTextBlock.Texts = (DataTemplate.ItemRenderFunction != null) ? new string[] { DataTemplate.ItemRenderFunction(DataContext) } : null;
                }
                else if (infoTextBlock != null)
                    infoTextBlock.Text = (DataContext != null) ? DataContext.ToString() : null;

            }
            catch (Exception ex)
            {

            }
        }

        public override void Render(RenderingContext context)
        {
            // ToUpper runs every frame on a non-null Text: "Sign in" shows as "SIGN IN".
            if (infoTextBlock.Text != null)
                infoTextBlock.Text = infoTextBlock.Text.ToUpper();

            if (DataTemplate != null)
            {
                // The bar and glyph are drawn only for selected rows whose context is a non-null,
                // non-string object and whose template has a style.
                if (DataTemplate.Style != null && DataContext is string == false && DataContext != null && IsSelected == true)
                {
                    if (hideSelectedIconColor == false)
                    {
                        // Looks up an ImageColor property by reflection. Types without one get no
                        // color bar, only the glyph.
                        var mi = DataContext.GetType().GetProperty("ImageColor");

                        if (mi != null)
                        {
                            // Draws a bar 32 pixels wide at (0, 0), spanning the full row height.
                            context.DrawRectangle(0, 0, 32, Bounds.Height, (Color)Utilities.GetClone(mi.GetValue(DataContext, null)));
                        }
                    }

                    context.DrawGlyph(DataTemplate.Style.IconFont, (IsSelected == true) ? selectedGlyph : unselectedGlyph, new StyleSheet.StyleRule() { Font = new Rectangle(0, 0, 32, Bounds.Height), Scale = 1 });
                }
            }

            base.Render(context);
        }
    }

    public partial class ContextMenuEx : Grid
    {
        public event EventHandler ItemClicked;
        public event EventHandler ItemAdded;
        public event RenderingItemDelegate RenderingItem;

        public int ItemHeight { get { return itemsListBox.ItemHeight; } set { itemsListBox.ItemHeight = value; } }

        ControlsListBox itemsListBox;

        IEnumerable<object> itemsSource;
        public IEnumerable<object> ItemsSource {
            set {
                itemsSource = value;
                // Copies the sequence into a new list for the list box. A null value throws from
                // the List constructor.
                itemsListBox.ItemSource = new List<object>(value);
            }
        }

        List<object> selectedItems = new List<object>();
        public List<object> SelectedItems { get { return selectedItems; } set {                
                selectedItems = value;
            } }

        bool justClosed = false;

        /// <summary>
        /// Only true has an effect: it sets justClosed and schedules its clearing through
        /// Timeout.Set(100, ...). Assigning false leaves the field unchanged.
        /// </summary>
        bool JustClosed {
            set {
                if(value == true)
                {
                    justClosed = true;
                    Timeout.Set(100, () => { justClosed = false; });
                }
            }
        }

        object selectedItem;
        public object SelectedItem {
            get { return selectedItem; }
            set {
                selectedItem = value;
            }
        }

        public int SelectedIndex { get; private set; }

        bool hideSelectedIconColor = false;
        public bool HideSelectedIconColor { set { hideSelectedIconColor = value; } }

        bool showAdditionalPadding = false;
        public bool ShowAdditionalPadding { set { showAdditionalPadding = value; } }

        /// <summary>
        /// Shared by every instance and handed to each list box as its ComponentPool, both in the
        /// constructor and again in Open.
        /// </summary>
        static ContextMenuItemEx[] ContextMenuItemCache = new ContextMenuItemEx[10000];

        /// <summary>
        /// Once this is set and Instance.GameTime reaches it, Instance_Paused hides the menu and
        /// clears the value.
        /// </summary>
        float? contextCloseGameTime = null;

        public ContextMenuEx()
        {
            // A menu built while the core instance is null never gets the Paused handler.
            if (Instance != null)
                Instance.Paused += Instance_Paused;

            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;

            itemsListBox = new ControlsListBox();
            itemsListBox.VerticalAlignment = VerticalAlignment.Top;
            itemsListBox.HorizontalAlignment = HorizontalAlignment.Left;
            itemsListBox.SelectionEnabled = true;
            itemsListBox.ListScroll.BorderBrush = new StyleSheet.NamedBrushAssociation() { BrushName = "HighlightMediumTransparencyBrush" };

            itemsListBox.ItemClicked += control_Clicked;
            itemsListBox.ItemAdded += delegate
            {
                if (ItemAdded != null)
                    ItemAdded(this, EventArgs.Empty);
            };

            // The static constructor has already filled the pool, so this loop runs only if slot 0
            // has been emptied.
            if(ContextMenuItemCache[0] == null)
            {
                for (int i = 0; i < ContextMenuItemCache.Length; i++)
                {
                    ContextMenuItemCache[i] = new ContextMenuItemEx();
                }
            }

            itemsListBox.ComponentPool = ContextMenuItemCache;

            this.Add(itemsListBox);

            this.ApplyStyle("ContextMenuExStyle");

            // Starts hidden. Open, or a direct Visible assignment, shows it.
            this.Visible = false;

        }
        
        void Instance_Paused(object sender, EventArgs e)
        {
            // Runs on the core's Paused event. It hides the menu when the device is paused or the
            // current game is not an ATCViz.
            if (Device.Instance.IsPaused == true || Instance.CurrentGame as ATCViz == null)
                this.Visible = false;

            // The width follows the list's minimum width only while the menu is visible and not
            // just closed, and the device is neither a non-phone mobile device nor in portrait
            // orientation.
            if (justClosed == false && Visible == true && !((!Device.Instance.IsPhone && Device.Instance.IsMobile == true) || Instance.IsPortraitOrientation))
            {
                Width = itemsListBox.CalculateMinimumWidth();
            }

            // Equals(null) on the nullable is true when it holds no value, so this fires only
            // after a close time has been set and reached.
            if (!contextCloseGameTime.Equals(null) && contextCloseGameTime <= Instance.GameTime)
            {
                this.Visible = false;
                contextCloseGameTime = null;
            }
        }

        static Core.InfiniteRunwayCore Instance { get { return Core.InfiniteRunwayCore.Instance; } }

        void UIManager_ModalDialogChanged(object sender, EventArgs e)
        {
            this.Visible = false;
        }

        public void Close()
        {
            Close(true);
        }

        /// <summary>
        /// Hides the menu and removes it from the current page's UIManager. justClosed stays true
        /// until the Timeout.Set(100, ...) callback clears it.
        /// </summary>
        public void Close(bool clicked)
        {
            justClosed = true;
            this.Visible = false;
            WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(this);

            Timeout.Set(100 , () => {
                justClosed = false;
            });
        }

        static ContextMenuEx()
        {
            // Fills all 10000 pool slots once, before the first instance is created or any static
            // member is used.
            for(int i = 0; i < ContextMenuItemCache.Length; i++)
            {
                ContextMenuItemCache[i] = new ContextMenuItemEx();
            }
        }

        internal void Open(Vector2 position)
        {
            Open(position, Rectangle.Empty);
        }

        internal void Open(Vector2 position, Rectangle maxBounds)
        {
            this.JustClosed = false;
            this.Position = position;

            // Additional padding is requested only when no bounds are given, as with
            // Open(position).
            this.ShowAdditionalPadding = (maxBounds == Rectangle.Empty);
            itemsListBox.ComponentPool = ContextMenuItemCache;

            // Setting -1 before showing and 0 after adding means the menu always opens at index 0.
            SelectedIndex = -1;

            this.Visible = true;
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(this);

            SelectedIndex = 0;
        }

        private void control_Clicked(object sender, EventArgs e)
        {
            // The selection is copied before Close, so ItemClicked handlers can read it from
            // SelectedIndex and SelectedItem after the menu is hidden.
            this.SelectedIndex = itemsListBox.SelectedIndex;
            this.selectedItem = itemsListBox.SelectedItem;
            Close(true);
                        

            if (ItemClicked != null)
                ItemClicked(this, EventArgs.Empty);
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }

        public override void Dispose()
        {
            // Removing the Paused handler stops the core from calling back into a disposed menu.
            if (Instance != null)
                Instance.Paused -= Instance_Paused;

            base.Dispose();
        }
    }
}
