/*
 * Handles touch input for a button and draws it. Finger press, move and release events become a
 * ButtonClicked event, and the button draws a themed background, an optional image and icon,
 * centred text lines and a loading spinner. The input handlers set the pending-press flag and
 * fingerDown. Update runs flashing, the long-press check and the spinner once per frame, and the
 * render methods read that shared state to pick colours. UpdateFont derives FontSize and
 * BoundFontSize from the text, glyph settings and alignment; the constructor calls it, but setters
 * such as Text do not. Dispose releases the textures passed in as image or icon.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class Button : BindableUIControl
    {
        /// <summary>
        /// Optional callback that Render invokes after the base control has drawn and before the
        /// button draws itself, so anything it draws ends up under the button's background.
        /// </summary>
        public Action<Button, RenderingContext> Rendering;

        private string text;

        /// <summary>
        /// Raised by OnButtonClicked with null event args, either when a press that is still
        /// pending is released or when a long press triggers.
        /// </summary>
        public event EventHandler ButtonClicked;

        /// <summary>
        /// When flashing is enabled, OnFingerPressed overwrites this with PressedBackgroundColor
        /// and saves the old value in backupBackgroundColor.
        /// </summary>
        public Color BackgroundColor = new Color(0, 105, 205);
        public Color PressedBackgroundColor = new Color(16, 77, 126);

        public Color ForegroundColor = Color.White;
        public Color PressedForegroundColor = Color.White;
        public Color DisabledForegroundColor = Color.Black;
        public Color CheckedForegroundColor = new Color(0, 130, 254);

        public string Text {
            get { return text; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { text = value; }
        }

        /// <summary>
        /// Reads as the text block; a string replaces the image and a Texture2D clears the text. Any other type,
        /// including null, leaves both unchanged.
        /// </summary>
        public object Content {
            get { return TextBlock; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                if (value is string)
                {
                    text = (string)value;
                    _image = null;
                }
                else if (value is Texture2D)
                {
                    text = string.Empty;
                    _image = (Texture2D)value;
                }
            }
        }
        /// <summary>
        /// When true, Update advances the spinner and Render draws it over the whole button bounds.
        /// </summary>
        bool showLoadingSpinner;
        Spinner loadingSpinner;

        public Button() : base()
        {
			showLoadingSpinner = false;
            loadingSpinner = new Spinner();
            UpdateFont();
        }

        public bool ShowLoadingSpinner
        {
            get { return showLoadingSpinner; }
            set { showLoadingSpinner = value; }
        }

		/// <summary>
		/// Hides the image and shows the spinner; ClearLoadingState flips both flags back.
		/// </summary>
		public void SetLoadingState()
		{
			_showImage = false;
			showLoadingSpinner = true;
		}

        public void ClearLoadingState()
        {
            _showImage = true;
            showLoadingSpinner = false;
        }

        /// <summary>
        /// While true, RenderImage and RenderBackground draw nothing and Dispose leaves _image
        /// alone; assigning a non-null Image, or a click that has subscribers, clears it.
        /// </summary>
        protected bool isUsingDefaultImage;
        protected Texture2D _image;

		/// <summary>
		/// Null is ignored, so this setter can't remove an image; setting Content to a string does.
		/// </summary>
		public Texture2D Image
        {
			set
			{
				if (value != null)
				{
					_image = value;
					isUsingDefaultImage = false;
				}
			}
        }


		protected Texture2D _icon;

        /// <summary>
        /// Null is ignored here too, so an icon, once set, stays until Dispose.
        /// </summary>
        public Texture2D Icon
        {
            set {
                if (value != null)
                {
                    _icon = value;
                }
            }
        }

		/// <summary>
		/// Left, Right and Top put the icon on that edge; every other Dock value puts it at the
		/// bottom, centred horizontally.
		/// </summary>
		protected Dock _iconAlignment;
        public Dock IconAlignment
        {
            set { _iconAlignment = value; }
        }

		protected int _iconPadding;
        public int IconPadding
        {
            set { _iconPadding = value; }
        }

		/// <summary>
		/// Icon size in theme units, converted with NormalizeLength at draw time; a zero here gives
		/// a zero-sized icon rectangle.
		/// </summary>
		protected int _iconWidth;
		protected int _iconHeight;

		bool enableFlashing;
		/// <summary>
		/// Time accumulated while flashing is on, which Update keeps in the range 0 to just under
		/// 660.
		/// </summary>
		float flashingTimer;
		/// <summary>
		/// Background saved when a flashing press begins; null means nothing is saved.
		/// </summary>
		Color? backupBackgroundColor;

		bool longPressEnabled;
		/// <summary>
		/// Turning flashing on restarts the cycle and drops any saved background; turning it off
		/// leaves the colours as they are.
		/// </summary>
		public bool EnableFlashing
		{
			set { 
			   enableFlashing = value;
				if (enableFlashing == true)
				{
					flashingTimer = 0;
					backupBackgroundColor = null;
				}
			}
		}

		public bool EnableLongPress
		{
			set { longPressEnabled = value; }
		}

		int longPressTimeout;
		public int LongPressTimeout
		{
            set { longPressTimeout = value; }
		}

		int fingerDownID;
		int movedDistance;
		/// <summary>
		/// True between an enabled press and its release; RenderButton and RenderImage use it to
		/// pick the pressed colours and pressedImage, and CheckBox clears it on check.
		/// </summary>
		protected bool fingerDown;

		bool isProUpgradeButton;
		public bool IsProUpgradeButton
        {
            set { isProUpgradeButton = value; }
        }


		protected override void CheckLongPress()
		{
			// The flag is read before the base check so that the click below fires only on the
			// tick where the base sets it.
			bool wasLongPressed = longPressCalled;
			base.CheckLongPress();

			// A long press also counts as a click, once, and flashing ends first so the click
			// sees the normal background; the release after it is no second click.
			if(longPressEnabled && !wasLongPressed && longPressCalled) {
                EndFlashing();
				OnButtonClicked();
				_hasOutstandingMoveEvents = false;
			}
		}

        /// <summary>
        /// Flashing start, the long-press check and the spinner advance all run before the
        /// zero-font early return; the flashing timer runs after it.
        /// </summary>
        public override void Update(float dt)
        {
 			base.Update(dt);
 			var theme = ThemeManager.Shared.Theme;

            if (_hasOutstandingMoveEvents)
            {
				// While a press is pending, flashing begins once.
				if (ShouldBeginFlashing())
				{
					BeginFlashing();
				}
            }

			CheckLongPress();

            if (showLoadingSpinner)
            {
                loadingSpinner.Update(dt);
            }

			// A FontSize of zero collapses the button to an empty rectangle at the origin and
			// skips the flashing timer for this frame.
			if(FontSize == 0 ) {
				X = 0;
				Y = 0;
				Width = 0;
				Height = 0;

				return;
			}

			if (enableFlashing)
			{
				flashingTimer += dt;
				// Wraps the timer into one 660-unit cycle in dt's units, and the loop also copes
				// with a dt that spans several cycles; for example 650 + 20 = 670 becomes 10.
				while (flashingTimer >= 660)
				{
					flashingTimer -= 660;
				}
			}
			else
			{
				// With flashing off the timer is held at zero, so the next enable starts at the
				// beginning of the cycle.
				flashingTimer = 0;
			}
		}

        /// <summary>
        /// When set, moves never reach the base handler, and leaving the bounds only cancels the
        /// pending click.
        /// </summary>
        bool disableInputCapture;
        public bool DisableInputCapture
        {
            set { disableInputCapture = value; }
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            if (!disableInputCapture)
            {
                base.OnFingerMoved(e);
            }
            else
            {
                var buttonBounds = Bounds;

                // Touch positions are in the same screen pixels as the bounds.
                if (!buttonBounds.Contains(e.Position))
                {
                    _hasOutstandingMoveEvents = false;
                }
            }

            // Moves, releases and clicks all resync the display with the bound value when
            // ShowBoundValue is on.
            if(showBoundValue)
            {
                RefreshFromBoundValue();
            }
        }


        /// <summary>
        /// A disabled button drops the press before the base handler sees it, so no click can
        /// follow from it.
        /// </summary>
        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
			if (!Enabled)
            {
                return;
            }

            System.Diagnostics.Debug.WriteLine("Button.OnFingerPressed");

            base.OnFingerPressed(e);
			// Marks a click as pending; moving out of bounds or a long press clears it, and
			// release fires the click only if it is still set.
			_hasOutstandingMoveEvents = true;
			fingerDown = true;
			if (enableFlashing)
			{
				flashingTimer = 0;
				backupBackgroundColor = BackgroundColor;
				BackgroundColor = PressedBackgroundColor;
			}

        }

        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            // The click is decided before the base handler sees the release, and the flag is
            // cleared either way.
            if (_hasOutstandingMoveEvents)
            {
                OnButtonClicked();
            }
            _hasOutstandingMoveEvents = false;

            base.OnFingerReleased(e);
			fingerDown = false;
			EndFlashing();

            if(showBoundValue)
            {
                RefreshFromBoundValue();
            }
        }

        /// <summary>
        /// Subclasses override this to add behaviour around the click; CheckBox toggles its state
        /// before calling it.
        /// </summary>
        protected virtual void OnButtonClicked()
        {
            if (ButtonClicked != null)
            {
                // A click drops the default-image state, and so makes the background and image
                // start drawing, only when someone is subscribed.
                isUsingDefaultImage = false;
                ButtonClicked(this, null);
            }

            if(showBoundValue)
            {
                RefreshFromBoundValue();
            }
        }

		public override void Render(RenderingContext context)
		{
			base.Render(context);
            if (Rendering != null)
            {
                Rendering(this, context);
            }
			var theme = ThemeManager.Shared.Theme;
            // Width and Height are in theme units; NormalizeLength turns them into pixels for a
            // rectangle anchored at the origin.
            var localBounds = new Rectangle(0, 0, theme.NormalizeLength (Width), theme.NormalizeLength (Height));

            // RenderButton draws relative to the button's top-left corner; the spinner below is
            // drawn after the Pop, untranslated, at Bounds.
            context.PushTranslation(Bounds.X, Bounds.Y);
            RenderButton(context, ref localBounds);
            context.Pop();

            if (showLoadingSpinner)
            {
                loadingSpinner.Bounds = Bounds;
                loadingSpinner.Render(context);
            }
		}

		/// <summary>
		/// Picks colours by state. A disabled button changes only its foreground. A held press on a
		/// checked button blends a lighter background, and on an unchecked button uses the pressed
		/// colours.
		/// </summary>
		protected void RenderButton(RenderingContext context, ref Rectangle localBounds)
		{
            var background = BackgroundColor;
            var foreground = ForegroundColor;
            var theme = ThemeManager.Shared.Theme;

            if (!Enabled)
            {
                foreground = DisabledForegroundColor;
            }
            else
            {            
                if (fingerDown)
                {
                    if (Checked)
                    {
                        foreground = CheckedForegroundColor;
                        // The default background (0, 105, 205) first moves 40% toward white,
                        // giving (102, 165, 225); the result is then 60% that colour and 40% the
                        // theme's control foreground.
                        background = Color.Lerp(theme.ControlForegroundColor, Color.Lerp(BackgroundColor, Color.White, 0.4f), 0.6f);
                    }
                    else
                    {
                        background = PressedBackgroundColor;
                        foreground = PressedForegroundColor;
                    }
                }
            }

            // Background, image and icon are clipped to the button's size; the clip is popped
            // before the text, so captions are not clipped.
            context.PushClip(new Rectangle(Bounds.Location, localBounds.Size));
			RenderBackground(context, ref localBounds, ref background);

			if (_image != null)
            {
                RenderImage(context);
            }

			if (_icon != null)
			{
                var iconPadding = theme.NormalizeLength(_iconPadding);
                var iconWidth = theme.NormalizeLength(_iconWidth);
                var iconHeight = theme.NormalizeLength(_iconHeight);
				Rectangle iconBounds;
				switch (_iconAlignment)
				{
					case Dock.Left:
						// Vertically centred at the left padding; for example, height 40 and icon
						// height 16 give y = 20 - 8 = 12.
						iconBounds = new Rectangle(iconPadding, localBounds.Height / 2 - iconHeight / 2, iconWidth,iconHeight);
						break;
					case Dock.Right:
						// Inset from the right edge by the padding: width 100, icon 16 and padding
						// 8 give x = 76.
						iconBounds = new Rectangle(localBounds.Width - iconWidth - iconPadding, localBounds.Height / 2 - iconHeight / 2, iconWidth,iconHeight);
						break;
					case Dock.Top:
						iconBounds = new Rectangle(localBounds.Width / 2 - iconWidth / 2, iconPadding, iconWidth,iconHeight);
						break;
					default:
						iconBounds = new Rectangle(localBounds.Width / 2 - iconWidth / 2, localBounds.Height - iconHeight - iconPadding, iconWidth,iconHeight);
						break;
				}
				// The icon is tinted with the state-dependent foreground, so it follows the
				// disabled, pressed and checked colours.
				context.DrawImage(_icon, iconBounds, foreground);
			}

			context.Pop();

			// Each entry of words is drawn as its own line, centred horizontally and stacked from
			// the top; a line of height 20 with LineSpacing 4 at index 2 starts at y = 48.
			if (words.Length > 0)
			{
				if (ShowOutline)
				{
					for (var s = 0; s < words.Length; ++s)
					{
					    var word = words[s];
						var textbounds = new Rectangle(0, 0, (int)word.Area.Width, (int)word.Area.Height);

						textbounds.X = localBounds.X + localBounds.Width / 2 - textbounds.Width / 2;
						textbounds.Y = localBounds.Y + s * (textbounds.Height + theme.LineSpacing);
						// The outline colour is black when disabled, otherwise the background
						// moved 80% of the way to white.
						DrawText(context, word, textbounds, null, foreground, !Enabled ? Color.Black : Color.Lerp(BackgroundColor, Color.White, 0.8f));
					}
				}
				else
				{
					for (var c = 0; c < words.Length; ++c)
					{
				       var word = words[c];
						var textbounds = new Rectangle(0, 0, (int)word.Area.Width, (int)word.Area.Height);

						textbounds.X = localBounds.X + localBounds.Width / 2 - textbounds.Width / 2;
						textbounds.Y = localBounds.Y + c * (textbounds.Height + theme.LineSpacing);
						if (_shadow)
						{
							// The shadow is the same text in black at 20% opacity, offset one
							// pixel right and down, and drawn first so the caption sits on top.
							context.PushOpacity(.2f);
							DrawText(context, word, new Rectangle(textbounds.X + 1, textbounds.Y + 1, textbounds.Width, textbounds.Height), null, Color.Black, null);
							context.Pop();
						}

						DrawText(context, word, textbounds, null, foreground, null);
					}
				}
			}
        }

        protected void RenderImage(RenderingContext context)
        {
            var messageWidth = _image.Bounds.Width;
            var messageHeight = _image.Bounds.Height;

            float sx = 1;
            float sy = 1;

            // A zero scale takes both factors from the image's own bounds divided by themselves,
            // so the image keeps its pixel size; any other value scales both axes by the same
            // amount.
            if (imageScale == 0)
            {
                var wscale = (float)messageWidth / _image.Bounds.Width;
                var hscale = (float)messageHeight / _image.Bounds.Height;
                sx = wscale;
                sy = hscale;
            }
            else
            {
                sx = sy = imageScale;
            }

            if (_showImage && !isUsingDefaultImage) {

				var imageSize = new Vector2 (_image.Width * sx, _image.Height * sy);
				// Centres the scaled image in a box the size of the unscaled image; for example,
				// 64x32 at scale 0.5 gives a 32x16 image at (16, 8).
				var position = new Vector2 (messageWidth, messageHeight) / 2 - (imageSize / 2);

                // While a finger is down, pressedImage replaces the normal image if one is set;
                // the white colour leaves the texture untinted.
                context.DrawImage(fingerDown && pressedImage != null ? pressedImage : _image, new Rectangle((int)position.X, (int)position.Y, (int)imageSize.X, (int)imageSize.Y),
					Color.White);
            } 
        }

        /// <summary>
        /// Draws a borderless fill only when ShowBackground is on and no default image is in use;
        /// the radius is RoundedCornerRadius when RoundedCorners is set, otherwise the theme's.
        /// </summary>
        protected virtual void RenderBackground(RenderingContext context, ref Rectangle localBounds, ref Color background)
        {
            if (showBackground) {
                if (!isUsingDefaultImage) {
                    context.DrawRectangle (localBounds, background, Color.Transparent, 0, RoundedCorners ? RoundedCornerRadius : Theme.CornerRadius);
                }
            }
        }

        public bool RoundedCorners { get; set; }
        public int RoundedCornerRadius { get; set; }

        public event EventHandler ValueChanged;

        bool _checked;
        public bool Checked {
            get { return _checked; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _checked = value; }
        }

        bool showOutline;
        public bool ShowOutline {
            get { return showOutline; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { showOutline = value; }
        }

        bool showBackground;
        public bool ShowBackground {
            get { return showBackground; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { showBackground = value; }
        }

        bool showBoundValue;
        public bool ShowBoundValue {
            get { return showBoundValue; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { showBoundValue = value; }
        }

		public int IconWidth
		{
			set { _iconWidth = value;}
		}

		public int IconHeight
		{
			set { _iconHeight = value;}
		}

		/// <summary>
		/// The button owns its textures: a non-default image and any icon are disposed and cleared
		/// here, so textures shared with other controls would be disposed with it.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			text = string.Empty;
			if(!isUsingDefaultImage && _image != null) {
				_image.Dispose();
				_image = null;
			}

			if(_icon != null) {
				_icon.Dispose();
				_icon = null;
			}
		}

        bool _shadow;
        public bool ShowShadow
        {
            get { return _shadow; }
            set { _shadow = value; }
        }

        bool _preserveAspectRation;
        public bool PreserveImageAspectRatio
        {
            set { _preserveAspectRation = value; }
        }

        float imageScale;
        public float ImageScale
        {
            set { imageScale = value; }
        }

		HorizontalAlignment textAlignment;
		public HorizontalAlignment TextAlignment
        {
			get { return textAlignment; }
			set { textAlignment=value; }
        }

		int _imageGlyphFont;
		public int ImageGlyphFont
		{
			get { return _imageGlyphFont; }
			private set { _imageGlyphFont = value; }
		}

		string _imageGlyphFontFamily;
		public string ImageGlyphFontFamily
		{
			set { _imageGlyphFontFamily =value; }
		}

		/// <summary>
		/// FontSize is copied only if a glyph font family is already set, so ImageGlyphFontFamily
		/// has to be assigned before this.
		/// </summary>
		float _imageGlyphFontSize;
		public float ImageGlyphFontSize
        {
            set {
				_imageGlyphFontSize = value;
				if(_imageGlyphFontFamily != null) {
					FontSize = _imageGlyphFontSize;
				}
            }
        }

		string _imageGlyph;
		public string ImageGlyph
        {
            set { _imageGlyph=value;}
        }

        #region IBindable Implementation
        /// <summary>
        /// Without a glyph font size, maxSize is the widest text line measured at Small; with one,
        /// maxSize is that size; with null Text it stays 0.
        /// </summary>
        public override void UpdateFont()
        {
            // Sets the button font to the appropriate font based on its font size
            var theme = ThemeManager.Shared.Theme;

            // for multiple lines, respect the longest
            int maxSize = 0;
            if (Text != null)
            {


                string[] lines = Text.Split('\n');
				if(_imageGlyphFontSize == 0)
				{
					FontSize = theme.NormalizeLength(Theme.TextSizes.Small);
					foreach (string line in lines)
					{
						var size = theme.MeasureWord(line, HorizontalAlignment.Center, VerticalAlignment.Middle, theme.NormalizeLength(true, 100));
						if (size.Width > maxSize)
						{
							maxSize = (int)size.Width;
						}
					}
				}
				else
				{
					maxSize = (int)_imageGlyphFontSize;
				}
            }

            if (_imageGlyphFontFamily == null)
            {
				if(_imageGlyph != null) {
					int int_result;
					if(int.TryParse(_imageGlyph, out int_result)) {
						// A numeric glyph is a character code: it is replaced by that character,
						// and the button is sized as a square from the measured icon.
						ImageGlyph = ((char)int_result).ToString();

						// This measurement sees the converted glyph, because the setter above has
						// already replaced _imageGlyph.
						var size = theme.MeasureIconWithAdditionalPadding(_imageGlyph, _imageGlyphFontSize, theme.NormalizeLength(85));
						Width = theme.RevertLength ((int)size.X);
						Height = Width;
					} else {
						BoundFontSize = Theme.TextSizes.Medium;
						FontSize = theme.NormalizeLength(BoundFontSize);
					}
				} else {
					// Left-aligned text stays at Small whatever its width.
					if(textAlignment == HorizontalAlignment.Left) {
						FontSize = theme.NormalizeLength(Theme.TextSizes.Small);
						BoundFontSize = Theme.TextSizes.Small;
					} else {
	                    BoundFontSize = Theme.TextSizes.Small;
	                    FontSize = theme.NormalizeLength(BoundFontSize);
	                    // Steps up while the widest line exceeds the font size; for example,
	                    // maxSize 90 with Small at 60 and Medium at 80 ends at Large.
	                    if (maxSize > FontSize)
	                    {
	                        BoundFontSize = Theme.TextSizes.Medium;
	                        FontSize = theme.NormalizeLength(BoundFontSize);
	                        if (maxSize > FontSize)
	                        {
	                            BoundFontSize = Theme.TextSizes.Large;
	                            FontSize = theme.NormalizeLength(BoundFontSize);
	                        }
	                    }
					}
                }
            }
            else
            {
                // With a glyph font family, FontSize has already been set by ImageGlyphFontSize,
                // and BoundFontSize is derived back from it in theme units.
                BoundFontSize = theme.RevertLength((int)FontSize);
            }
        }
        #endregion
    }
}
