/*
 * A button that toggles Checked on each click and keeps it in step with a binding in both
 * directions. When checked it draws a filled box, and when not an outlined box, under the Button
 * caption. A click sets the state first, then raises ButtonClicked through the base, then plays a
 * click sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class CheckBox : Button
    {
        private string checkedGlyph;
        private string uncheckedGlyph;
        bool useSameGlyph;

        protected override void OnButtonClicked()
        {
            // The state is toggled and pushed to the binding before the base raises ButtonClicked,
            // so handlers see the new value.
            UpdateBindingState (!Checked);
            if (Checked) {
                // Clearing fingerDown makes a freshly checked box draw in normal rather than
                // pressed colours.
                fingerDown = false;
            }
            base.OnButtonClicked();
			ThemeManager.Shared.Sound.Play ("ButtonClick_Checkbox");
        }

        public string CheckedGlyph
        {
            set
            {
                checkedGlyph = value;
            }
        }

        public string UncheckedGlyph
        {
            set
            {
                uncheckedGlyph = value;
            }
        }

        public bool UseSameGlyph
        {
            set
            {
                useSameGlyph = value;
            }
        }

		/// <summary>
		/// Has the same name as Button's public field, so inside CheckBox this private one is used,
		/// and SetNewCheckboxStyle writes it.
		/// </summary>
		Color DisabledForegroundColor = Color.Black;
        public void SetNewCheckboxStyle()
        {
            UseSameGlyph = true;
            var theme = ThemeManager.Shared.Theme;
            BackgroundColor = theme.ControlActiveForegroundColor;
            ForegroundColor = theme.ControlBackgroundColor;
			CheckedForegroundColor = theme.ControlActiveForegroundColor;
			DisabledForegroundColor = theme.ControlBackgroundColor;
        }
       
        public CheckBox()
            : base()
        {
			ShowOutline=false;
			ShowBackground=false;
        }
       
		public override void Render(RenderingContext context)
        {
			// A disabled checkbox draws nothing, not even its caption.
			if (!Enabled)
            {
				return;
			}

			var theme = ThemeManager.Shared.Theme;
            var bounds = new Rectangle(0, 0, theme.NormalizeLength(Width), theme.NormalizeLength(Height));
            context.PushClip(new Rectangle(Bounds.Location, bounds.Size));
            // The box goes under the caption, so a checked (filled) box keeps it readable.
            context.PushTranslation(Bounds.X, Bounds.Y);
            DrawCheckbox(context, ref bounds);
            context.Pop();
            RenderControl(context);
			context.Pop();
		}

        private void RenderControl(RenderingContext context)
        {
            // The display is refreshed from the bound value on every frame, before the base
            // drawing.
            RefreshFromBoundValue();

			base.Render(context);
			return;
        }

		public virtual void DrawCheckbox(RenderingContext context, ref Rectangle bounds)
        {
			if (Checked) {
				context.DrawRectangle (bounds, BackgroundColor, Color.Transparent, 0, Theme.CornerRadius);
			}
			else  {
				context.DrawRectangle (bounds, Color.Transparent, ForegroundColor, Theme.BorderThickness, Theme.CornerRadius);
			}
		}
        #region IBindable Implementation

        protected override void UpdateControlStateFromBinding()
        {
            if (Binding != null)
            {
                var value = Binding.GetValue();
                // The bound value has to be a bool; anything else, null included, throws on the
                // cast.
                Checked = (bool)value;
            }
        }

        private void UpdateBindingState(bool state)
        {
            Checked = state;

            if (Binding != null)
            {
                Binding.SetValue(Checked);
            }
        }

        #endregion
    }

}
