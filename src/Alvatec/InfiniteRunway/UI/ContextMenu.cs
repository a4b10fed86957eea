/*
 * A ListBox-based popup menu that draws its string items as single lines of text and hides itself
 * when the modal dialog changes. Open clears the selection, places and shows the list, then
 * selects the first row.
 */
using System;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway.UI
{
    public class ContextMenu : ListBox
    {
        int imageGlyphFont;
        int iconFont;

        public event EventHandler MenuItemClicked;

        public ContextMenu() {
            imageGlyphFont = 2;
            iconFont = 3;

            // Close context menu when modal dialog is brought up.
            UIManager.ModalDialogChanged += UIManager_ModalDialogChanged;
        }

        public override void Dispose()
        {
            // Unsubscribing here means the handler no longer runs for a disposed menu.
            UIManager.ModalDialogChanged -= UIManager_ModalDialogChanged;

            base.Dispose();
        }

        void UIManager_ModalDialogChanged(object sender, EventArgs e)
        {
            Close();
        }

        private void Close()
        {
            this.Visible = false;
        }

        protected override void RenderItem(RenderingContext context, int yIndex, object item, Rectangle bounds, Color foregroundColor)
        {
            // Items that are not strings draw nothing.
            string text = item as string;
            
            if(text == null)
            {
                return;
            }

            Color renderColor = foregroundColor;

            // The selected row is drawn in pure white and the others in light grey (200, 200,
            // 200); the passed foreground color is not used.
            if(this.SelectedIndex == yIndex)
                renderColor = new Color(255, 255, 255, 255);
            else
                renderColor = new Color(200, 200, 200, 255);

            // The text starts 17 pixels from the row's left edge and is centered vertically.
            context.DrawText(RenderingContext.Instance.SecondaryFont, text, new Vector2(bounds.X + 17, bounds.Y + bounds.Height / 2), renderColor, HorizontalAlignment.Left, VerticalAlignment.Center);
        }
        
        public void Open(Vector2 position, int width)
        {
            // Setting -1 before showing and 0 after means the menu always opens with its first row
            // selected.
            this.SelectedIndex = -1;

            this.Position = position;
            this.Width = width;
            this.Visible = true;

            this.SelectedIndex = 0;
        }

        public void Open(Vector2 position)
        {
            // The default width is 300.
            Open(position, 300);
        }

        private void ContextMenu_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(this.SelectedIndex == -1)
            {
                this.Visible = false;
            }
            else
            {
                if(MenuItemClicked != null)
                    MenuItemClicked(this, EventArgs.Empty);
            }

        }

        public override void Render(RenderingContext context)
        {
            // Draws nothing itself and does not call base.Render.
            return;
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();


        }
    }
}
