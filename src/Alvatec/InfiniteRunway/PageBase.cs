using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Base for all pages: owns the root grid the page's layout is loaded into, plus size and
    /// navigation hooks.
    /// </summary>
    [Preserve( AllMembers = true)]
    public partial class PageBase
    {
        protected static Texture2D MainBackgroundImage;

        protected Grid resizeGrid;
        private Texture2D backgroundImage;
        private bool showBackground;
        private bool visible;
        private bool overrideBackButtonBehaviour;
        private UIManager uiManager;
        private int width, height;

        public Texture2D BackgroundImage { get { return backgroundImage; } set { backgroundImage = value; } }
        public Rectangle Bounds { get { return resizeGrid.Bounds; } set { resizeGrid.Bounds = value; } }
        public bool Visible { get { return resizeGrid.IsVisible; } set { resizeGrid.Visibility = value; } }
        public bool ShowBackground { get { return showBackground; } set { showBackground = value; } }
        public bool OverrideBackButtonBehaviour { get { return overrideBackButtonBehaviour; } set { overrideBackButtonBehaviour = value; } }
        public UIManager UIManager { get { return uiManager; } set { uiManager = value; } }
        public bool BlurBackground { get; set; }
        public bool AllowsModalInteraction { get; set; }

        /// <summary>
        /// The page's top controls: the children of its root grid, made on first use.
        /// </summary>
        protected List<UIControl> Controls => Root.Children;
        public Vector2 AdPosition { get; set; }

        static PageBase()
        {
        }

        public PageBase()
        {
        }

        /// <summary>
        /// Creates an empty docked grid filling the screen, used by pages that build their UI in
        /// code instead of loading XAML.
        /// </summary>
        protected void InitializeResizeGrid()
        {
            resizeGrid = new Grid();

            resizeGrid.Layout = new DockLayout();
            resizeGrid.Bounds = new Rectangle(0, 0, Alvatec.InfiniteRunway.PlatformManager.ScreenWidth, Alvatec.InfiniteRunway.PlatformManager.ScreenHeight);

            Resize(Alvatec.InfiniteRunway.PlatformManager.ScreenWidth, Alvatec.InfiniteRunway.PlatformManager.ScreenHeight);

            showBackground = false;
            visible = true;
            uiManager = new UIManager() { Children = new List<UIControl>() { resizeGrid } };
        }

        /// <summary>
        /// One frame: the page's controls take this frame's touches, then the page updates.
        /// </summary>
        public void Update(float dt)
        {
            if (uiManager != null)
                uiManager.Update(dt, width, height);
            Udpate(dt);
        }

        public virtual void Udpate(float dt)
        {
        }

        public void AlignPageToWindow()
        {
            Resize(Alvatec.InfiniteRunway.PlatformManager.ScreenWidth, Alvatec.InfiniteRunway.PlatformManager.ScreenHeight);
            SizeResizeGrid(true);
        }

        public virtual void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Layout errors are written to the debug output and not passed on, so one bad layout does
        /// not stop the frame.
        /// </summary>
        public void SizeResizeGrid(bool measure)
        {
            if (resizeGrid != null)
            {
                try
                {
                    resizeGrid.Bounds = new Rectangle(0, 0, width, height);
                    if (measure)
                        resizeGrid.UpdateLayout();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine("Error: {0}", e.ToString());
                }
            }
        }

        public virtual void Render(RenderingContext context)
        {
            RenderBackground(context);
        }

        protected virtual void RenderBackground(RenderingContext context)
        {
            // The manager's roots are the page's grid and the dialogs shown over it.
            if (uiManager != null)
                uiManager.Render(context);
            else if (resizeGrid != null)
                resizeGrid.Render(context);
        }

        /// <summary>
        /// The handler is removed and added again so returning to a page several times does not
        /// register it more than once.
        /// </summary>
        public virtual void OnNavigatedTo()
        {
            if (resizeGrid == null)
                return;
            var backButton = resizeGrid.Get<OverlayButton>("BackButton");
            if (backButton != null)
            {
                backButton.ButtonClicked -= backButtonClicked;
                backButton.ButtonClicked += backButtonClicked;
            }
        }

        private void backButtonClicked(object sender, EventArgs e)
        {
            uiManager.PopCurrentPage();
        }

        public virtual void OnNavigatedFrom(PageBase nextPage)
        {
            OnNavigatedFrom();
        }

        public virtual void OnNavigatedFrom()
        {
        }

        public virtual void Destroy()
        {
        }

        /// <summary>
        /// The platform's back key was pressed: it goes back a page, as a device's back button
        /// does, unless the page keeps the back button (OverrideBackButtonBehaviour) or is the
        /// first; a page with a back action of its own takes it. A dialog shown over the page
        /// (ShowDialog) is closed first, as its own Close does.
        /// </summary>
        public virtual void OnBackKeyPressed()
        {
            if (Alvatec.InfiniteRunway.UIManager.ModalControl != null)
            {
                Alvatec.InfiniteRunway.UIManager.ModalControl.IsVisible = false;
                uiManager.ResetModal();
            }
            else if (!OverrideBackButtonBehaviour && WindowContainer.Instance.Pages.Count > 1)
                WindowContainer.Instance.GoBack();
        }

        /// <summary>
        /// The network connection dropped; a page that shows live data reacts.
        /// </summary>
        public virtual void OnNetworkDropped()
        {
        }

        /// <summary>
        /// Replaces resizeGrid with the loaded layout and sizes it to the screen.
        /// </summary>
        protected void LoadFromXaml(string path)
        {
            resizeGrid = LayoutReader.Read(path);
            uiManager = new UIManager() { Children = new List<UIControl>() { resizeGrid } };
            Resize(Alvatec.InfiniteRunway.PlatformManager.ScreenWidth, Alvatec.InfiniteRunway.PlatformManager.ScreenHeight);
        }
    }
}
