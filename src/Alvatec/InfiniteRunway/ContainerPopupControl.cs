/*
 * Shows a popup panel that lets the user walk a tree of slash-separated paths, such as
 * "Systems/Fuel/Pumps". Controls registered with AddControl or InsertControl under a path are kept
 * in a flat items list. ShowPath filters that list into the flow layout: a folder button for each
 * direct child path, the controls registered at exactly that path, and a back button first when
 * the path is below the root's depth. Folder and back clicks call ShowPath again, and currentPath
 * holds the location being shown. Each Update sizes the popup as a grid and places it beside the
 * control held in Tag, so Tag, MaxBounds and RootPath must be set first.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Alvatec.Framework;
using System.IO;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
	public class ContainerPopupControl:Canvas
{     
    public class FolderButton:Button
    {
        /// <summary>
        /// Draws its rectangle and then the base button; only the Path property separates it from a
        /// plain button.
        /// </summary>
        public override void Render(RenderingContext context)
        {

            context.DrawRectangle(this.TransformedBounds, BackgroundColor, ForegroundColor,1, 0);
            context.DrawRectangle(this.TransformedBounds, BackgroundColor, ForegroundColor,1, 0);
            base.Render(context);
        }
        
        public FolderButton()
        {
            this.ShowBackground = false;
            this.ShowOutline = false;
        }

        /// <summary>
        /// The full path opened by folder_ButtonClick when this button is clicked.
        /// </summary>
        public string Path { get; internal set; }
         
    }

    public enum PopoutAlignmentType
    {
        Top,
        Right,
        Bottom,
        Left,

    }
    public PopoutAlignmentType PopoutAlignment { get; set; } = PopoutAlignmentType.Left;

    public class BackButton:Button
    {
        public override void Render(RenderingContext context)
        {
            // The foreground is reset to light gray on every frame, so any colour set from outside
            // is overwritten before drawing.
            ForegroundColor = Microsoft.Xna.Framework.Color.LightGray;

            context.DrawRectangle(this.TransformedBounds, BackgroundColor, ForegroundColor, 1, 0);
            context.DrawRectangle(this.TransformedBounds, BackgroundColor, ForegroundColor, 1, 0);
            base.Render(context);
        }

        /// <summary>
        /// An icon-only button: no text, background or outline, with a centred glyph.
        /// </summary>
        public BackButton()
        {
            this.ShowBackground = false;
            this.ShowOutline = false;

            this.ImageGlyph = "\uE838";
            this.ImageGlyphFontSize = 20;
            this.IconAlignment = Dock.Center;
            this.Text = "";
        }

    }






    /// <summary>
    /// Limits used by Update for the Left and Right alignments: the popup's X comes from this
    /// rectangle's Left or Right edge, and its bottom is kept at or above this rectangle's Bottom.
    /// </summary>
    public Microsoft.Xna.Framework.Rectangle MaxBounds {get;internal set;}
    public int ControlsCount=>flowLayoutControl.Controls.Count;

    public string RootPath { get; internal set; }
        private Margin margin;
        private FlowLayoutControl flowLayoutControl;
        public override bool Visibility { 
            get => base.Visibility; 
            set { 
                base.Visibility =value; 
            } 
        }

        public StringBuilder HeaderText { get; set; } = new StringBuilder();

        public int ColumnsCount { get; set; } = 3;

 
        /// <summary>
        /// One registered entry: Depth is the number of '/' separators in Path, and Name is the
        /// last segment in upper case.
        /// </summary>
        public class FolderItem
        {
            public string Path { get; set; }
            public string Name { get; set; }
            public int Depth { get; set; }

            public UIControl Control { get; internal set; }
        }

        List<FolderItem> items = new List<FolderItem>();

        private string currentPath = String.Empty;

        /// <summary>
        /// The popup adds itself to the current page's UI manager as soon as it is constructed. A
        /// background rectangle goes in before the flow layout. The flow layout takes each cell
        /// size from controlWidth and controlHeight and applies margin to every displayed control,
        /// with scrolling turned off.
        /// </summary>
        public ContainerPopupControl(Microsoft.Xna.Framework.Rectangle bounds,int controlWidth,int controlHeight, Margin margin)
        {
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(this);
            
            this.Visibility = true;
            var backgroundRect = new RectangleShape();
            backgroundRect.Fill = new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.Black,3.1e-6f);
            backgroundRect.Margin = new Margin(0);
            backgroundRect.Clicked += BackgroundRect_Clicked;
            this.AddChild(backgroundRect);
            this.margin = margin;
            flowLayoutControl = new FlowLayoutControl();
            
            flowLayoutControl.ItemHeight = controlHeight;
            flowLayoutControl.ItemWidth = controlWidth;
            flowLayoutControl.VerticalFlowDirection = FlowLayoutVerticalDirection.Down;
            flowLayoutControl.DisableScrolling = true;
            this.AddChild(flowLayoutControl);
            InvalidateLayout();
        }

        public override void Render(RenderingContext context)
        {
            // PushOpacity is matched by the Pop at the end, so children drawn by base.Render share
            // the popup's opacity.
            context.PushOpacity(this.Opacity);
            // The header strip, 25 pixels scaled for DPI, sits just above the bounds. Update
            // leaves that much space when the popup opens below its owner.
            context.DrawRectangle(TransformedBounds.X, TransformedBounds.Y - UIUtils.ScaleForCurrentDPI(25), TransformedBounds.Width, UIUtils.ScaleForCurrentDPI(25), new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.Black,0.33f), Microsoft.Xna.Framework.Color.Transparent, 0, Theme.CornerRadius / 2, Theme.CornerRadius / 2, Theme.CornerRadius / 2, Theme.CornerRadius / 2);
            context.DrawString(HeaderText, TransformedBounds.X, TransformedBounds.Y - UIUtils.ScaleForCurrentDPI(25), TransformedBounds.Width, UIUtils.ScaleForCurrentDPI(25), UIUtils.GetFont("SegoeWP",Theme.TextSizes.Normal), Microsoft.Xna.Framework.Color.White, TextFormatFlags.Middle | TextFormatFlags.Right);
            base.Render(context);
            context.Pop();
        }

        private void BackgroundRect_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Every displayed control passes through here, so each gets the shared margin and the
        /// small font size.
        /// </summary>
        private void AddControl(UIControl control)
        {
            control.Margin = margin;
            control.FontSize = Theme.TextSizes.Small;
            flowLayoutControl.AddControl(control);
        }

        public void ClearControls()
        {
            foreach (var control in flowLayoutControl.Controls)
            {
                if (control is BackButton)
                    (control as BackButton).ButtonClicked += back_ButtonClicked;
            }
            // Only the displayed controls are removed; the items list is kept, so ShowPath can
            // rebuild the view from it.
            flowLayoutControl.Clear();
        }

        /// <summary>
        /// Only records the control, which stays hidden until ShowPath is called for its path or
        /// its parent. For example, "Systems/Fuel" is stored with Depth 1 and Name "FUEL".
        /// </summary>
        public void AddControl(UIControl control, string path)
        {
            int idx = path.LastIndexOf("/");
            string name = path.Substring(idx + 1).ToUpper();
            var parts = path.Split('/');
            items.Add(new FolderItem() {Depth = parts.Length - 1,Name = name, Path = path, Control = control });
        }

		/// <summary>
		/// insertIndex is clamped to the list's Count, so a larger index appends. A negative index
		/// makes List.Insert throw ArgumentOutOfRangeException.
		/// </summary>
		public void InsertControl(int insertIndex, UIControl control, string path)
		{
			int idx = path.LastIndexOf("/");
			string name = path.Substring(idx + 1).ToUpper();
			var parts = path.Split('/');
			items.Insert(Math.Min(items.Count, insertIndex), new FolderItem() { Depth = parts.Length - 1, Name = name, Path = path, Control = control });
		}

		private void folder_ButtonClick(object sender, EventArgs e)
        {
            FolderButton btn = sender as FolderButton;
                
            ShowPath(btn.Path);
        }
        /// <summary>
        /// Moves up one level. For "Systems/Fuel/Pumps", the prefix up to the last '/' is
        /// "Systems/Fuel/". That prefix is not RootPath, so its slashes are trimmed to give
        /// "Systems/Fuel". At RootPath, compared without regard to case, nothing happens.
        /// </summary>
        private void back_ButtonClicked(object sender, EventArgs e)
        {
            if (String.Compare( currentPath,RootPath,true)!=0)
            { 
                int idx = currentPath.LastIndexOf("/");
                string path = currentPath.Substring(0, idx + 1);
                if (path != RootPath)
                    path = path.Trim('/');
                ShowPath(path);
            }

        }
        /// <summary>
        /// Shows the children of path. With RootPath "Systems", ShowPath("Systems") gives depth 0,
        /// so a child at depth 1 such as "Systems/Fuel" becomes a folder button and no back button
        /// appears. ShowPath("Systems/Fuel") gives depth 1, so it shows a back button, then folder
        /// buttons for the depth-2 children, then the controls registered at "Systems/Fuel".
        /// </summary>
        public void ShowPath(string path)
        {
            currentPath = path;
            
            this.ClearControls();

 
            HeaderText.Clear();
            
            if (String.Compare(path, RootPath,true) != 0)
            {
                int xidx = path.LastIndexOf("/");
                HeaderText.Append(path.Substring(xidx + 1).ToUpper());
            }
            else
            {
                int xidx = path.LastIndexOf("/");
                HeaderText.Append(path.Substring(xidx + 1).ToUpper());
            }

            // The shown path's depth is compared with the root's, so every folder below the root
            // gets the back button.
            int clickedPathLength = path.Split('/').Length - 1;
            int currentPathLength = RootPath.Split('/').Length - 1;
            // Several items can share one child path, and this dictionary keeps that child to a
            // single folder button.
            var seen = new Dictionary<string, bool>();
            foreach (var item in items)
            {
                if (item.Path != path && item.Path.StartsWith(path) && item.Depth == clickedPathLength + 1 && seen.ContainsKey(item.Path) == false)
                {
                    // ControlsCount being 0 means nothing has been added yet, so the back button
                    // is placed once, at the first position.
                    if (ControlsCount == 0 && clickedPathLength != currentPathLength)
                    {
                        var backButton = new BackButton();
                        backButton.ButtonClicked += back_ButtonClicked;
                        this.AddControl(backButton);
                    }
                    var btn = new FolderButton() { Text = item.Name, Path = item.Path };
                    btn.ButtonClicked += folder_ButtonClick;
                    this.AddControl(btn);
                    seen[item.Path] = true;
                }
            }
            // The second pass puts the controls registered at exactly this path after all folder
            // buttons.
            foreach (var item in items)
            {
                if (item.Path == path)
                {
                    if (ControlsCount == 0 && clickedPathLength != currentPathLength)
                    {
                        var backButton = new BackButton();
                        backButton.ButtonClicked += back_ButtonClicked;
                        this.AddControl(backButton);
                    }
                    this.AddControl(item.Control);
                }
            }

        }

        /// <summary>
        /// The popup is re-laid out every frame. Its size comes from fixed 85 by 75 cells scaled
        /// for DPI, not from the constructor's item size. For example, 7 controls in 3 columns give
        /// Ceiling(7/3) = 3 rows, 3w wide by 3h high. Tag must be a UIControl, or the cast yields
        /// null and TransformedBounds throws.
        /// </summary>
        public override void Update(float p)
        {
            flowLayoutControl.VerticalFlowDirection = FlowLayoutVerticalDirection.Down;
            flowLayoutControl.HorizontalFlowDirection = FlowLayoutHorizontalDirection.Right;
            int w = UIUtils.ScaleForCurrentDPI(85);
            int h = UIUtils.ScaleForCurrentDPI(75);
            Margin m = new Margin((UIUtils.ScaleForCurrentDPI(4)));
            int totalWidth = w * ColumnsCount;
            int count = (int)Math.Ceiling((float)ControlsCount / (float)ColumnsCount);
            int totalHeight = h * count;
            var ownerRect = (Tag as UIControl).TransformedBounds;

            if (PopoutAlignment == PopoutAlignmentType.Bottom)
            {
               // Placed below the owner, moved left by the margin and down by the 25-pixel header
               // strip.
               Bounds = new Microsoft.Xna.Framework.Rectangle((int)(ownerRect.X - m.Right), (int)(ownerRect.Bottom + m.Top) + UIUtils.ScaleForCurrentDPI(25), totalWidth, totalHeight);
            }
            else if (PopoutAlignment == PopoutAlignmentType.Right)
            {
                double popoutOriginY = (Tag as UIControl).TransformedBounds.Y - m.Bottom;
                // The popup is moved up so that its bottom does not pass MaxBounds.Bottom. For
                // example, with an origin of 500, a height of 300 and a MaxBounds.Bottom of 700,
                // the excess of 100 gives an origin of 400.
                if (popoutOriginY + totalHeight > MaxBounds.Bottom)
                {
                    popoutOriginY -= popoutOriginY + totalHeight - MaxBounds.Bottom;
                }

                Bounds = new Rectangle(MaxBounds.Left, (int)popoutOriginY, totalWidth, totalHeight);
            }
            else
			{
                double popoutOriginY = (Tag as UIControl).TransformedBounds.Y - m.Bottom;
                if (popoutOriginY + totalHeight > MaxBounds.Bottom)
                {
                    popoutOriginY -= popoutOriginY + totalHeight - MaxBounds.Bottom;
                }

                // Left, and Top, which has no case of its own, align the popup's right edge with
                // MaxBounds.Right.
                Bounds = new Rectangle(MaxBounds.Right - totalWidth, (int)popoutOriginY, totalWidth, totalHeight);
            }
            
            // A JogControl owner gets the popup's left X and its own vertical centre as the popup
            // origin.
            if (Tag is JogControl)
            {
                (Tag as JogControl).PopupOrigin = new Vector2(this.Bounds.X, (Tag as UIControl).TransformedBounds.Center.Y);
            }

            base.Update(p);
         }
    }
}
