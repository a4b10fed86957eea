using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public enum Orientation { Horizontal, Vertical }

    /// <summary>
    /// A page built in code: its content (Control) and below it (Orientation.Vertical) or beside
    /// it a footer strip, in the page's root grid; the button styles its controls take.
    /// </summary>
    public partial class PageBase
    {
        public class PageFooter
        {
            readonly PageBase page;
            UIControl control;

            internal PageFooter(PageBase page)
            {
                this.page = page;
            }

            public UIControl Control
            {
                get { return control; }
                set { control = value; page.AddContent(value, 1); }
            }

            /// <summary>
            /// The footer spans the page's width, so it sits centred whichever this is.
            /// </summary>
            public HorizontalAlignment ControlHAlignment { get; set; }
        }

        protected static Style GenericButtonStyle { get; } = new Style();
        protected static Style ImageButtonStyle { get; } = new Style();
        protected static Style SelectButtonStyle { get; } = new Style();

        private UIControl control;
        private PageFooter footer;

        public Orientation Orientation { get; set; }

        public HorizontalAlignment ControlHAlignment { get { return Root.HorizontalAlignment; } set { Root.HorizontalAlignment = value; } }

        public VerticalAlignment ControlVAlignment { get { return Root.VerticalAlignment; } set { Root.VerticalAlignment = value; } }

        public UIControl Control
        {
            get { return control; }
            set { control = value; AddContent(value, 0); }
        }

        public PageFooter Footer
        {
            get { return footer ?? (footer = new PageFooter(this)); }
        }

        private Grid Root
        {
            get
            {
                if (resizeGrid == null)
                    InitializeResizeGrid();
                return resizeGrid;
            }
        }

        /// <summary>
        /// The content takes the first cell and the rest of the page; the footer the second cell,
        /// 60 high (or wide).
        /// </summary>
        private void AddContent(UIControl content, int cell)
        {
            var sizes = new double[] { -1, UIUtils.ScaleForCurrentDPI(60) };
            Root.Layout = null;
            if (Orientation == Orientation.Vertical)
            {
                Root.RowSizes = sizes;
                Root.AddChild(0, cell, content);
            }
            else
            {
                Root.ColumnSizes = sizes;
                Root.AddChild(cell, 0, content);
            }
        }

        protected virtual void OnBackClicked()
        {
            WindowContainer.Instance.GoBack();
        }

        /// <summary>
        /// The pages' texts by key, from the app's resources; a key without one shows as itself.
        /// </summary>
        public class Localizer
        {
            public static Localizer Instance { get; } = new Localizer();

            public string GetString(string key)
            {
                return Resources.AppResources.ResourceManager.GetString(key) ?? key;
            }
        }

        /// <summary>
        /// The running app as pages reach it: its assets, its page stack, its links and its click.
        /// </summary>
        public class InfiniteRunway
        {
            public static InfiniteRunway Instance { get; } = new InfiniteRunway();

            public AssetManager ContentManager => AssetManager.Manager;

            public WindowContainer UIManager => WindowContainer.Instance;

            public ApgCodeService ApgCode { get; } = new ApgCodeService();

            /// <summary>
            /// A desktop may keep its files.
            /// </summary>
            public bool DeviceStoragePerissionGranted => true;

            public Color RedColor => new Color(204, 44, 30);

            public Color GrayColor => Theme.SecondaryButtonColor;

            public int Scaled13SmallFont => UIUtils.GetFontForCurrentDpi("SegoeWP", 13);

            public int Scaled13NormalFont => UIUtils.GetFontForCurrentDpi("SegoeWP", 13);

            public int Scaled17NormalFont => UIUtils.GetFontForCurrentDpi("SegoeWP", 17);

            public int Scaled19NormalFont => UIUtils.GetFontForCurrentDpi("SegoeWP", 19);

            public int Scaled23NormalFont => UIUtils.GetFontForCurrentDpi("SegoeWP", 23);

            public Rectangle ScreenBounds => new Rectangle(0, 0, PlatformManager.ScreenWidth, PlatformManager.ScreenHeight);

            public GraphicsDevice GraphicsDevice => InfiniteRunwayGame.Instance.GraphicsDevice;

            public RenderingContext RenderingContext => InfiniteRunwayGame.Instance.RenderingContext;

            /// <summary>
            /// The textures the pages keep on screen; a page drops one it lets go.
            /// </summary>
            public List<Texture2D> DisplayList { get; } = new List<Texture2D>();

            public Utils.InAppPurchaseManager IAPManager => Core.InfiniteRunwayCore.Instance.InAppPurchaseManager;

            /// <summary>
            /// The installed aircraft (none before the catalogue is read), and the one the
            /// situation flies.
            /// </summary>
            public List<AircraftDataModel> Airplanes => AircraftManager.AircraftDataModels ?? new List<AircraftDataModel>();

            public AircraftDataModel CurrentAircraft => Core.InfiniteRunwayCore.Instance.RunSituation.CurrentPlane;

            public void DispatchOnMainThread(Action action)
            {
                InfiniteRunwayGame.Instance.RunOnMainThread(action);
            }

            public void PlayClick()
            {
                ThemeManager.Shared.Sound.Play("Click");
            }

            /// <summary>
            /// The desktop keeps no privacy consent, so there is none to reset.
            /// </summary>
            public void ResetPrivacyPolicy()
            {
            }
        }
    }
}
