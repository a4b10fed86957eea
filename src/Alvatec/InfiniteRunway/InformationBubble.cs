/*
 * Shows centred text in a child TextBlock drawn over a background canvas. The constructor adds the
 * text block, applies the font settings and subscribes to the core Paused event. Every pause
 * reapplies those settings, and Dispose removes the subscription. BackgroundCanvas has to be set
 * before the first Render, which draws it before the children.
 */
using System;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    #region InfoBubble
    public class InformationBubble : ContainerControl
    {
        private Canvas _background;
        public TextBlock Textblock;
        private UIManager parentUIManager;

        public string Text
        {
            set { Textblock.Text = value; }
        }

        public Canvas BackgroundCanvas
        {
            set
            {
                _background = value;
            }
        }

        public Color TextColor
        {
            set
            {
                Textblock.Foreground = value;
            }
        }

        public HorizontalAlignment TextAlignment
        {
            set
            {
                Textblock.HorizontalAlignment = value;
                
            }
        }

        public VerticalAlignment VerticalAlignment
        {
            set
            {
                Textblock.VerticalAlignment = value;
            }
        }

        /// <summary>
        /// Runs on every pause as well as in the constructor, so a VerticalAlignment set through
        /// the property is reset to Center after a pause.
        /// </summary>
        public override void UpdateFont()
        {
            Textblock.Font = PageBase.InfiniteRunway.Instance.Scaled13NormalFont;
            Textblock.TrimmingLength = 60;
            Textblock.VerticalAlignment = VerticalAlignment.Center;
            Textblock.ForceBold = true;
        }

        private void InfiniteRunwayPaused(object sender, EventArgs e)
        {
            UpdateFont();
        }

        public InformationBubble(Rectangle bounds, string text)
        {
            // Dispose removes this with a newly created EventHandler; delegate equality compares
            // the target and method, so the new delegate matches this one.
            Core.InfiniteRunwayCore.Instance.Paused += new EventHandler(InfiniteRunwayPaused);

            Bounds = bounds;
            Textblock = new TextBlock();
            base.AddChild(Textblock);

            UpdateFont();
            Textblock.HorizontalAlignment = HorizontalAlignment.Center;
            Textblock.VerticalAlignment = VerticalAlignment.Center;
            Textblock.Text = text;

            IsHitTestVisible = true;
        }

        public override void Render(RenderingContext context)
        {
            // The background is drawn first so the text block drawn by base.Render appears on top;
            // a null background throws NullReferenceException here.
            _background.Render(context);

            base.Render(context);
        }

        public override void Dispose()
        {
            Core.InfiniteRunwayCore.Instance.Paused -= new EventHandler(InfiniteRunwayPaused);
            base.Dispose();
        }

        internal void AutoHide(float p)
        {
            // Values outside 0 to 1 throw ArgumentException; 0 and 1 themselves are accepted.
            if (p < 0 || p > 1)
                throw new ArgumentException("The percent must be between 0 and 1.", "p");
        }

        private void UpdateBackgroundCanvasBackground()
        {
        }
    }
    #endregion
}
