using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// One row of ContextMenuEx, 256 px wide. Instances come from the static pool shared by all
    /// ContextMenuEx menus.
    /// </summary>
    public class ContextMenuItemEx : Grid
    {
        TextBlock infoTextBlock;

        public bool IsSelected = false;
        public bool HideSelectedIconColor { set { hideSelectedIconColor = value; } }

        bool hideSelectedIconColor = false;

        string selectedGlyph;
        public string SelectedGlyph { set { selectedGlyph = value; } }

        string unselectedGlyph;
        public string UnselectedGlyph { set { unselectedGlyph = value; } }

        public ContextMenuItemEx()
        {
            infoTextBlock = new TextBlock();
            infoTextBlock.Foreground = Color.White;
            infoTextBlock.Text = null;
            infoTextBlock.VerticalTextAlignment = VerticalAlignment.Center;
            infoTextBlock.FontSize = Theme.TextSizes.Medium;
            infoTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            infoTextBlock.VerticalAlignment = VerticalAlignment.Stretch;

            this.Width = 256;

            this.AddChild(0, 0, infoTextBlock);

        }
        /// <summary>
        /// The row shows DataContext.ToString(), or nothing for a null context. Any exception is
        /// swallowed and leaves the row partly bound.
        /// </summary>
        protected override void UpdateDataContext()
        {
            try
            {
                if (infoTextBlock != null)
                    infoTextBlock.HorizontalAlignment = HorizontalAlignment.Left;

                if (infoTextBlock != null)
                    infoTextBlock.Text = (DataContext != null) ? DataContext.ToString() : "";

            }
            catch (Exception ex)
            {

            }
        }

        public override void Render(RenderingContext context)
        {
            // Text must be non-null by the first render because ToUpper runs every frame: "Sign
            // in" shows as "SIGN IN".
            infoTextBlock.Text = infoTextBlock.Text.ToUpper();

            // The 32 px strip is drawn only for a selected row with a non-string DataContext. Its
            // color comes from an ImageColor property found by reflection; it is skipped when
            // hideSelectedIconColor is set or the property is missing.
            if (DataContext is string == false && DataContext != null && IsSelected == true)
            {
                if (hideSelectedIconColor == false)
                {
                    var mi = DataContext.GetType().GetProperty("ImageColor");

                    if (mi != null)
                    {
                        context.DrawRectangle(new Rectangle(Bounds.X, Bounds.Y, 32, Bounds.Height), (Color)mi.GetValue(DataContext, null));
                    }
                }
            }

            base.Render(context);
        }
    }

    /// <summary>
    /// Styled popup list; hidden at construction and shown by Open or by setting Visible.
    /// </summary>
    public class ContextMenuEx : Grid
    {
        public event EventHandler ItemClicked;
        public event EventHandler ItemAdded;

        ControlsListBox itemsListBox;

        IEnumerable<object> itemsSource;
        /// <summary>
        /// The sequence is copied into a new list, so later changes to it do not reach the list
        /// box; null throws ArgumentNullException.
        /// </summary>
        public IEnumerable<object> ItemsSource {
            set {
                itemsSource = value;
                itemsListBox.Clear();
                var items = new List<object>(value);
                for (int i = 0; i < items.Count; i++)
                {
                    ContextMenuItemCache[i].DataContext = items[i];
                    ContextMenuItemCache[i].Tag = i;
                    itemsListBox.AddControl(ContextMenuItemCache[i]);
                }
                if (ItemAdded != null)
                    ItemAdded(this, EventArgs.Empty);
            }
        }

        List<object> selectedItems = new List<object>();
        public List<object> SelectedItems { set {                
                selectedItems = value;
            } }

        bool justClosed = false;

        /// <summary>
        /// Only true has an effect: it raises the flag and clears it 100 ms later.
        /// </summary>
        bool JustClosed {
            set {
                if(value == true)
                {
                    justClosed = true;
                    System.Threading.Tasks.Task.Delay(100).ContinueWith(t => { justClosed = false; });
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
        /// 10 000 row controls, built in the static constructor and shared as the component pool of
        /// every ContextMenuEx.
        /// </summary>
        static ContextMenuItemEx[] ContextMenuItemCache = new ContextMenuItemEx[10000];

        float? contextCloseGameTime = null;

        public ContextMenuEx()
        {
            // Subscribed here and removed in Dispose.
            if (Instance != null)
                Instance.Deactivated += Instance_Paused;

            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;

            itemsListBox = new ControlsListBox();
            itemsListBox.VerticalAlignment = VerticalAlignment.Top;
            itemsListBox.HorizontalAlignment = HorizontalAlignment.Left;
            itemsListBox.Background = Theme.ModalBlueColor;

            if(ContextMenuItemCache[0] == null)
            {
                for (int i = 0; i < ContextMenuItemCache.Length; i++)
                {
                    ContextMenuItemCache[i] = new ContextMenuItemEx();
                }
            }

            this.AddChild(0, 0, itemsListBox);

            this.Visibility = false;

        }
        
        /// <summary>
        /// Runs when the game window loses focus, and hides the menu then. It fits the width to
        /// the rows, except within 100 ms of a close.
        /// </summary>
        void Instance_Paused(object sender, EventArgs e)
        {
            if (!Instance.IsActive)
                this.Visibility = false;

            if (justClosed == false && IsVisible == true)
            {
                Width = ContextMenuItemCache[0].Width;
            }

            // A scheduled close time that has been reached hides the menu and clears the schedule;
            // a null time never matches.
            if (!contextCloseGameTime.Equals(null) && contextCloseGameTime <= Instance.TotalGameTime)
            {
                this.Visibility = false;
                contextCloseGameTime = null;
            }
        }

        static InfiniteRunwayGame Instance { get { return InfiniteRunwayGame.Instance; } }

        void UIManager_ModalDialogChanged(object sender, EventArgs e)
        {
            this.Visibility = false;
        }

        public void Close()
        {
            Close(true);
        }

        /// <summary>
        /// Marks the menu as just closed for 100 ms, which blocks the width refit in
        /// Instance_Paused.
        /// </summary>
        public void Close(bool clicked)
        {
            justClosed = true;
            this.Visibility = false;
            if (WindowContainer.Instance != null && WindowContainer.Instance.CurrentPage != null)
                WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(this);

            System.Threading.Tasks.Task.Delay(100).ContinueWith(t => {
                justClosed = false;
            });
        }

        static ContextMenuEx()
        {
            for(int i = 0; i < ContextMenuItemCache.Length; i++)
            {
                ContextMenuItemCache[i] = new ContextMenuItemEx();
                ContextMenuItemCache[i].Clicked += (sender, e) => Opened?.control_Clicked(sender, e);
            }
        }

        /// <summary>
        /// The open menu, which the shared rows report their clicks to.
        /// </summary>
        static ContextMenuEx Opened;

        internal void Open(Vector2 position)
        {
            Open(position, Rectangle.Empty);
        }

        internal void Open(Vector2 position, Rectangle maxBounds)
        {
            this.JustClosed = false;
            this.Bounds = new Rectangle((int)position.X, (int)position.Y, (int)ContextMenuItemCache[0].Width, itemsListBox.ItemHeight * itemsListBox.Count);

            // Extra padding applies only when no bounds limit is given.
            this.ShowAdditionalPadding = (maxBounds == Rectangle.Empty);
            Opened = this;

            // Set to -1 before showing and to 0 after, so each opening starts from the first item.
            SelectedIndex = -1;

            this.Visibility = true;
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(this);

            SelectedIndex = 0;
        }

        private void control_Clicked(object sender, EventArgs e)
        {
            this.SelectedIndex = (int)((UIControl)sender).Tag;
            this.selectedItem = ((UIControl)sender).DataContext;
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
            if (Instance != null)
                Instance.Deactivated -= Instance_Paused;

            base.Dispose();
        }
    }
}
