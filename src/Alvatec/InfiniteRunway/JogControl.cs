using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class JogControlItem
    {
        private string text = null;
        private string flyoutText = null;
        private List<JogControlItem> children = null;
        private object tag;
        private JogControlItem parent;
        private string shortText = null;

        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }
        public string FlyoutText
        {
            set { this.flyoutText = value; }
        }
        public List<JogControlItem> Children
        {
            get { return this.children ?? (this.children = new List<JogControlItem>()); }
            set { this.children = value; }
        }
        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }
        public JogControlItem Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }
        public object ID { get; set; }
        public string ShortText
        {
            get { return this.shortText; }
            set { this.shortText = value; }
        }
    }

    public partial class JogControl : BindableUIControl
    {
        public event EventHandler<JogControlItemChangedEventArgs> SelectedItemChanged = delegate { };
        public event EventHandler<JogControlItemChangedEventArgs> HoveredItemChanged = delegate { };
        public event EventHandler CurrentColumnChanged = delegate { };
        public event EventHandler PopupShowing = delegate { };
        public event EventHandler SwipeLeft = delegate { };
        public event EventHandler SwipeRight = delegate { };
        public event EventHandler SwipeUp = delegate { };
        public event EventHandler SwipeDown = delegate { };

        protected Color preferredForeground, jogItemBackgroundColor, jogItemSelectedBackgroundColor;
        private bool buttonChecked;

        private int squareSizeX;
        private int squareSizeY;
        private int headerSize;
        private HeaderPosition headerPosition;
        private bool forceVertArrows;
        private bool forceHorizArrows;

        protected bool showPopup;
        protected bool moved;
        protected float currentAlpha;
        protected float targetAlpha;

        #region Mouse
        protected bool mouseDown;
        #endregion

        private Stopwatch touchPressTime = new Stopwatch();

        #region Rollover
        private bool enableHorzSlideRollover;
        private bool enableVertSlideRollover;
        private bool enableSwipeRollover;
        #endregion

        #region Text
        private bool showText;
        private List<JogControlItem> items = null;
        private object selectedValue;
        private JogControlItem selectedItem;
        private int selectedIndex;
        private SelectionMethod selectionMethod = SelectionMethod.Dropdown;
        private JogAlignment popoutAlignment;
        private JogItemsAlignment itemsAlignment;
        private bool slotEnabled;
        private JogControlItem hoveredItem;
        private int pressedTime = 0;

        protected float switchTriggerDist;

        private string headerText;
        private bool showHeader = true;
        private int marginSize;
        private bool boundsDirty = true;
        private int maxChildrenCount;
        protected int swipeThreshold = Theme.Current.JogControl.SwipeThreshold;
        private int currentRow;
        private int currentColumn;
        private bool swipeEnabled;

        private StringBuilder text = new StringBuilder();
        private bool showTextInFlyout;
        #endregion

        #region Fonts
        private int _headerFont;
        private float _headerFontSize;
        private int _flyoutFont;
        private float _flyoutFontSize;
        #endregion

        #region Button drawing
        private int defaultIndex = Theme.Current.JogControl.DefaultIndex;
        private Texture2D image = null;
        protected bool showBackground = Theme.Current.JogControl.ShowBackground;
        private bool alwaysShowOutline = Theme.Current.JogControl.ShowOutline;
        private bool alwaysShowItemFlyout;
        private bool autoSquareItemSize = false;
        private bool longPressEnabled = false;
        private Dock iconAlignment = Dock.Left;
        private int _imageGlyphFont;
        private string _imageGlyphFontFamily;
        private float _imageGlyphFontSize;
        #endregion

        private int currentFlyoutSize;
        private string imageGlyph;
        private float fadeInSpeed = Theme.Current.JogControl.FadeInSpeed;
        private float fadeOutSpeed = Theme.Current.JogControl.FadeOutSpeed;

        public bool Checked { get { return buttonChecked; } set { buttonChecked = value; } }
        public int SquareSizeX { set { squareSizeX = value; } }
        public int SquareSizeY { set { squareSizeY = value; } }
        public int HeaderSize { set { headerSize = value; } }
        public HeaderPosition HeaderPosition { set { headerPosition = value; } }
        public bool ForceShowVerticalArrows { set { forceVertArrows = value; } }
        public bool ForceShowHorizonalArrows { set { forceHorizArrows = value; } }
        public float CurrentAlpha { set { currentAlpha = value; } }
        public bool EnableHorizontalSlideRollover { set { enableHorzSlideRollover = value; } }
        public bool EnableVerticalSlideRollover { set { enableVertSlideRollover = value; } }
        public bool EnableSwipeRollover { set { enableSwipeRollover = value; } }
        public bool ShowText { set { showText = value; } }
        public List<JogControlItem> Items { get { return items ?? (items = new List<JogControlItem>()); } set { items = value; } }

        public object SelectedValue
        {
            set
            {
                selectedValue = value;
                SetSelectedItem(items, value);
            }
        }

        private void SetSelectedItem(List<JogControlItem> Items, object value)
        {
            if (Items == null)
                return;

            foreach (JogControlItem item in Items)
            {
                if (item.Tag != null && item.Tag.Equals(value))
                {
                    SelectedItem = item;
                    return;
                }
                SetSelectedItem(item.Children, value);
            }
        }

        public JogControlItem SelectedItem { get { return selectedItem; } set { selectedItem = value; } }
        public int SelectedIndex { set { selectedIndex = value; } }
        public Vector2 PopupOrigin { set { } }
        public SelectionMethod SelectionMethod { set { selectionMethod = value; } }
        public JogAlignment PopoutAlignment { set { popoutAlignment = value; } }
        public JogItemsAlignment ItemsAlignment { set { itemsAlignment = value; } }
        public bool EnableSwipe { set { swipeEnabled = value; } }
        public JogControlItem HoveredItem { set { hoveredItem = value; } }
        public string HeaderText { set { headerText = value; } }
        public int CurrentRow { set { currentRow = value; } }

        public int CurrentColumn
        {
            set
            {
                currentColumn = value;
                CurrentColumnChanged(this, EventArgs.Empty);
            }
        }

        public bool ShowHeader { set { showHeader = value; } }
        public bool ShowTextInFlyout { set { showTextInFlyout = value; } }
        public StringBuilder Text { get { return text; } }

        public JogControl()
        {
            jogItemBackgroundColor = Color.White;
            jogItemSelectedBackgroundColor = Color.White;
            preferredForeground = Color.Black;

            // default values
            SquareSizeX = 35;
            SquareSizeY = 35;
            HeaderSize = 25;
            HeaderPosition = HeaderPosition.Right;

            // by default, rollover uses scrolling instead of sliding
            enableHorzSlideRollover = false;
            enableVertSlideRollover = false;
            enableSwipeRollover = true;
            Checked = false;
        }

        public override void Dispose()
        {
            if (selectedItem != null)
                selectedItem.Parent = null;

            base.Dispose();
        }

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            if (Disabled)
                return;

            pressedTime = 0;
            JogControlItem oldItem = hoveredItem;

            switch (selectionMethod)
            {
                case SelectionMethod.MouseOver:
                    ShowJogFlyout(e);
                    break;
                case SelectionMethod.Dropdown:
                    if (moved)
                        break;
                    ShowJogFlyout(e);
                    break;
            }

            JogControlItem newItem = hoveredItem;

            if (oldItem != newItem)
            {
                if (HoveredItemChanged.IsNotNull())
                    HoveredItemChanged(this, new JogControlItemChangedEventArgs(oldItem, newItem));
            }

            slotEnabled = !showPopup || !(hoveredItem == selectedItem);

            moved = false;
            base.OnFingerPressed(e);
        }

        protected void ShowJogFlyout(TouchActionEventArgs e)
        {
            showPopup = !showPopup;

            if (showPopup)
                OnPopupShowing();
        }

        protected virtual void OnPopupShowing()
        {
            if (PopupShowing.IsNotNull())
                PopupShowing(this, new EventArgs());
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            if (Disabled)
                return;

            // current dir of force
            int offsetX = 0;
            int offsetY = 0;
            DragGesture gesture = e.Gesture as DragGesture;

            if (gesture == null)
                return;

            int moveX = gesture.MovedPosition.X;
            int moveY = gesture.MovedPosition.Y;

            pressedTime = 0;

            if (showHeader && moveY > headerSize)
                moveY += headerSize;

#if iOS
            if (selectionMethod == SelectionMethod.MouseOver)
            {
                if (moveX > X && moveX < X + Width && moveY > Y && moveY < Y + Height)
                {
                    Checked = true;
                    ShowJogFlyout(e);
                }
            }
#endif
            if (selectionMethod == SelectionMethod.Swipe)
            {
                int rel_x = moveX - gesture.PressedPosition.X;
                int rel_y = moveY - gesture.PressedPosition.Y;

                if (Math.Abs(rel_x) > swipeThreshold)
                {
                    moved = true;
                    if (rel_x > 0)
                    {
                        offsetX = -1;
                        if (SwipeRight != null)
                            SwipeRight(this, new EventArgs());
                    }
                    else
                    {
                        offsetX = 1;
                        if (SwipeLeft != null)
                            SwipeLeft(this, new EventArgs());
                    }
                }
                else if (Math.Abs(rel_y) > swipeThreshold)
                {
                    moved = true;
                    if (rel_y > 0)
                    {
                        offsetY = -1;
                        if (SwipeDown != null)
                            SwipeDown(this, new EventArgs());
                    }
                    else
                    {
                        offsetY = 1;
                        if (SwipeUp != null)
                            SwipeUp(this, new EventArgs());
                    }
                }
                if (offsetX != 0 || offsetY != 0)
                {
                    // The next swipe is measured from here, so one drag swipes once.
                    gesture.PressedPosition = new Point(moveX, moveY);
                    ShowJogFlyout(e);
                    Move(offsetX, offsetY, enableSwipeRollover);
                }
            }
            base.OnFingerMoved(e);
        }

        protected virtual void Move(int offsetX, int offsetY, bool rollover)
        {
            if (items != null && selectionMethod == SelectionMethod.Swipe)
            {
                if (offsetX != 0)
                {
                    var count = GetCount();
                    if (count <= 1)
                        return;
                    if ((offsetX > 0 && currentColumn < count - 1) ||
                        (offsetX < 0 && currentColumn > 0))
                    {
                        HoveredItem = GetItem(currentRow, currentColumn + offsetX);
                        CurrentColumn = currentColumn + offsetX;
                    }
                    else
                    {
                        HoveredItem = GetItem(currentRow, currentColumn);
                    }
                    HandleRollover(ref currentColumn, ref currentRow, rollover);
                    HoverItem(currentColumn, currentRow, rollover);
                }
                else if (offsetY != 0)
                {
                    var count = GetCount();
                    if (count <= 2)
                        return;
                    if ((offsetY > 0 && currentRow < count - 2) ||
                        (offsetY < 0 && currentRow > 0))
                    {
                        HoveredItem = GetItem(currentRow + offsetY, currentColumn);
                        currentRow += offsetY;
                    }
                    else
                    {
                        HoveredItem = GetItem(currentRow, currentColumn);
                    }
                    HandleRollover(ref currentColumn, ref currentRow, rollover);
                    HoverItem(currentColumn, currentRow, rollover);
                }
            }
        }

        protected virtual void HoverItem(int x, int y, bool rollover)
        {

        }

        protected virtual void HandleRollover(ref int x, ref int y, bool rollover)
        {

        }
        protected override void CheckLongPress()
        {
            if (Disabled)
                return;

            pressedTime = pressedTime + Theme.Current.UpdateThread.GameTimeMilliseconds;

            if (longPressEnabled && Math.Abs(pressedTime) > Theme.Current.TouchInput.LongPressTime)
            {
                longPressCalled = true;
                OnLongPress(fingerDownEventArgs);
            }
            if (jogStyle == JogStyle.SingleTapBrowse && Math.Abs(pressedTime) > Theme.Current.TouchInput.BrowseTime)
            {
                jogStyle = JogStyle.SingleButtonPress;
                OnFingerPressed(fingerDownEventArgs);
            }
        }

        protected override void OnLongPress(TouchActionEventArgs e)
        {
            if (Disabled)
                return;

            switch (jogStyle)
            {
                case JogStyle.SingleTapBrowse:
                case JogStyle.MultiTapBrowse:
                    jogStyle = JogStyle.SingleButtonPress;
                    OnFingerPressed(e);
                    break;
                case JogStyle.SingleButtonPress:
                case JogStyle.MultiButtonPress:
                    if (EnableButtonLongPress)
                        ShowJogFlyout(e);
                    break;
            }
            touchPressTime.Stop();
        }

        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            if (Disabled)
                return;

            pressedTime = 0;

            if (selectionMethod == SelectionMethod.MouseOver)
            {
                if (hoveredItem != selectedItem)
                {
                    bool fireChanged = SelectedItemChanged.IsNotNull() && selectedItem != hoveredItem;
                    var oldSelectedItem = selectedItem;
                    SelectedItem = hoveredItem;
                    if (fireChanged)
                        SelectedItemChanged(this, new JogControlItemChangedEventArgs(oldSelectedItem, selectedItem));

                }
                Checked = false;
                showPopup = false;
            }

            if (selectionMethod == SelectionMethod.Dropdown)
            {
                // if not moved, use the normal button release behavior, which makes it disappeared.
                bool visibilityRemains = false;

                // otherwise just convert the hover to the selected item
                if (items != null)
                {
                    if (showPopup)
                    {
                        if (hoveredItem != selectedItem || !slotEnabled)
                            SelectedItem = hoveredItem;

                        if (!alwaysShowItemFlyout)
                            showPopup = false;
                        e.UpdateVisual = false;
                        e.HaltTouchPropagation = true;
                        visibilityRemains = true;
                    }
                    else if (Visibility == JogFlyoutVisibility.Visible && !slotEnabled)
                    {
                        e.UpdateVisual = false;
                        e.HaltTouchPropagation = true;
                    }
                    else
                        slotEnabled = !slotEnabled;
                }
                else if (showPopup)
                {

                    slotEnabled = false;
                    showPopup = false;

                    // dare to hide a popup still
                    OnFingerClicked(e);
                    popupCloseEventArgs.Set(e);
                    if (!e.EventHalted)
                        e.UpdateVisual = false;

                    visibilityRemains = false;
                    e.HaltTouchPropagation = true;
                }
                if (visibilityRemains)
                {
                    slotEnabled = false;
                }
                else
                {
                    if (TouchInput.WasItemClicked(this, e.Gesture as ClickGesture))
                    {
                        if (e.TimesFingerDown == 1)
                        {
                            if (enableSingleTapBrowse)
                            {
                                jogStyle = JogStyle.SingleTapBrowse;
                                OnFingerPressed(e);
                            }
                            else
                            {
                                if (!showPopup && !Disabled)
                                {
                                    showPopup = false;

                                    // dare to hide a popup still
                                    OnFingerClicked(e);
                                    popupCloseEventArgs.Set(e);
                                    if (!e.EventHalted)
                                        e.UpdateVisual = false;

                                    visibilityRemains = false;
                                    e.HaltTouchPropagation = true;
                                }
                            }
                        }
                        else if (e.TimesFingerDown % 2 == 0)
                        {
                            if (!enableDoubleTapEvent) return;
                            if (animationPlayer.IsDefault)
                                animationPlayer = Theme.Current.JogControl.ClickAnimation;

                            animationPlayer.Start();

                            if (!Disabled && DoubleClick.IsNotNull())
                                DoubleClick(this, e);

                            e.HaltTouchPropagation = true;
                        }
                    }
                }
            }

            switch (jogStyle)
            {
                case JogStyle.SingleTapBrowse:
                    bool playScroll = false;
                    int? index = 0;

                    if (!showPopup && !Disabled)
                    {
                        showPopup = false;

                        // dare to hide a popup still
                        OnFingerClicked(e);
                        popupCloseEventArgs.Set(e);
                        if (!e.EventHalted)
                            e.UpdateVisual = false;

                        e.HaltTouchPropagation = true;

                        index = GetSelectedIndex();
                        var count = GetCount();

                        if (index.HasValue)
                        {
                            if (index == count)
                                jogStyle = JogStyle.SingleButtonPress;
                            else
                            {
                                while (++index <= count && hoveredItem?.Children != null)
                                {
                                    HoveredItem = GetItem(2, index.Value);
                                    eventArgs.Set(e);
                                    OnFingerMoved(eventArgs);
                                    playScroll = true;
                                }
                            }
                        }
                        pressedTime = 0;
                    }
                    else
                    {
                        index = GetHoveredIndex();
                        var count = GetCount();

                        if (index.HasValue)
                        {
                            if (index == 1)
                            {
                                jogStyle = JogStyle.SingleButtonPress;
                            }
                            else
                            {
                                while (--index >= 1 && hoveredItem?.Children != null)
                                {
                                    HoveredItem = GetItem(2, index.Value);
                                    eventArgs.Set(e);
                                    OnFingerMoved(eventArgs);
                                    playScroll = true;
                                }
                            }
                        }
                        pressedTime = 0;
                    }
                    break;
                case JogStyle.SingleButtonPress:
                    jogStyle = JogStyle.SingleTapBrowse;
                    if (image.IsNull() && !Disabled && !showPopup)
                        OnFingerClicked(e);
                    if (!Disabled)
                    {
                        if (e.TimesFingerDown == 1 && e.EventHalted && ShowButtonPopup)
                            ShowJogFlyout(e);
                    }
                    break;
            }
            base.OnFingerReleased(e);
        }

        protected virtual void OnSwipeLeft()
        {

        }

        protected virtual void OnSwipeRight()
        {

        }

        protected virtual void OnSwipeUp()
        {

        }

        protected virtual void OnSwipeDown()
        {

        }

        public override void Update(float p)
        {
            if (!VisibilityHidden)
            {
                targetAlpha = 1.0f;
            }
            else
            {
                targetAlpha = 0.4f;
                showPopup = false;
                boundsDirty = true;
            }

            currentAlpha = currentAlpha.Lerp(targetAlpha, p * (currentAlpha > targetAlpha ? fadeOutSpeed : fadeInSpeed));

            Checked = showPopup;

            hoveredItem = GetItem(0, 0);
            UpdateValue();
            base.Update(p);
        }

        protected virtual void UpdateBounds(RenderingContext context)
        {

        }

        public override void Render(RenderingContext context)
        {
            if (Visibility != JogFlyoutVisibility.Visible && !showPopup)
                return;

            UIManager.RenderOverlay -= UIManager_RenderOverlay;
            UIManager.RenderOverlay += UIManager_RenderOverlay;

            RenderControl(context);
        }

        private void RenderControl(RenderingContext context)
        {
            context.Opacity = currentAlpha;
            base.Render(context);

            context.Palette.BackgroundColor = jogItemBackgroundColor;

            if (Visibility == JogFlyoutVisibility.Visible && (showPopup || alwaysShowOutline))
            {
                UIManager.DrawItemBackground(context, Bounds, Padding.Empty, null);
                context.Palette.ForegroundColor = context.Palette.OverlayForegroundColor;

                float iHeight = Bounds.Height;
                float iWidth = Bounds.Width;

                int centerX = X + (int)(Bounds.Width / 2);
                int centerY = Y + (int)(Bounds.Height / 2);

                var renderedImage = (image != null);
                var renderedImageGlyph = imageGlyph.IsNotNull() && _imageGlyphFont > 0;

                if (renderedImage)
                {
                    if (image != null)
                    {
                        context.DrawSprite(image, centerX - image.Width / 2, centerY - image.Height / 2);
                    }

                }
                else if (renderedImageGlyph)
                {
                    context.SetFontUnsafe(imageGlyph);
                    var size = context.MeasureString(imageGlyph);

                    if (!alwaysShowOutline)
                        size.X = size.Y = 4;

                    if (Bounds.Width > size.X)
                    {
                        iWidth = (Bounds.Width - size.X) / 2;

                        switch (iconAlignment)
                        {
                            case Dock.Left:
                                centerX = X + (int)(iWidth / 2);
                                break;
                            case Dock.Center:
                                centerX = X + (int)(Bounds.Width / 2);
                                break;
                            case Dock.Right:
                                centerX = X + (int)(iWidth + size.X / 2f);
                                break;
                        }
                    }

                    if (Bounds.Height > size.Y)
                    {
                        iHeight = (Bounds.Height - size.Y) / 2;

                        switch (iconAlignment)
                        {
                            case Dock.Top:
                                centerY = Y + (int)(iHeight / 2);
                                break;
                            case Dock.Center:
                                centerY = Y + (int)(Bounds.Height / 2);
                                break;
                            case Dock.Bottom:
                                centerY = Y + (int)(iHeight + size.Y / 2f);
                                break;
                        }
                    }

                    context.DrawAlignedString(imageGlyph, centerX, centerY, Alignment.Center);
                }

                #region HOVER ONTO BUTTON

                if (items == null)
                {

                    if (Visibility == JogFlyoutVisibility.Visible &&
                        !showPopup && !alwaysShowOutline)
                    {
                        UIManager.DrawItemBackground(context, Bounds, Padding.Empty, null);
                        context.Palette.ForegroundColor = context.Palette.OverlayForegroundColor;
                    }
                    else if (showPopup || alwaysShowOutline)
                    {
                        if (!renderedImage && !renderedImageGlyph)
                        {
                            context.SetFont(_flyoutFont, _flyoutFontSize);
                            context.Opacity = buttonChecked ? 1 : 0.8f;
                        }
                    }
                    else
                    {
                        context.Opacity = 0.8f;
                    }
                    RenderFlyout(context);
                    return;
                }
                #endregion

                #region MENU ON SCREEN

                if (selectionMethod == SelectionMethod.MouseOver || showPopup)
                {
                    RenderFlyout(context);
                }

                #endregion

                switch (selectionMethod)
                {
                    #region NORMAL DROPDOWN
                    case SelectionMethod.Dropdown:
                        Rectangle value = context.MeasureExpandingString(ref text, _flyoutFontSize);

                        switch (context.CascadingOpacity)
                        {
                            case .8f:
                                DrawItemText(context, Bounds, hoveredItem, 0, 0);
                                break;
                            default:
                                DrawItemText(context, Bounds, selectedItem, 0, 0);

                                break;
                        }

                        break;
                    #endregion
                }
            }
        }

        void UIManager_RenderOverlay(object sender, OverlayRenderEventArgs e)
        {
            UIManager.RenderOverlay -= UIManager_RenderOverlay;

            if (!Visible || !Enabled)
                return;

            RenderingContext context = RenderingContext;
            context.Opacity = 1f;

            if (!VisibilityHidden && (showPopup || (alwaysShowItemFlyout && !VisibilityHidden)))
            {
                if (targetAlpha < 1)
                    targetAlpha = 1;

                if (items != null)
                {
                    Rectangle rect = AbsoluteBounds;
                    var font = context.CurrentFont;
                    switch (selectionMethod)
                    {
                        #region DROPDOWN
                        case SelectionMethod.Dropdown:
                            context.SetFont(_flyoutFont, _flyoutFontSize);
                            switch (itemsAlignment)
                            {
                                #region ALIGNEMENT BOTTOM
                                case JogItemsAlignment.Bottom:
                                    switch (popoutAlignment)
                                    {
                                        #region POPOUT DOWN
                                        //POPOUT DOWN
                                        case JogAlignment.From_Center_Down:
                                            rect.Y += Height;
                                            rect.Height = rect.Height * 4;
                                            break;
                                        //POPOUT DOWN MOUSE
                                        case JogAlignment.From_Mouse_Down:
                                            rect = context.GetMouseRectangle();
                                            break;
                                        #endregion

                                        #region POPOUT DOWN ABOVE
                                        //POPOUT DOWN ABOVE
                                        case JogAlignment.From_Center_Down_Above:
                                            rect.Y += Height;
                                            break;
                                        //POPOUT DOWN ABOVE MOUSE
                                        case JogAlignment.From_Mouse_Down_Above:
                                            rect = context.GetMouseRectangle();
                                            break;
                                        #endregion

                                        #region POPOUT UP
                                        //POPOUT UP
                                        case JogAlignment.From_Center_Up:
                                            rect.Y -= rect.Height;
                                            rect.Height = rect.Height * 4;
                                            break;
                                        //POPOUT UP MOUSE
                                        case JogAlignment.From_Mouse_Up:
                                            rect = context.GetMouseRectangle();
                                            rect.Y -= rect.Height;
                                            break;
                                        #endregion

                                        #region POPOUT UP ABOVE
                                        //POPOUT UP ABOVE
                                        case JogAlignment.From_Center_Up_Above:
                                            rect.Y -= rect.Height;
                                            break;
                                        //POPOUT UP ABOVE MOUSE
                                        case JogAlignment.From_Mouse_Up_Above:
                                            rect = context.GetMouseRectangle();
                                            rect.Y -= rect.Height;
                                            break;
                                        #endregion
                                    }
                                    break;
                                #endregion
                                #region ALIGNEMENT TOP
                                case JogItemsAlignment.Top:
                                    switch (popoutAlignment)
                                    {
                                        #region POPOUT DOWN
                                        //POPOUT DOWN
                                        case JogAlignment.From_Center_Down:
                                            rect.Y -= rect.Height * 4;
                                            rect.Height = rect.Height * 4;
                                            break;
                                        //POPOUT DOWN MOUSE
                                        case JogAlignment.From_Mouse_Down:
                                            rect = context.GetMouseRectangle();
                                            rect.Y -= rect.Height * 4;
                                            rect.Height = rect.Height * 4;
                                            break;
                                        #endregion

                                        #region POPOUT DOWN ABOVE
                                        //POPOUT DOWN ABOVE
                                        case JogAlignment.From_Center_Down_Above:
                                            rect.Y -= rect.Height * 4;
                                            rect.Height = rect.Height * 4;
                                            break;
                                        //POPOUT DOWN ABOVE MOUSE
                                        case JogAlignment.From_Mouse_Down_Above:
                                            rect = context.GetMouseRectangle();
                                            rect.Y -= rect.Height * 4;
                                            rect.Height = rect.Height * 4;
                                            break;
                                        #endregion

                                        #region POPOUT UP
                                        //POPOUT UP
                                        case JogAlignment.From_Center_Up:
                                            rect.Y -= rect.Height * 4;
                                            rect.Height = rect.Height * 4;
                                            break;
                                        //POPOUT UP MOUSE
                                        case JogAlignment.From_Mouse_Up:
                                            rect = context.GetMouseRectangle();
                                            rect.Y -= rect.Height * 4;
                                            rect.Height = rect.Height * 4;
                                            break;
                                        #endregion

                                        #region POPOUT UP ABOVE
                                        //POPOUT UP ABOVE
                                        case JogAlignment.From_Center_Up_Above:
                                            rect.Y -= rect.Height * 4;
                                            rect.Height = rect.Height * 4;
                                            break;
                                        //POPOUT UP ABOVE MOUSE
                                        case JogAlignment.From_Mouse_Up_Above:
                                            rect = context.GetMouseRectangle();
                                            rect.Y -= rect.Height * 4;
                                            rect.Height = rect.Height * 4;
                                            break;
                                        #endregion
                                    }
                                    break;
                                #endregion
                            }

                            BindableUIControl nobinding = (this as BindableUIControl);
                            nobinding.HorizontalAlignment = HorizontalAlignment.Left;
                            nobinding.VerticalAlignment = VerticalAlignment.Top;
                            nobinding.IsDropdownFlyout = true;

                            context.Palette.BackgroundColor = colorScheme[0];
                            context.Palette.ItemBackgroundColor = jogItemFlyoutColor;
                            context.Palette.ItemBorderColor = outlineFlyoutColor;
                            context.Palette.ForegroundColor = context.Palette.OverlayForegroundColor = preferredFlyoutForeground;
                            context.Palette.OuterShadowColor = Color.Transparent;

                            targetBounds = rect;

                            x = targetBounds.X;
                            y = targetBounds.Y;
                            width = targetBounds.Width;
                            height = targetBounds.Height;

                            mouseButton = MouseButton.Left;
                            UIManager.DrawPopup(context, this);

                            context.SetFont(font);

                            nobinding.IsDropdownFlyout = false;
                            nobinding.HorizontalAlignment = HorizontalAlignment.Center;
                            nobinding.VerticalAlignment = VerticalAlignment.Center;
                            break;
                        #endregion
                    }
                }
            }

        }

        internal override void InvalidateLayout()
        {
            base.InvalidateLayout();
            boundsDirty = true;
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            boundsDirty = true;
        }

        protected virtual void RenderFlyout(RenderingContext context)
        {
            if (boundsDirty)
                UpdateBounds(context);

            context.Palette.BackgroundColor = jogItemFlyoutColor;
            context.Opacity = currentFlyoutAlpha;

            if (items == null)
            {
                var nob = this as BindableUIControl;
                nob.IsDropdownFlyout = true;
                nob.HorizontalAlignment = HorizontalAlignment.Left;
                nob.VerticalAlignment = VerticalAlignment.Top;

                context.DrawAlignedString(UIManager.Localize("Loading"), (int)(X + sizeX / 2), (int)(Y + sizeY / 2), Alignment.Center);
                nob.IsDropdownFlyout = false;
                context.Palette.BackgroundColor = jogItemBackgroundColor;
                nob.HorizontalAlignment = HorizontalAlignment.Center;
                nob.VerticalAlignment = VerticalAlignment.Center;
                return;
            }

            if (items.Count <= 0)
                return;

            switch (selectionMethod)
            {
                case SelectionMethod.MouseOver:
                    switch (itemsAlignment)
                    {
                        case JogItemsAlignment.Top:
                            if (forceVertArrows || items.Count > 1)
                                DrawItem(context, ref framingRectangleBottom, GetItem(-1, 0) ?? GetItem(1, 0), false, 0, items.Count);
                            break;
                        case JogItemsAlignment.Bottom:
                            if (forceVertArrows || items.Count > 1)
                                DrawItem(context, ref framingRectangleTop, GetItem(1, 0) ?? GetItem(-1, 0), false, 0, items.Count);
                            break;
                    }
                    break;
            }

            var nobinding = this as BindableUIControl;
            nobinding.IsDropdownFlyout = true;

            context.Palette.ForegroundColor = context.Palette.OverlayForegroundColor = preferredFlyoutForeground;

            int ct = GetCount();

            if (ct > 1)
            {
                int rowCount = 0;
                foreach (JogControlItem outerItem in items)
                {
                    ApplyEffect(context, rowCount, 0);

                    Rectangle outerRectangle = new Rectangle(X, Y + rowCount * squareSizeY, squareSizeX, squareSizeY);
                    DrawItem(context, ref outerRectangle, outerItem, rowCount == currentRow, rowCount, items.Count);
                    if (currentColumn > 0 && outerItem.Children != null && currentRow >= rowCount)
                    {
                        var item = GetItem(currentRow - rowCount, currentColumn);
                        if (item != null)
                        {
                            ApplyEffect(context, currentRow, currentColumn);
                            Rectangle itemRectangle = new Rectangle(X + currentColumn * squareSizeX, Y + currentRow * squareSizeY, squareSizeX, squareSizeY);
                            DrawItem(context, ref itemRectangle, item, true, rowCount, items.Count);
                        }
                    }

                    if (outerItem.Children != null && rowCount == currentRow)
                    {
                        int columnCount = 0;
                        foreach (JogControlItem innerItem in outerItem.Children)
                        {
                            if (columnCount == currentColumn)
                                context.Palette.BackgroundColor = jogItemSelectedBackgroundColor;
                            else
                                context.Palette.BackgroundColor = jogItemFlyoutColor;
                            ApplyEffect(context, rowCount, columnCount);
                            Rectangle innerRectangle = new Rectangle(X + columnCount * squareSizeX, Y + rowCount * squareSizeY, squareSizeX, squareSizeY);
                            DrawItem(context, ref innerRectangle, innerItem, columnCount == currentColumn, columnCount, outerItem.Children.Count);
                            columnCount++;
                        }
                    }
                    rowCount++;
                }
            }
            else
            {
                showPopup = false;
                moved = false;
                Move(1, 1, enableSwipeRollover);
            }
            nobinding.IsDropdownFlyout = false;
            context.Palette.BackgroundColor = jogItemBackgroundColor;
        }


        protected virtual void DrawCheckBox(RenderingContext context, ref Rectangle bounds)
        {
            checkBox.X = bounds.Right - 30;
            checkBox.Y = bounds.Center.Y - 10;

            checkBox.Draw(context);
        }

        protected virtual void RenderButton(RenderingContext context, ref Rectangle bounds)
        {
            int hWidth = bounds.Width / 2;
            int hHeight = bounds.Height / 2;
            int centerX = bounds.X + hWidth;
            int centerY = bounds.Y + hHeight;

            if (image.IsNotNull())
                UIManager.DrawButtonContent(context, centerX, centerY, image, PrintShadows);

            if (targetAlpha > 0)
            {
                var shadows = PrintShadows;
                PrintShadows = false;
                if (imageGlyph.IsNotNull() && _imageGlyphFont > 0)
                {
                    context.SetFontUnsafe(imageGlyph);
                    var size = context.MeasureString(imageGlyph);

                    if (!alwaysShowOutline)
                        size.X = size.Y = 4;

                    switch (iconAlignment)
                    {
                        case Dock.None:
                            centerY = bounds.Y + bounds.Height / 2;
                            centerX = bounds.X + bounds.Width / 2;
                            break;
                        case Dock.Left:
                            centerY = bounds.Y + bounds.Height / 2;
                            centerX = bounds.X + ((int)size.X / 2) + 4;
                            break;
                        case Dock.Top:
                            centerY = bounds.Y + ((int)size.Y / 2) + 4;
                            centerX = bounds.X + bounds.Width / 2;
                            break;
                        case Dock.Right:
                            centerY = bounds.Y + bounds.Height / 2;
                            centerX = bounds.X + bounds.Width - ((int)size.X / 2) - 4;
                            break;
                        case Dock.Bottom:
                            centerY = bounds.Y + bounds.Height - ((int)size.Y / 2) - 4;
                            centerX = bounds.X + bounds.Width / 2;
                            break;
                    }
                    

                    UIManager.DrawGlyph(context, imageGlyph, ColorPaletteEffectTypes.Disabled, centerX, centerY, PrintShadows);
                }

                PrintShadows = shadows;

                DrawText(context, ref bounds, ref preferredForeground);
            }
        }

        protected virtual void DrawText(RenderingContext context, ref Rectangle localBounds, ref Color foreground)
        {
            UIManager.DrawButtonContent(context, text, _headerFontSize, localBounds.GetCenter(),
                (showHeader && items.IsNull() ? Alignment.Right | Alignment.Middle : Alignment.None), (widthRatio: 1f, heightRatio: .8f), foreground);
        }

        protected virtual void DrawItem(RenderingContext context, ref Rectangle rectangle, JogControlItem item, bool showBackground, int index, int count)
        {
            if (showBackground)
                UIManager.DrawItemBackground(context, rectangle, Padding.Empty, null);
            context.Save();
            context.Palette.BackgroundColor = jogItemFlyoutColor;
            context.AddClippingRectangle(rectangle);
            DrawItemText(context, rectangle, item, index, count);
            context.Restore();
        }

        protected void DrawItemText(RenderingContext context, Rectangle rectangle, JogControlItem item, int index, int count)
        {
            if (item == null)
                return;
            // setup the label
            text.Length = 0;

            if (item.ShortText.IsNotNull() && !showTextInFlyout)
                text.Append(item.ShortText);
            else if (item.Text.IsNotNull())
                text.Append(item.Text);
            else if (item.Tag.IsNotNull())
                text.Append(item.Tag.ToString());
            else
                text.Append(image == null ? item.ToString() : "");
            UIManager.DrawButtonContent(context, text, _flyoutFontSize, rectangle.GetCenter(), Alignment.Center, (widthRatio: 1f, heightRatio: .8f), preferredFlyoutForeground);
        }

        protected virtual void OnValueUpdated()
        {

        }
        protected override void UpdateControlStateFromBinding()
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                    if (items[i].Children != null)
                        for (int j = 0; j < items[i].Children.Count; j++)
                        {
                            if (items[i].Children.Count < j)
                                continue;
                            if (items[i].Children[j].Text == null)
                                break;
                            if (items[i].Children[j].Text.Equals(Value))
                            {
                                currentRow = i;
                                currentColumn = j;
                            }
                        }
            }
        }

        public bool EnableSingleTapBrowse { set { enableSingleTapBrowse = value; } }

        public int HeaderFont { get { return _headerFont; }
            private set { _headerFont = value; if (this.RenderingContext.IsNotNull()) UpdateFont(); } }
        public float HeaderFontSize { set { _headerFontSize = value; if (this.RenderingContext.IsNotNull()) UpdateFont(); } }
        public int FlyoutFont { get { return _flyoutFont; } 
            private set { _flyoutFont = value; if (this.RenderingContext.IsNotNull()) UpdateFont(); } }
        public float FlyoutFontSize { set { _flyoutFontSize = value; if (this.RenderingContext.IsNotNull()) UpdateFont(); } }

        public override void UpdateFont()
        {
            base.UpdateFont();
        }
        public int DefaultIndex { set { defaultIndex = value; } }

        public Texture2D Image { set { image = value; } }
        public bool ShowBackground { set { showBackground = value; } }
        public bool ShowOutline { set { alwaysShowOutline = value; } }
        public bool AlwaysShowItemFlyout { set { alwaysShowItemFlyout = value; } }
        public bool AutoSquareItemSize { set { autoSquareItemSize = value; } }
        public bool EnableLongPress { set { longPressEnabled = value; } }
        public Dock IconAlignment { set { iconAlignment = value; } }
        public int ImageGlyphFont {
            get { return _imageGlyphFont; }
            private set
            {
                _imageGlyphFont = value; if (this.RenderingContext.IsNotNull()) UpdateFont();
            } }
        public string ImageGlyphFontFamily { set { _imageGlyphFontFamily = value; if (this.RenderingContext.IsNotNull()) UpdateFont(); } }
        public float ImageGlyphFontSize { set { _imageGlyphFontSize = value; if (this.RenderingContext.IsNotNull()) UpdateFont(); } }
        public string ImageGlyph { set { imageGlyph = value; } }
        public float FadeInSpeed { get { return fadeInSpeed; } protected set { fadeInSpeed = value; } }
        public float FadeOutSpeed { get { return fadeOutSpeed; } protected set { fadeOutSpeed = value; } }
    }
}
