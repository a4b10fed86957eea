/*
 * A bindable text control that wraps and draws a string inside its padded bounds, and lets the
 * user edit it either through a native edit dialog or in place with a keyboard-driven cursor.
 * Setters that affect layout, and the input handlers, set textDirty. Render re-wraps only on those
 * frames, then draws one line (with prefix and right-edge handling while editing) or stacks
 * several lines downward. textBuilder holds the live edit content and bounds the cursor, text is
 * the committed value, and sb/TextStringBuilder mirror it for the display pass. Update pulls a
 * bound value each frame and polls keys while focused in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Alvatec.Framework;
using Alvatec.Input;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class TextBlock : BindableUIControl
    {


        #region Events
        /// <summary>
        /// Both events start with an empty delegate, so they can be raised without checking for
        /// subscribers.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanging = delegate { };
        public event EventHandler<EventArgs> TextChanged = delegate { };
        #endregion

        #region Private Fields

        private HorizontalAlignment textAlignment;
        private TextWrapping textWrapping;
        private bool clipToBounds;
        private bool disableEllipsis;
        private string text = string.Empty;

        /// <summary>
        /// Scratch buffer that Render refills every frame with either the placeholder or the edit
        /// buffer's content; the wrap step reads its text.
        /// </summary>
        private StringBuilder stringBuilder;
        /// <summary>
        /// The Text setter points this at sb. Render appends to it, and the focused render hands
        /// its content to Game.SetEditTextContent.
        /// </summary>
        private StringBuilder TextStringBuilder;

        /// <summary>
        /// Inset subtracted from the local bounds when wrapping and passed to the DrawString calls.
        /// It is a plain field, so assigning it does not set textDirty.
        /// </summary>
        public Padding Padding;
        private bool renderWithPadding;
        #endregion

        public TextBlock NextTextBlock;

        #region edit box
        /// <summary>
        /// Live edit buffer. The cursor is clamped against its length, and Render shows its content
        /// unless the empty-buffer placeholder applies.
        /// </summary>
        private StringBuilder textBuilder;
        /// <summary>
        /// Copy of the last Text value. Clear appends it back after emptying the edit buffer.
        /// </summary>
        private string placeholchersText;
        /// <summary>
        /// Backing value for cursor, which keeps it within 0 to textBuilder.Length.
        /// </summary>
        private int _cursor;
        private int _oldFont;
        /// <summary>
        /// Array copy of the wrapped lines from the most recent Render. OnTap measures cursor
        /// positions against its first entry.
        /// </summary>
        private string[] line;
        private bool showPlaceHolderTextInEditBox;
        private string editPlaceholderText = string.Empty;
        private Color editPlaceholderColor;
        private bool showPlaceholderWhenEmpty;
        private string editBoxDialogTitle;
        private string prefix;
         bool showBackground;
         bool showOutline;
         bool forceEditableAlignment;
         Color backgroundColor;
         Color outlineColor;
        private bool _isEditable;
        protected bool pressed;
        /// <summary>
        /// Set by every change that affects layout or colour. Render wraps the text again only
        /// while this is true.
        /// </summary>
        private bool textDirty;
        /// <summary>
        /// Wrapped lines from the last dirty Render. They persist across frames until the next
        /// re-wrap.
        /// </summary>
        private List<string> lines;
        /// <summary>
        /// Tap x position relative to Container, recorded only by a tap that arrives while the
        /// block is unfocused. Later taps reuse the stored value.
        /// </summary>
        private int tappedX;
        /// <summary>
        /// Chosen in Render: the placeholder colour while the placeholder is shown, otherwise
        /// Foreground. It is passed to the left action button.
        /// </summary>
        private Color currentForegroundColor;
        private bool windowShown;
        /// <summary>
        /// Out value from WordWrap. OnTap adds it to each measured cursor x, and Render adds it to
        /// the letter count when placing the cursor.
        /// </summary>
        private int charOffset;
        private int visibleTextWidth;
        #endregion

        #region Properties
        /// <summary>
        /// Like the other layout setters here, assigns and marks the text dirty only on an actual
        /// change, so re-assigning the same value costs no re-wrap.
        /// </summary>
        public HorizontalAlignment TextAlignment
        {
            get { return textAlignment; }
            set
            {
                if (textAlignment != value)
                {
                    textAlignment = value;
                    textDirty = true;
                }
            }
        }

        public TextWrapping TextWrapping
        {
            set
            {
                if (textWrapping != value)
                {
                    textWrapping = value;
                    textDirty = true;
                }
            }
        }

        public bool ClipToBounds
        {
            set
            {
                if (clipToBounds != value)
                {
                    clipToBounds = value;
                    textDirty = true;
                }
            }
        }

        public bool DisableEllipsis
        {
            set
            {
                if (disableEllipsis != value)
                {
                    disableEllipsis = value;
                    textDirty = true;
                }
            }
        }

        public bool RenderWithPadding
        {
            set
            {
                if (renderWithPadding != value)
                {
                    renderWithPadding = value;
                    textDirty = true;
                }
            }
        }

        /// <summary>
        /// Resets the edit buffer to the last committed text. For a previous Text of "ABC" the
        /// buffer becomes "ABC" plus a line terminator, with the cursor at 0.
        /// </summary>
        public void Clear()
        {
            if(textBuilder != null)
                textBuilder.Clear();

            // AppendLine adds Environment.NewLine, so the restored buffer is one or two characters
            // longer than the text itself.
            if (placeholchersText != null && placeholchersText != "")
                textBuilder.AppendLine(placeholchersText);
            textDirty = true;
            cursor = 0;
        }
        /// <summary>
        /// Exposes the live edit buffer to callers. Replacing it through the private setter also
        /// marks the layout dirty.
        /// </summary>
        public StringBuilder TextBuilder
        {
            get
            {
                return textBuilder;
            }
            private set
            {
                textBuilder = value;
                textDirty = true;
            }
        }

        /// <summary>
        /// Completion handler: within the first oldValue.Length characters of the edit buffer,
        /// replaces occurrences of the display buffer's content with oldValue. It then raises
        /// TextChanging with those two values and marks the text for re-wrap.
        /// </summary>
        private void Callback(IAsyncResult ar)
        {
            TextBuilder.Replace(stringBuilder.ToString(), oldValue, 0, oldValue.Length);
            var e = new TextChangedEventArgs { OldValue = oldValue, NewValue = stringBuilder.ToString() };
            TextChanging?.Invoke(this, e);
            textDirty = true;
        }

        /// <summary>
        /// Text property. This must be a String. This cannot be a StringBuilder.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                // null becomes empty, so the comparison and buffer copies below never see null.
                if (value == null)
                    value = string.Empty;

                // An equal value returns here: no buffer changes and no TextChanging event.
                if (text != value)
                {
                    // The previous value is kept in oldValue, which the edit-dialog callbacks and
                    // Callback also report as OldValue.
                    oldValue = text;
                    text = value;
                    placeholchersText = value;
                    textDirty = true;

                    // The edit buffer is replaced wholesale by the new text.
                    textBuilder.Clear();
                    
                    textBuilder.Append(text);
                    // In in-place mode Clear then rebuilds the buffer as the new text plus a line
                    // terminator.
                    if (isEditableTwoFingerScroll)
                    {
                        Clear();
                    }
                    // The cursor lands after the text, before any terminator Clear added; for
                    // "12.5" it becomes 4.
                    cursor = text.Length;
                    // sb is reused and made the display buffer, so the next dirty Render appends
                    // to a copy of the new text.
                    sb.Clear();
                    sb.Append(text);
                    TextStringBuilder = sb;
                    var e = new TextChangedEventArgs { OldValue = oldValue, NewValue = value };
                    // The setter raises only TextChanging; the dialog callbacks and focus loss
                    // raise TextChanged afterwards.
                    TextChanging?.Invoke(this, e);
                }
            }
        }

        /// <summary>
        /// When non-null, replaces "editBoxDialogTitle:" as the title given to the native edit
        /// dialog.
        /// </summary>
        public string AlternativeText
        {
            get { return alternativeText; }
            set
            {
                alternativeText = value;
                textDirty = true;
            }
        }

        /// <summary>
        /// Clamps every assignment: with a 5-character buffer, 7 becomes 5 and -1 becomes 0. This
        /// lets the arrow-key and tap code step it without bounds checks.
        /// </summary>
        int cursor
        {
            get { return _cursor; }
            set
            {
                if (value< 0)
                {
                    _cursor = 0;
                }
                else if(value > textBuilder.Length)
                {
                    _cursor = textBuilder.Length;
                }
                else
                {
                    _cursor = value;
                }
            }
        }

        /// <summary>
        /// Calls MeasureFont on every read, using TextAlignment, so Render and OnTap get the
        /// current font each time they ask.
        /// </summary>
        public override int Font
        {
            get
            {
                return MeasureFont(TextAlignment, true);
            }
        }

        public bool ShowPlaceHolderTextInEditBox
        {
            set { showPlaceHolderTextInEditBox = value; }
        }

        public string EditPlaceholderText
        {
            set
            {
                editPlaceholderText = value;
            }
        }

        public Color EditPlaceholderColor
        {
            set { editPlaceholderColor = value; }
        }

        public bool ShowPlaceholderWhenEmpty
        {
            set
            {
                showPlaceholderWhenEmpty = value;
            }
        }

        public string EditBoxDialogTitle
        {
            set
            {
                editBoxDialogTitle = value;
            }
        }

        /// <summary>
        /// Passed to the native edit dialog, and drawn before the single line while editing in
        /// place when non-null.
        /// </summary>
        public string Prefix
        {
            get { return prefix; }
            set
            {
                prefix = value;
            }
        }

        public bool ShowBackground
        {
            set
            {
                showBackground = value;
            }
        }

        public bool ShowOutline
        {
            set
            {
                showOutline = value;
            }
        }

        public bool ForceEditableAlignment
        {
            set
            {
                forceEditableAlignment = value;
            }
        }

        public Color BackgroundColor
        {
            set
            {
                backgroundColor = value;
            }
        }

        public Color OutlineColor
        {
            set
            {
                outlineColor = value;
            }
        }
        #region LeftActionButton
        /// <summary>
        /// A glyph drawn at the left or right end of the control, inside its padding. It recomputes
        /// its font, size and position on every Draw.
        /// </summary>
        public class ActionButton
        {
            /// <summary>
            /// Wraps a glyph string; the shared static instances take theirs from Theme.Glyphs.
            /// </summary>
            public class IconStyle
            {
                private string glyph;

                public IconStyle(string value)
                {
                    Value = value;
                }
                public string Value
                {
                    get { return glyph; }
                    set { glyph = value; }
                }

                public static IconStyle Pencil { get; } = new IconStyle(Theme.Glyphs.Pencil);
                public static IconStyle LookingGlass { get; } = new IconStyle(Theme.Glyphs.Search);
                public static IconStyle Cross { get; } = new IconStyle(Theme.Glyphs.Close);

                public static IconStyle CheckMark { get; } = new IconStyle(Theme.Glyphs.Check);

                public static IconStyle Atc { get; } = new IconStyle(Theme.Glyphs.Atc);
            }

            private IconStyle icon;
            public enum VisibilityType
            {
                Always,
                WhenSelected,
                WhenUnselected,
            }

            /// <summary>
            /// Defaults to Always, the first enum member, so a new button is drawn until this is
            /// changed.
            /// </summary>
            private VisibilityType visibility;
            private float width;
            private float actionButtonFontSize;
            private int actionButtonFont;

            public ActionButton(IconStyle icon)
            {
                this.icon = icon;
            }

            public IconStyle Icon
            {
                get { return icon; }
                private set
                {
                    if (icon != value)
                    {
                        icon = value;
                         
                    }
                }
            }

            public VisibilityType Visibility
            {
                set
                {
                    if (visibility != value)
                    {
                        visibility = value;
                         
                    }
                }
            }

            /// <summary>
            /// Measures first so that position and Width are current, then draws only for Always.
            /// WhenSelected and WhenUnselected buttons are measured but not drawn.
            /// </summary>
            public void Draw(RenderingContext context, Rectangle localBounds, Padding padding, Color color, bool isLeft)
            {
                MeasureActionButton(context, localBounds, padding, isLeft);
                
                switch (visibility)
                {
                    case VisibilityType.Always:
                        context.DrawString(Icon.Value, position.X, position.Y, actionButtonFont, color);
                        break;
                }
            }

            /// <summary>
            /// Places the glyph inside the padding at the left or right end, centred vertically.
            /// </summary>
            private void MeasureActionButton(RenderingContext context, Rectangle localBounds, Padding padding, bool isLeft)
            {
                // Example: bounds X 0 and width 200, right padding 10 and a glyph 24 wide put a
                // right-hand glyph at X 200 - 10 - 24 = 166.
                actionButtonFontSize = Theme.TextSizes.Normal;
                actionButtonFont = UIUtils.GetFontForCurrentDpi(Theme.DefaultGlyphFontFamily, (int)actionButtonFontSize);
                Vector2 size = context.MeasureString(actionButtonFont, Icon.Value);
                Width = size.X;
                position = new Vector2(isLeft ? localBounds.X + padding.Left : localBounds.Right - padding.Right - size.X, localBounds.Center.Y - size.Y / 2);
            }

            private Vector2 position;

            /// <summary>
            /// Measured glyph width from the most recent Draw; it is zero before the first Draw.
            /// </summary>
            public float Width
            {
                get { return width; }
                private set { width = value; }
            }
        }

        public ActionButton LeftActionButton;
        public ActionButton RightActionButton;
        #endregion

        /// <summary>
        /// Selects in-place editing (simple text input, tap-positioned cursor, key polling) over
        /// the native edit dialog.
        /// </summary>
        private bool isEditableTwoFingerScroll;
        #endregion

        #region Private Methods

        /// <summary>
        /// On gaining focus, opens simple text input in in-place mode, or asks for a native edit
        /// box whose callback replaces the text. On losing focus, commits the in-place buffer if
        /// simple input was opened.
        /// </summary>
        protected override void OnFocusedControlChanged()
        {
            if (IsFocused)
            {
                if (isEditableTwoFingerScroll)
                {
                    Game.EnableSimpleTextInput(this, text);
                    isEditableInputOpen = true;
                }
                else
                {
                    // The dialog title is AlternativeText when set, otherwise editBoxDialogTitle
                    // followed by a colon. The current text is passed as the starting content.
                    Game.GetNativeEditBoxResult(this, AlternativeText == null ? editBoxDialogTitle + ":" : AlternativeText, prefix, text, (string editTextContent) =>
                    {
                        // The callback does nothing if the block is no longer editable when it
                        // runs.
                        if (IsEditable)
                        {
                            // Foreground is captured before the text changes and written back
                            // afterwards, so the edit keeps the colour in effect before it.
                            var foreground = Foreground;

                            // Buffer is reset with Length = 0 and filled with the result before
                            // TextChanging is raised.
                            textBuilder.Length = 0;
                            textBuilder.Append(editTextContent);

                            var e = new TextChangedEventArgs { OldValue = oldValue, NewValue = editTextContent };
                            TextChanging?.Invoke(this, e);

                            // Clear refills the buffer from the previous Text, then the setter
                            // replaces it. If the result equals the current Text the setter
                            // returns early, and the buffer keeps Clear's copy with the cursor at
                            // 0.
                            this.Clear();
                            this.Text = editTextContent;
                            textDirty = true;

                            // Restore Foreground
                            Foreground = foreground;
                            // TextChanged is raised with null arguments after the commit.
                            TextChanged?.Invoke(this, null);
                        }
                    });
                }
            }
            else
            {
                // Only simple-input sessions are committed here; dialog edits were already
                // committed in their callback.
                if (isEditableInputOpen)
                {
                    // Closes simple text input, handing it the buffer's final content.
                    Game.DisableSimpleTextInput(this, textBuilder.ToString());
                    // Text takes the buffer content; Clear then resets the buffer to that text
                    // plus a terminator, with the cursor at 0.
                    this.Text = textBuilder.ToString();
                    this.Clear();
                    isEditableInputOpen = false;

                    // Restore Foreground
                    Foreground = foreground;
                    TextChanged?.Invoke(this, null);
                }
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the three buffers that the Text setter, Clear and Render use without null
        /// checks. Setting LongPressTimeout to 500 differs from the field's initial 0, so it also
        /// triggers the base long-press check.
        /// </summary>
        public TextBlock()
            : base()
        {
            stringBuilder = new StringBuilder();
            textBuilder = new StringBuilder();
            sb = new StringBuilder();
            EnableLongPress = true;
            LongPressTimeout = 500;
        }

        public override void Dispose()
        {
            base.Dispose();
        }



        /// <summary>
        /// Keys polled, in this order, by HandleKeyboardInput for press and auto-repeat handling.
        /// </summary>
        static IReadOnlyList<Key> keyList =  new[]
            {
                Key.D0,
                Key.D1,
                Key.D2,
                Key.D3,
                Key.D4,
                Key.D5,
                Key.D6,
                Key.D7,
                Key.D8,
                Key.D9,

                Key.A,
                Key.B,
                Key.C,
                Key.D,
                Key.E,
                Key.F,
                Key.G,
                Key.H,
                Key.I,
                Key.J,
                Key.K,
                Key.L,
                Key.M,
                Key.N,
                Key.O,
                Key.P,
                Key.Q,
                Key.R,
                Key.S,
                Key.T,
                Key.U,
                Key.V,
                Key.W,
                Key.X,
                Key.Y,
                Key.Z,
                Key.Space,
                Key.Divide,
                Key.OemComma,
                Key.Decimal,
                Key.OemQuestion,
                Key.OemMinus,
                Key.OemOpenBrackets,
                Key.OemCloseBrackets,
                Key.OemPeriod,
                Key.OemPlus,
                Key.PageDown
            };

        /// <summary>
        /// Shared repeat timer. It runs while heldKey is down and stops when that key is seen up.
        /// </summary>
        private Stopwatch keySw = new Stopwatch();
        private Key heldKey;
        /// <summary>
        /// Timing trace: a key held from 0 ms is handled at once, again at the first poll after 50
        /// ms, then at the first poll more than 1000 ms after each repeat.
        /// </summary>
        private static int KEY_DELAY = 50;
        private static int KEY_REPEAT = 1000;
        private int msWait = KEY_DELAY;
        /// <summary>
        /// Blink timer for Render, which swaps the two active foreground colours each time 500 ms
        /// have passed.
        /// </summary>
        private Stopwatch blinkSw = new Stopwatch();

        /// <summary>
        /// For dialog editing, every press runs the focus handler directly. It opens the native
        /// edit box only if IsFocused is already true; otherwise it takes its focus-loss branch.
        /// </summary>
        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            if (IsEditable == true && !isEditableTwoFingerScroll)
            {
                OnFocusedControlChanged();
            }

            base.OnFingerPressed(e);
        }

        /// <summary>
        /// In in-place mode, the first tap records its x and opens input, then the cursor is walked
        /// until its measured x brackets the tap. Outside in-place mode, an editable block asks for
        /// the native edit box instead.
        /// </summary>
        internal override void OnTap(TouchActionEventArgs e)
        {
            if (isEditableTwoFingerScroll)
            {
                if (IsFocused == false)
                {
                    // Tap x is taken relative to Container, the same space used by the
                    // measurements below.
                    tappedX = (int)e.GetPosition(Container).X;
                    OnFocusedControlChanged();
                }
                if (cursor >= 0)
                {
                    // The cursor's x is the measured offset plus GetOffsetBetweenStrings of the
                    // text before the cursor against the first wrapped line, plus charOffset.
                    var position = tappedX;
                    var offset = BaseTextController.MeasureCursorAlign(Font, position);

                    // Tap right of the cursor's current x: step right until the next position
                    // would pass the tap.
                    if (position > offset.XOffset + GetOffsetBetweenStrings(text.Substring(0, cursor), line[0]) + charOffset)
                    {
                        while (true)
                        {
                            // Stepping stops at the shorter of the committed text and the edit
                            // buffer.
                            if (cursor < text.Length && cursor < textBuilder.Length)
                            {
                                cursor += 1;
                                var nextOffset = BaseTextController.MeasureCursorAlign(Font, position);
                                if (position < nextOffset.XOffset + GetOffsetBetweenStrings(text.Substring(0, cursor), line[0]) + charOffset)
                                {
                                    // One step went past the tap, so the cursor settles on the
                                    // last position whose x is not beyond it.
                                    cursor -= 1;
                                    break;
                                }

                            }
                            else
                            {
                                // Reached the end of the text: the cursor goes to text.Length.
                                cursor = text.Length;
                                break;
                            }

                        }
                    }
                    else
                    {
                        // Tap at or left of the cursor: step left until the cursor's x is below
                        // the tap, stopping at 0.
                        while (true)
                        {
                            if (cursor > 0)
                            {
                                cursor -= 1;
                                var nextOffset = BaseTextController.MeasureCursorAlign(Font, position);
                                if (position > nextOffset.XOffset + GetOffsetBetweenStrings(text.Substring(0, cursor), line[0]) + charOffset)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                cursor = 0;
                                break;
                            }
                        }

                    }


                }

                // Marks the block dirty so the next Render draws the moved cursor.
                textDirty = true;
            }
            else if (IsEditable)
            {
                // Each tap on an editable block in dialog mode asks for the native edit box again,
                // with the same commit steps as the focus handler.
                Game.GetNativeEditBoxResult(this, AlternativeText == null ? editBoxDialogTitle + ":" : AlternativeText, prefix, text, (string editTextContent) =>
                {
                    if (IsEditable)
                    {
                        var foreground = Foreground;

                        textBuilder.Length = 0;
                        textBuilder.Append(editTextContent);

                        var te = new TextChangedEventArgs { OldValue = oldValue, NewValue = editTextContent };
                        TextChanging?.Invoke(this, te);

                        this.Clear();
                        this.Text = editTextContent;
                        textDirty = true;

                        // Restore Foreground
                        Foreground = foreground;
                        TextChanged?.Invoke(this, null);
                    }
                });
            }
        }

        /// <summary>
        /// All keys in keyList share one stopwatch. Only the key that started it resets the repeat
        /// delay when it is up, so a held key repeats while the other keys stay up.
        /// </summary>
        private void HandleKeyboardInput()
        {
            // The check runs inside the callback that Game.GetEditTextContent supplies with the
            // current key state.
            Game.GetEditTextContent((result) =>
           {
               foreach (Key key in keyList)
               {
                   bool isUp = result.IsKeyUp(key);
                   bool isDown = result.IsKeyDown(key);

                   // Releasing a key other than heldKey leaves the timer and delay unchanged.
                   if (isUp && key == heldKey)
                   {
                       keySw.Stop();
                       msWait = KEY_DELAY;
                   }
                   if (isDown)
                   {
                       // Timer idle: this key becomes heldKey and is handled once straight away.
                       if (keySw.IsRunning == false)
                       {
                           keySw.Start();
                           heldKey = key;
                           HandleKey(key);
                       }

                       // Delay passed: the key is handled again and the wait switches from
                       // KEY_DELAY to KEY_REPEAT for later repeats.
                       if (keySw.ElapsedMilliseconds > msWait)
                       {
                           keySw.Restart();
                           msWait = KEY_REPEAT;
                           HandleKey(key);

                       }

                   }
               }
           });
        }

        /// <summary>
        /// Moves only the cursor; no characters are inserted here. Character and arithmetic keys
        /// step right only while the cursor is before the end, and Left and Right step freely
        /// within the cursor's clamp.
        /// </summary>
        private void HandleKey(Key key)
        {
            if (((key >= Key.D0 && key <= Key.D9)
            || (key >= Key.A && key <= Key.Z)
            || key == Key.Space || key == Key.Divide || key == Key.OemComma
            || key == Key.Decimal || key == Key.OemQuestion || key == Key.OemMinus || key == Key.OemOpenBrackets || key == Key.OemCloseBrackets ||
            key == Key.OemPeriod || key == Key.OemPlus) && cursor < textBuilder.Length)
            {
                textDirty = true;
                cursor += 1;
            }

            // OemPlus passes both tests, so one call can move the cursor two places: with cursor 3
            // and length 5 it ends at 5.
            if ((key == Key.Subtract || key == Key.Multiply || key == Key.Add || key == Key.OemPlus) && cursor < textBuilder.Length)
            {
                textDirty = true;
                cursor += 1;
            }

            // Left and Right need no range check because the cursor property clamps at 0 and at
            // the buffer length.
            if (key == Key.Left)
            {
                cursor -= 1;
                textDirty = true;
            }
            if (key == Key.Right)
            {
                cursor += 1;
                textDirty = true;
            }

        }

        /// <summary>
        /// Only acts while focused. It replaces the buffer with the text plus a line terminator and
        /// puts the cursor after the terminator, leaving Text unchanged.
        /// </summary>
        public void UpdateText(string text)
        {
            if (IsFocused)
            {
                textBuilder.Clear();
                textBuilder.AppendLine(text);
                textDirty = true;
                cursor = textBuilder.Length;
            }
        }

        /// <summary>
        /// Resets the cached position and bounds, marking the text dirty only if either was not
        /// already the default. It then gives empty bounds the container's before the base layout
        /// runs.
        /// </summary>
        internal override void InvalidateLayout()
        {
            if (currentPosition != new Point() || currentBounds != new Rectangle())
            {
                currentPosition = new Point();
                currentBounds = new Rectangle();
                textDirty = true;
            }

            // With no container, empty bounds stay empty.
            if (Bounds == Rectangle.Empty && Container != null)
                Bounds = Container.Bounds;

            base.InvalidateLayout();
        }

        /// <summary>
        /// Any bounds change forces the next Render to wrap again at the new width.
        /// </summary>
        protected override void OnBoundsChanged()
        {
            textDirty = true;
        }

        /// <summary>
        /// Base update runs first, then the bound value is pulled, then keys are polled.
        /// </summary>
        public override void Update(float p)
        {
            base.Update(p);

            // Every frame takes Text from the bound delegate when there is one.
            if (contentDelegate != null)
                Text = contentDelegate();

            // Keys are polled only for a focused block in in-place mode.
            if (isEditableTwoFingerScroll && IsFocused == true)
            {
                HandleKeyboardInput();
            }
        }

        public override void SetBinding(object parent, string propertyName)
        {
            // Base sets up the binding first, so the delegate reads from it. With no
            // BindingStringFormat, a bound value 42 becomes "42" via "{0}".
            base.SetBinding(parent, propertyName);
            // The text is the bound value, in the binding's format.
            contentDelegate = () => string.Format(BindingStringFormat ?? "{0}", GetBindingValue());
        }

        public override void Render(RenderingContext context)
        {
            // A positive cached font is refreshed from MeasureFont each frame.
            if (font > 0)
                this.font = MeasureFont(TextAlignment, true);

            // Children are drawn first, untranslated, so this block's background and text paint
            // over them.
            foreach (var c in Children)
                c.Render(context);

            // Text is drawn in the control's own coordinates, from its top-left corner.
            context.PushTranslation(Bounds.X, Bounds.Y);
            // Background fills the local bounds, inside the translation just pushed.
            if (showBackground == true)
                context.DrawRectangle(this.LocalBounds, backgroundColor);

            // A working copy of the local bounds; the multi-line loop moves its Y down line by
            // line.
            Rectangle localBounds;
            Color color;
            localBounds = this.LocalBounds;
            color = Foreground;

            // When the text has letters, blocks not in in-place mode put the cursor at charOffset
            // plus the letter count.
            if (text != null && oldText != null)
            {
                CharacterTypeCount counters = BaseTextController.MeasureCharType(text);

                if (counters.LETTERS > 0)
                {
                    if (isEditableTwoFingerScroll == false)
                        cursor = charOffset + counters.LETTERS;
                }

            }

            // animation
            if (blinkSw.IsRunning == false)
            {
                blinkSw.Start();
            }

            // Every 500 ms the active foreground colour and its alternate trade places.
            if (blinkSw.ElapsedMilliseconds > 500)
            {
                var temp = activeForegroundColor;
                activeForegroundColor = oldActiveForegroundColor;
                oldActiveForegroundColor = temp;
                blinkSw.Restart();
            }

            // When the buffer is empty and placeholders are enabled, the placeholder text is shown
            // in the placeholder colour. Otherwise the live buffer is shown, in the foreground.
            if (showPlaceHolderTextInEditBox && textBuilder.Length == 0)
            {
                stringBuilder.Clear();
                if(editPlaceholderText.StartsWith(windowShown + ""))
                {
                    stringBuilder.Append(editPlaceholderText.Substring(1));
                    currentForegroundColor = editPlaceholderColor;
                }
                else
                {
                    stringBuilder.Append(editPlaceholderText);
                    currentForegroundColor = editPlaceholderColor;
                }
            }
            else
            {
                stringBuilder.Clear();
                stringBuilder.Append(textBuilder.ToString());
                currentForegroundColor = Foreground;
            }


            // textDirty is cleared first, so a change made inside this block, such as the Text
            // append below, asks for another pass next frame.
            if (textDirty)
            {
                textDirty = false;

                // Initialize the text as if the display cursor is at the end
                int displayCursor;
                // The buffer's end position is the index examined in the display buffer below.
                displayCursor = textBuilder.Length;

                // Wraps the shown string into the padded area. For 200 by 50 bounds with
                // Padding(10) that is 180 wide and 30 high, and charOffset and visibleTextWidth
                // come back as out values.
                lines = WordWrap(stringBuilder.ToString(), Font, (int)(localBounds.Width - Padding.Left - Padding.Right)
                    , (int)(localBounds.Height - Padding.Top - Padding.Bottom), out charOffset, out visibleTextWidth);

                // Initialize display builder
                var displayBuilder = new StringBuilder();
                // The Text setter fills sb and assigns it to TextStringBuilder together, so a
                // non-empty result here means TextStringBuilder is set.
                var NullCheck = TextStringBuilder ?? sb;
                if (NullCheck.Length > 0)
                {
                    stringBuilder.Clear();
                    // With children, the display buffer gets a "\0" terminator, and the next
                    // branch adds a space before it. Then '_' is looked for at the buffer-end
                    // index.
                    if (Children.Count > 0)
                    {
                        if (showPlaceHolderTextInEditBox)
                        {
                            TextStringBuilder.Append("\0");
                            for (int i = 0; i < TextStringBuilder.Length; i++)
                            {
                                try
                                {
                                    // Reading past the end throws; this branch's catch ignores
                                    // that and keeps looping, while the other branch appends a
                                    // space and stops.
                                    if (TextStringBuilder[displayCursor] == '_')
                                    {
                                        // If TryGetLine fails, line and lineIndex stay 0, so
                                        // ReplaceInLine acts on the start of the first line.
                                        var line = 0;
                                        var lineIndex = 0;
                                        if (TextStringBuilderUtility.TryGetLine(TextStringBuilder, displayCursor, out line, out lineIndex))
                                        {
                                            Text = Text + " \n";
                                            TextStringBuilderUtility.InsertIntoLine(TextStringBuilder, line, lineIndex, ' ');
                                        }

                                        TextStringBuilderUtility.ReplaceInLine(TextStringBuilder, line, lineIndex, '_');
                                        currentForegroundColor = Foreground;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        else
                        {

                            // A trailing space comes before the terminator in the non-placeholder
                            // case.
                            TextStringBuilder.Append(' ');
                            TextStringBuilder.Append("\0");
                            for (int i = 0; i < TextStringBuilder.Length; i++)
                            {
                                try
                                {
                                    if (TextStringBuilder[displayCursor] == '_')
                                    {
                                        var line = 0;
                                        var lineIndex = 0;
                                        if (TextStringBuilderUtility.TryGetLine(TextStringBuilder, displayCursor, out line, out lineIndex))
                                        {
                                            TextStringBuilderUtility.InsertIntoLine(TextStringBuilder, line, lineIndex, ' ');
                                        }

                                        TextStringBuilderUtility.ReplaceInLine(TextStringBuilder, line, lineIndex, '_');
                                        currentForegroundColor = Foreground;
                                        break;
                                    }
                                }
                                catch
                                {
                                    // An out-of-range index adds a space to the display buffer and
                                    // ends the search.
                                    TextStringBuilder.Append(' ');
                                    currentForegroundColor = Foreground;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without children, terminators are stripped before the buffer is copied
                        // and wrapped.
                        TextStringBuilder.Replace("\0", "");
                        if (TextStringBuilder.Length > 0)
                            displayBuilder.Append(TextStringBuilder);
                        else
                            displayBuilder.Clear();
                        // This wrap refreshes charOffset and visibleTextWidth; its line list is
                        // not stored, so lines still holds the earlier result.
                        WordWrap(TextStringBuilder.ToString(), Font, (int)(localBounds.Width - Padding.Left - Padding.Right)
                            , (int)(localBounds.Height - Padding.Top - Padding.Bottom), out charOffset, out visibleTextWidth);
                    }
                }
            }

            // Font is read once here so every line in this frame uses the same value.
            var font1 = Font;

            bool editOn = isEditableTwoFingerScroll && IsFocused;
            // Clipping this frame follows whether the previous frame's line loop stopped early.
            // The flag is then cleared for this frame's loop to set again.
            clippingRectangleEnabled = (clipToBounds && !lastLineOutsideVisibleBounds);
            lastLineOutsideVisibleBounds = false;

            if (lines != null)
            {
                // The array copy is also what OnTap reads for its measurements.
                line = lines.ToArray();
                switch (line.Length)
                {
                    // A single line gets edge handling; every other count, zero included, goes to
                    // the loop in the default case.
                    case 1:
                        if(editOn)
                        {
                            var left = this.BoundsInScreenSpace.X + Padding.Left;
                            var right = this.BoundsInScreenSpace.X + this.BoundsInScreenSpace.Width - Padding.Right;
                            var line0 = line[0];
                            var line0Length = line0.Length;

                            // Lines shorter than two characters skip the measuring and are drawn
                            // left-aligned.
                            if (line0Length >= 2)
                            {
                                // The last character's width is the whole line's width minus the
                                // width without it; for 120 and 108 it is 12.
                                var strZoom1 = line0.Substring(0, line0Length - 1);
                                var wholeAdvanceWidth = context.MeasureString(font1, line0).X;
                                var highSightEdgeOffsetLeft = context.MeasureString(font1, strZoom1).X;
                                var highSightEdgeOffsetRight = wholeAdvanceWidth - highSightEdgeOffsetLeft;

                                if (Prefix == null)
                                {
                                    // When the left edge plus that width reaches the right edge,
                                    // the right padding becomes right - (left + width), zero or
                                    // negative. For left 10, right 20 and width 12 that is -2.
                                    if (left + highSightEdgeOffsetRight >= right)
                                    {
                                        DrawString(context, font1, line[0], localBounds, color, TextAlignment,
                                            VerticalAlignment.Stretch, new Padding(Padding.Left, (int)Math.Round(right - (left + highSightEdgeOffsetRight)), Padding.Top, Padding.Bottom),
                                            renderWithPadding);
                                    }
                                    else
                                    {
                                        DrawString(context, font1, line[0], localBounds, color, HorizontalAlignment.Left,
                                            VerticalAlignment.Stretch, Padding, renderWithPadding);
                                    }
                                }
                                else
                                {
                                    // Same edge test as above, applied when a prefix is present.
                                    if (left + highSightEdgeOffsetRight >= right)
                                    {
                                        // The prefix is drawn alone, stretched with no right
                                        // padding, then the line is drawn over the same bounds
                                        // with the adjusted padding.
                                        DrawString(context, font1, Prefix + "", localBounds, color,
                                            HorizontalAlignment.Stretch,
                                            VerticalAlignment.Stretch, new Padding(Padding.Left, 0, Padding.Top, Padding.Bottom),
                                            renderWithPadding);
                                        DrawString(context, font1, line[0], localBounds, color, TextAlignment,
                                            VerticalAlignment.Stretch, new Padding(Padding.Left, (int)Math.Round(right - (left + highSightEdgeOffsetRight)), Padding.Top, Padding.Bottom),
                                            renderWithPadding);
                                    }
                                    else
                                    {
                                        // Otherwise prefix and line are joined and drawn
                                        // left-aligned as one string.
                                        DrawString(context, font1, Prefix + "" + line[0], localBounds, color, HorizontalAlignment.Left,
                                            VerticalAlignment.Stretch, Padding, renderWithPadding);
                                    }

                                }
                            }
                            else
                            {
                                // Short line while editing: drawn left-aligned with the normal
                                // padding.
                                DrawString(context, font1, line[0], localBounds, color, HorizontalAlignment.Left,
                                    VerticalAlignment.Stretch, Padding, renderWithPadding);
                            }
                        }
                        else
                        {
                            // Outside in-place editing, ForceEditableAlignment overrides
                            // TextAlignment with Left.
                            if (forceEditableAlignment)
                            {
                                DrawString(context, font1, line[0], localBounds, color, HorizontalAlignment.Left,
                                    VerticalAlignment.Stretch, Padding, renderWithPadding);
                            }
                            else
                            {
                                DrawString(context, font1, line[0], localBounds, color, TextAlignment,
                                    VerticalAlignment.Stretch, Padding, renderWithPadding);
                            }
                        }
                        break;
                    // Covers zero lines (nothing drawn) and two or more lines.
                    default:

                        foreach (string str in line)
                        {
                            // Each line is drawn top-aligned with its top padding at the current Y
                            // plus Padding.Top, and its bottom padding increased by one line
                            // spacing.
                            DrawString(context, font1, str, localBounds, color, TextAlignment, VerticalAlignment.Top, new Padding(Padding.Left, Padding.Right, localBounds.Y + Padding.Top, (int)Math.Ceiling(Padding.Bottom + LineSpacing(context, font1))), renderWithPadding);

                            // Y advances by the spacing rounded up: 18.4 gives 19 pixels per line.
                            localBounds.Y += (int)Math.Ceiling(LineSpacing(context, font1));

                            // Stops when Y passes screen Y + height - bottom padding - spacing +
                            // 1. For 100, 200, 10 and 19 that limit is 272. The flag turns
                            // clipping on for the next frame.
                            if (localBounds.Y > BoundsInScreenSpace.Y + BoundsInScreenSpace.Height - Padding.Bottom - (int)LineSpacing(context, font1) + 1)
                            {
                                lastLineOutsideVisibleBounds = true;
                                break;
                            }
                        }
                        break;
                }
            }

            // Clipping is switched off after the text, before the outline and action buttons are
            // drawn.
            clippingRectangleEnabled = false;

            if (showOutline)
            {
                var newRect = this.LocalBounds;
                context.DrawRectangle(newRect, Color.Transparent, outlineColor, 1);
            }

            // Shifts the local bounds by the control's top-left and records the mouse position
            // while the pointer is inside.
            var rectangle = this.LocalBounds;
            rectangle.Offset(Bounds.TopLeft);
            if (rectangle.Contains(Microsoft.Xna.Framework.Input.Mouse.GetState().Position))
            {
                oldContainerScreenPosition = Microsoft.Xna.Framework.Input.Mouse.GetState().Position;
            }

            // The left button uses the placeholder-aware colour; the right one uses Foreground.
            LeftActionButton?.Draw(context, localBounds, Padding, currentForegroundColor, true);
            RightActionButton?.Draw(context, localBounds, Padding, color, false);
            context.Pop();


            // While focused, the display buffer, or text when there is none, goes to
            // Game.SetEditTextContent once. isEditableInputOpen then stays true until the
            // focus-loss branch clears it.
            if (IsFocused && isEditableInputOpen == false)
            {
                Game.SetEditTextContent(this, TextStringBuilder != null ? TextStringBuilder.ToString() : text);
                isEditableInputOpen = true;
            }
        }

        private bool shadow;
        /// <summary>
        /// Starting colour is white until Foreground is assigned.
        /// </summary>
        private Color foreground = Color.White;
        private bool isPassword;
        private VerticalAlignment verticalTextAlignment;
        private bool fitToContent;
        private bool isHeader;
        private int longPressTimeout;

        public bool Shadow
        {
            set
            {
                if (shadow != value)
                {
                    shadow = value;
                    textDirty = true;
                }
            }
        }

        /// <summary>
        /// A colour change marks the text dirty, like the layout setters.
        /// </summary>
        public Color Foreground
        {
            get { return foreground; }
            set
            {
                if (foreground != value)
                {
                    foreground = value;
                    textDirty = true;
                }
            }
        }

        public bool IsPassword
        {
            set
            {
                isPassword = value;
            }
        }

        public VerticalAlignment VerticalTextAlignment
        {
            set
            {
                if (verticalTextAlignment != value)
                {
                    verticalTextAlignment = value;
                    textDirty = true;
                }
            }
        }
        public bool FitToContent
        {
            set
            {
                if (fitToContent != value)
                {
                    fitToContent = value;
                    textDirty = true;
                }
            }
        }
        public bool IsHeader
        {
            set
            {
                isHeader = value;
            }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            set { _isEditable = value; }
        }

        public bool EnableLongPress
        {
            set
            {
                enableLongPress = value;
            }
        }

        /// <summary>
        /// The field starts at 0, so the constructor's 500 counts as a change and runs
        /// base.CheckLongPress. Assigning the same value again does nothing.
        /// </summary>
        public int LongPressTimeout
        {
            set
            {
                if (longPressTimeout != value)
                {
                    longPressTimeout = value;
                    base.CheckLongPress();
                }
            }
        }

        #endregion
    }
}
