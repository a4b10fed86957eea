/*
 * Provides immediate-mode controls that are drawn and hit-tested in the same call each frame.
 * Begin copies the frame's touch events into a history per touch ID, and the control methods read
 * those histories through GetPressedState to decide whether their bounds are held or were just
 * released. End then drops every history whose last event is a release, so a release is seen for
 * one frame only, and Begin and End must bracket the control calls. Editable text blocks keep
 * per-id state in textBlockData, and the static current points at the block being processed, which
 * the keyboard handlers and hit tests edit.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway;
using Alvatec.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class ImmediateRenderer
    {
        /// <summary>
        /// Touch events per touch ID, kept across frames from the press until End sees a release,
        /// so a held touch still carries its Pressed event on later frames.
        /// </summary>
        static Dictionary<int, List<TouchActionEventArgs>> actionsByID = new Dictionary<int, List<TouchActionEventArgs>>();

        /// <summary>
        /// Font handle set by Begin; it stays -1 until Begin has run.
        /// </summary>
        static int font = -1;

        public enum ImmediateControlState
        {
            None,
            Hover,
            Down,
            Released
        }

        public enum KeyboardType
        {
            Text,
            Numbers
        }

        static bool eventRegistered = false;
        
        /// <summary>
        /// Keys polled in this order by HandleKeyboardInput; only the first one found pressed or
        /// held is handled per call.
        /// </summary>
        static IReadOnlyList<Key> keyList;
        
        /// <summary>
        /// Key repeat timing in milliseconds: a held key repeats after KEY_DELAY and then every
        /// KEY_REPEAT, and msWait holds whichever of the two applies next.
        /// </summary>
        static Stopwatch keySw;
        static int KEY_DELAY;
        static int KEY_REPEAT;
        static int msWait;
        
        /// <summary>
        /// Restarted on a touch down and after each second, so the caret shows during the first 500
        /// ms of every cycle.
        /// </summary>
        static Stopwatch blinkSw;
        static Stopwatch lastPasteTime;

        /// <summary>
        /// Builds the polled key list and starts the repeat, blink and paste timers.
        /// </summary>
        static ImmediateRenderer()
        {
            List<Key> cKeyList = new List<Key>();
            
            cKeyList.Add(Key.Back);
            cKeyList.Add(Key.Delete);
            cKeyList.Add(Key.Left);
            cKeyList.Add(Key.Right);
            cKeyList.Add(Key.Home);
            cKeyList.Add(Key.End);
            cKeyList.Add(Key.OemPeriod);
            cKeyList.Add(Key.C);
            cKeyList.Add(Key.V);
            cKeyList.Add(Key.Escape);
            cKeyList.Add(Key.LeftControl);
            cKeyList.Add(Key.RightControl);
            keyList = cKeyList.AsReadOnly();
            keySw = Stopwatch.StartNew();
            KEY_DELAY = 200;
            KEY_REPEAT = 20;
            msWait = KEY_DELAY;
            blinkSw = Stopwatch.StartNew();
            lastPasteTime = Stopwatch.StartNew();
            currentlyEditedItem = null;
        }

        public static void Begin()
        {
            // While a modal control is open, no events are recorded this frame and the font is not
            // refreshed.
            if (UIManager.ModalControl != null)
            {
                return;
            }
            font = UIUtils.GetFontForCurrentDpi("Consolas", Theme.TextSizes.Normal);

            foreach (TouchActionEventArgs action in TouchPanelManager.Events)
            {
                // Events with ID -1 or a negative X are ignored.
                if (action.ID != -1)
                {
                    if (action.Position.X >= 0)
                    {
                        List<TouchActionEventArgs> list;
                        if (!actionsByID.TryGetValue(action.ID, out list))
                        {
                            list = new List<TouchActionEventArgs>();
                            actionsByID[action.ID] = list;
                        }

                        // Compress out duplicates
                        if (list.Count > 0)
                        {
                            // An event that repeats the stored state and position is dropped, so a
                            // stationary touch does not grow its history.
                            var last = list[list.Count - 1];
                            if (last.State == action.State && last.Position == action.Position)
                            {
                                continue;
                            }
                        }
                        // Stores a new args object built from the action's index, state and
                        // positions.
                        list.Add(new TouchActionEventArgs(action.Index, action.State, action.Position, action.PreviousPosition));
                    }
                }
            }
        }

        public static void End()
        {
            // Clean up old actions 
            List<int> removalList = new List<int>();
            foreach (var kvp in actionsByID)
            {
                // Only histories ending in Released are removed; a touch that is still down stays
                // for the next frame.
                if (kvp.Value.Count > 0 && kvp.Value[kvp.Value.Count - 1].State == TouchLocationState.Released)
                {
                    removalList.Add(kvp.Key);
                }
            }
            foreach (var i in removalList)
            {
                actionsByID.Remove(i);
            }
        }

        public static void Slider(RenderingContext rc, string name, ref float value, float min, float max, Rectangle bounds, int precision = 3)
        {
            var state = GetPressedState(ref bounds);
            rc.DrawRectangle(bounds, new Color(32, 32, 32), new Color(64, 64, 64));

            var sb = new StringBuilder();
            // Only the first format argument is used, so the label shows the name without the
            // value.
            sb.AppendFormat("{0}", name, value);

            rc.DrawString(sb.ToString(), bounds.X, bounds.Y, bounds.Width, bounds.Height, font, Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);

            bool captured = false;
            Vector2 pressedPosition = new Vector2();
            // Any touch that pressed inside the bounds captures the slider. Its press position,
            // or its last move position even outside the bounds, sets the value.
            foreach (var kvp in actionsByID)
            {
                foreach (var action in kvp.Value)
                {
                    if (action.State == TouchLocationState.Pressed)
                    {
                        if (bounds.Contains(action.Position))
                        {
                            captured = true;
                            pressedPosition = action.Position;
                        }
                    }
                    if (captured && action.State == TouchLocationState.Moved)
                    {
                        pressedPosition = action.Position;
                    }
                }
            }

            float range = max - min;
            if (state == ImmediateControlState.Down)
            {
                // If no move has happened yet, pressedPosition holds the press position, so a
                // press without dragging sets the value from the tapped point.
                float p = (pressedPosition.X - bounds.X) / (float)(bounds.Width);
                // p is the touch X as a fraction of the width. With bounds at X 100 and width 200,
                // min 0 and max 10, a touch at 150 gives p 0.25 and value 2.5; points beyond
                // either edge are clamped to min or max.
                value = min + p * range;
                value = Math.Min(max, Math.Max(min, value));
            }

            // A zero range would divide by zero, so no marker is drawn. Otherwise the marker sits
            // at the clamped value's fraction of the width.
            if (range != 0)
            {
                float p = (Math.Max(Math.Min(value, max), min) - min) / range;
                float x = bounds.X + bounds.Width * p;

                rc.DrawLine(new Vector2(x, bounds.Y), new Vector2(x, bounds.Bottom), Color.Gray, UIUtils.ScaleForCurrentDPI(2));
            }
        }

        public static void StepIncrementControl(RenderingContext rc, string name, ref int value, int min, int max, Rectangle bounds)
        {
            // Draws only the box and the label; it reads no touches and does not change value.
            rc.DrawRectangle(bounds, new Color(32, 32, 32), new Color(64, 64, 64));

            var sb = new StringBuilder();
            // The format picks the second argument, so the label is the value alone.
            sb.AppendFormat("{1}", name, value);
            rc.DrawString(sb.ToString(), bounds.X, bounds.Y, bounds.Width, bounds.Height, font, Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }

        internal static bool Button(RenderingContext rc, string text, Rectangle bounds)
        {
            var state = GetPressedState(ref bounds);
            Color probBG = new Color(32, 32, 32);
            // The background is lighter while a touch that pressed inside is still held.
            if(state == ImmediateControlState.Down)
            {
                probBG = new Color(48, 48, 48);
            }
            rc.DrawRectangle(bounds, probBG, new Color(64, 64, 64));
            rc.DrawString(text, bounds.X, bounds.Y, bounds.Width, bounds.Height, font, Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);

            // True only on the frame whose history ends with a release inside the bounds.
            return state == ImmediateControlState.Released;
        }

        internal static void List(RenderingContext rc, object[] items, ref int selectedIndex)
        {

        }

        private static ImmediateControlState GetPressedState(ref Rectangle bounds)
        {
            // Scans all histories. Inside the bounds, Pressed sets Down and a later Released turns
            // Down into Released; a release with no earlier press inside leaves the state
            // unchanged. Moved events are not counted, so a touch dragged out of the bounds keeps
            // the control Down while its press stays in the history.
            var state = ImmediateControlState.None;
            foreach (var kvp in actionsByID)
            {
                foreach (var action in kvp.Value)
                {
                    if (bounds.Contains(action.Position))
                    {
                        if (action.State == TouchLocationState.Released)
                        {
                            if (state == ImmediateControlState.Down)
                            {
                                state = ImmediateControlState.Released;
                            }
                        }
                        else if (action.State == TouchLocationState.Pressed)
                        {
                            state = ImmediateControlState.Down;
                        }
                    }
                }
            }
            return state;
        }

        internal static bool Checkbox(RenderingContext rc, ref bool boolValue, Rectangle bounds)
        {
            var state = GetPressedState(ref bounds);
            Color probBG = new Color(32, 32, 32);
            if (state == ImmediateControlState.Down)
            {
                probBG = new Color(48, 48, 48);
            }
            rc.DrawRectangle(bounds, probBG, new Color(64, 64, 64));
            Color fontColor = new Color(64, 64, 64);
            if (boolValue == true)
            {
                fontColor = Theme.OrangeColor;
            }
            int font = rc.GetFont("RenleLix", UIUtils.ScaleForCurrentDPI(10));
            // This glyph is drawn from the RenleLix icon font. The checked state changes
            // only its colour.
            rc.DrawString("\ue831", ref bounds, font, fontColor, VerticalAlignment.Middle, HorizontalAlignment.Center);

            if (state == ImmediateControlState.Released)
            {
                // Toggles only on the release frame, so holding the box does not flip it
                // repeatedly.
                boolValue = !boolValue;
            }
            return state == ImmediateControlState.Released;
        }

        internal static void ResetTextBlock(string path)
        {
            // Removing the entry makes the next TextBlock call with this id rebuild its state from
            // the passed value. Does nothing before the first TextBlock call, while the dictionary
            // is still null.
            if(textBlockData?.ContainsKey(path) == true)
            {
                textBlockData.Remove(path);
            }
        }
        /// <summary>
        /// Editing state for one text block id. A cursorPosition of -1 means no caret is drawn;
        /// selection ends of -1 mean no selection, and equal ends draw none. updated is set by the
        /// keyboard dialog callback or by pressing C or V, and TextBlock returns it.
        /// </summary>
        class TextBlockData
        {
            internal int cursorPosition;
            internal int selectionStart;
            internal bool updated;
            internal string TypedText;
            internal StringBuilder currentText;
            internal bool focused;
            internal int selectionEnd;
            internal bool isEditPending;


            public TextBlockData()
            {

            }
        }

        private static void HandleKeyboardInput(StringBuilder text)
        {
            if (eventRegistered == false)
            {

                eventRegistered = true;
            }
            // Only the first key in keyList that is pressed or held is handled, because both
            // branches break.
            foreach (Key key in keyList)
            {
                eButtonState state = InputService.Instance.Keyboard.GetKeyState(key);
                if (state == eButtonState.Pressed)
                {
                    // C and V have no case in HandleKey; pressing them only marks the block
                    // updated and hides the caret by setting the cursor to -1.
                    if (key == Key.C || key == Key.V)
                    {
                        current.updated = true;
                        current.cursorPosition = -1;


                    }

                    

                    HandleKey(key);
                    // A fresh press handles the key at once and arms the longer delay. Held Back,
                    // for example, deletes on the press, again once more than 200 ms have passed,
                    // then each time more than 20 ms have passed.
                    msWait = KEY_DELAY;

                    keySw.Restart();
                    break;
                }
                else if (state == eButtonState.Down)
                {
                    if (keySw.ElapsedMilliseconds > msWait)
                    {
                        msWait = KEY_REPEAT;
                        keySw.Restart();
                        HandleKey(key);
                    }
                    // A held key whose delay has not run out still ends the scan, so keys after it
                    // are not checked in this call.
                    break;
                }
            }
        }

        private static void HandleKey(Key key)
        {
            switch (key)
            {
                case Key.Back:
                    {
                        // Deletes the selection when both ends are set, otherwise the character
                        // before the cursor: 'abcd' with the cursor at 2 becomes 'acd' with the
                        // cursor at 1. Nothing happens when the cursor is at 0.
                        if (current.currentText.Length > 0 && current.cursorPosition > 0)
                        {
                            int startIndex = Math.Min(current.selectionStart, current.selectionEnd);
                            int endIndex = Math.Max(current.selectionStart, current.selectionEnd);
                            if (startIndex != -1 && endIndex != -1)
                            {
                                current.currentText.Remove(startIndex, endIndex - startIndex);
                                current.cursorPosition = startIndex;
                                current.selectionStart = -1;
                                current.selectionEnd = -1;
                            }
                            else
                            {
                                string temp = current.currentText.ToString().Substring(0, current.cursorPosition - 1);
                                temp += current.currentText.ToString().Substring(current.cursorPosition);
                                current.currentText.Clear();
                                current.currentText.Append(temp);
                                current.cursorPosition--;
                            }
                        }
                        break;
                    }
                case Key.Delete:
                    {
                        // Forward delete runs only when a character follows the cursor.
                        if (current.cursorPosition < current.currentText.Length)
                        {
                            DeleteSelectedText(current);

                        }
                        break;
                    }
                case Key.Left:
                    {
                        // Left and Right do not clamp; TextBlock clamps cursorPosition to between
                        // -1 and the length on its next editable call.
                        current.cursorPosition--;
                        break;
                    }
                case Key.Right:
                    {
                        current.cursorPosition++;
                        break;
                    }
                case Key.End:
                    {
                        current.cursorPosition = current.currentText.Length;
                        break;
                    }
                case Key.Home:
                    {
                        current.cursorPosition = 0;
                        break;
                    }

            }
        }

        private static void DeleteSelectedText(TextBlockData current)
        {
            //if there is a selection, delete it and move the cursor to its start; otherwise delete the character at the cursor
            if (current.cursorPosition <= current.currentText.Length && current.cursorPosition >= 0)
            {
                // The ends are ordered so that a selection dragged in either direction removes the
                // same range.
                int startIndex = Math.Min(current.selectionStart, current.selectionEnd);
                int endIndex = Math.Max(current.selectionStart, current.selectionEnd);
                if (startIndex != -1 && endIndex != -1)
                {
                    current.currentText.Remove(startIndex, endIndex - startIndex);
                    current.cursorPosition = startIndex;
                    current.selectionStart = -1;
                    current.selectionEnd = -1;
                }
                else
                {
                    // With no selection, the character at the cursor is removed: 'abcd' with the
                    // cursor at 1 becomes 'acd', and the cursor stays at 1.
                    string temp = current.currentText.ToString().Substring(0, current.cursorPosition);
                    temp += current.currentText.ToString().Substring(current.cursorPosition + 1);
                    current.currentText.Clear();
                    current.currentText.Append(temp);
                }
            }
        }
        /// <summary>
        /// Block waiting for the on-screen keyboard; one pending edit is tracked at a time across
        /// all blocks.
        /// </summary>
        static TextBlockData currentlyEditedItem = null;
        /// <summary>
        /// The block last looked up by TextBlock; the keyboard handlers, GetCursorIndex and
        /// GetCursorPosition all work on it.
        /// </summary>
        static TextBlockData current;
        static Dictionary<string, TextBlockData> textBlockData;
        static void Callback(IAsyncResult ar)
        {
            // Completes the on-screen keyboard dialog. Non-empty text replaces the buffer and
            // marks the block updated, while empty text leaves it as it was. isEditPending is
            // cleared in either case, so a later tap can open the dialog again.
            if (currentlyEditedItem != null)
            {
                string text = InputDialog.EndShowKeyboardInput(ar);
                if (!string.IsNullOrEmpty(text))
                {
                    currentlyEditedItem.currentText.Clear();
                    currentlyEditedItem.currentText.Append(text);
                    currentlyEditedItem.TypedText = text;
                    currentlyEditedItem.updated = true;
                }
                currentlyEditedItem.isEditPending = false;
                currentlyEditedItem = null;
            }
        }


        internal static bool TextBlock(StringBuilder value, RenderingContext context, int x, int y, int width, int height, int font, Color color, TextFormatFlags textFormatFlags, string id = null, bool editable = false, KeyboardType keyboardType = KeyboardType.Text)
        {
            Rectangle bounds = new Rectangle(x, y, width, height);

            // Created on first use, which is why ResetTextBlock checks for null.
            if (textBlockData == null)
            {
                textBlockData = new Dictionary<string, TextBlockData>();
            }

            if (string.IsNullOrEmpty(id) != true)
            {
                // A new id is seeded from value, and a read-only block is re-seeded from value on
                // every call so it shows the caller's current text.
                if (textBlockData.ContainsKey(id) == false)
                {
                    textBlockData[id] = new TextBlockData();
                    textBlockData[id].currentText = new StringBuilder(value.ToString());

                }
                current = textBlockData[id];
                if (editable == false)
                {
                    current.currentText = new StringBuilder(value.ToString());
                }
            }

            if (current != null && string.IsNullOrEmpty(id) == false)
            {
                if (current.focused == true && editable == false && current.updated == true)
                {
                    value.Clear();
                    value.Append(current.currentText);
                }

                // Records whether this call drew the block as editable.
                current.focused = editable;
            }


            if (editable)
            {
                var state = GetPressedState(ref bounds);
                if (state == ImmediateControlState.Down)
                {
                    // Touching restarts the blink cycle so the caret is visible while pressing.
                    blinkSw.Restart();
                }
                if (string.IsNullOrEmpty(id) == false)
                {
                    // A release inside the bounds opens the on-screen keyboard with the buffer,
                    // unless an edit is already pending; Callback applies the result later.
                    if (state == ImmediateControlState.Released && current.isEditPending == false)
                    {
                        currentlyEditedItem = current;
                        current.isEditPending = true;
                        InputDialog.BeginShowKeyboardInput("RenleLix", "Set Value", current.currentText.ToString(), Callback, current, false, null);
                    }
                    

                    // Physical keys edit the buffer on every editable call with an id, whether or
                    // not the block was tapped.
                    HandleKeyboardInput(current.currentText);

                    // Once updated, the buffer is copied into the caller's value on every call.
                    if (current.updated == true)
                    {
                        value.Clear();
                        value.Append(current.currentText);
                    }
                    Vector2 totalSize = context.MeasureString(font, current.currentText);
                    StringBuilder currentStr = new StringBuilder();

                    int cPos = 0;

                    if (state == ImmediateControlState.Down && current.focused == false)
                    {
                        current.focused = true;
                        current.TypedText = string.Empty;
                        current.currentText = new StringBuilder(value.ToString());
                    }
                    // Keeps the cursor between -1 (no caret) and the text length after key or
                    // touch moves.
                    current.cursorPosition = Math.Min(Math.Max(-1, current.cursorPosition), current.currentText.Length);
                    foreach (var kvp in actionsByID)
                    {
                        foreach (var action in kvp.Value)
                        {
                            if (bounds.Contains(action.Position))
                            {
                                // A release with equal ends clears the selection; otherwise the
                                // ends are reordered so that start holds the smaller index.
                                if (action.State == TouchLocationState.Released)
                                {
                                    if (current.selectionStart == current.selectionEnd)
                                    {
                                        current.selectionStart = -1;
                                        current.selectionEnd = -1;
                                    }
                                    else
                                    {
                                        int startIndex = Math.Min(current.selectionEnd, current.selectionStart);
                                        int endIndex = Math.Max(current.selectionEnd, current.selectionStart);
                                        current.selectionStart = startIndex;
                                        current.selectionEnd = endIndex;
                                    }
                                }
                                else if (action.State == TouchLocationState.Moved)
                                {
                                    currentStr.Clear();
                                    // A drag anchors the selection at the cursor the first time,
                                    // then moves the cursor and the selection end with the touch.
                                    if (current.selectionStart == -1)
                                    {
                                        current.selectionStart = current.cursorPosition;
                                    }
                                    int index = GetCursorIndex(context, totalSize, font, textFormatFlags, x, y, width, height, action.Position);
                                    current.cursorPosition = index;
                                    current.selectionEnd = index;
                                }
                                else if (action.State == TouchLocationState.Pressed)
                                {
                                    // A press clears any selection and places the cursor by hit
                                    // test; the cursor becomes -1 when the touch misses every
                                    // character of non-empty text.
                                    current.selectionEnd = -1;
                                    current.selectionStart = -1;
                                    currentStr.Clear();
                                    int index = GetCursorIndex(context, totalSize, font, textFormatFlags, x, y, width, height, action.Position);
                                    current.cursorPosition = index;
                                }
                            }
                        }
                    }
                    currentStr.Clear();
                    
                    // Vertical margin that centres the caret and the selection on the text height.
                    float yCalc = ((height - totalSize.Y) / 2);

                    

                    // The caret is shown for the first 500 ms of each 1000 ms blink cycle and is
                    // nudged one scaled pixel right of the measured position.
                    if (current.cursorPosition != -1 && (blinkSw.ElapsedMilliseconds < 500))
                    {
                        int cursorPositionIndex = Math.Min(current.currentText.Length, current.cursorPosition);
                        cPos = GetCursorPosition(context, x, width, font, textFormatFlags, totalSize, currentStr, cursorPositionIndex);

                        cPos += UIUtils.ScaleForCurrentDPI(1);

                        context.DrawLine(new Vector2(cPos, y + yCalc), new Vector2(cPos, y + height - yCalc), Color.White, UIUtils.ScaleForCurrentDPI(1));
                    }
                    if (blinkSw.ElapsedMilliseconds > 1000)
                    {
                        blinkSw.Restart();
                    }
                    // The selection highlight spans the measured X of its two ends, at the text's
                    // height.
                    if (current.selectionStart != current.selectionEnd)
                    {
                        currentStr.Clear();
                        int cPosStart = GetCursorPosition(context, x, width, font, textFormatFlags, totalSize, currentStr, Math.Min(current.selectionStart, current.selectionEnd));
                        currentStr.Clear();
                        int cPosEnd = GetCursorPosition(context, x, width, font, textFormatFlags, totalSize, currentStr, Math.Max(current.selectionStart, current.selectionEnd));

                        context.DrawRectangle(cPosStart, y + yCalc, cPosEnd - cPosStart, totalSize.Y, Color.Black, Color.Transparent, 1, 0, 0, 0, 0);
                    }
                    // The text is drawn after the caret and the highlight.
                    context.DrawString(current.currentText, x, y, width, height, font, color, textFormatFlags);

                }

            }
            else
            {
                context.DrawString(value, x, y, width, height, font, color, textFormatFlags);
            }
            // Returns the updated flag of current. For a call without an id, this is the block
            // left by an earlier call; when no block exists yet, it is false.
            return current?.updated == true;


        }

        /// <summary>
        /// Hit-tests a touch X against each character's span, placed as the text is aligned.
        /// Returns the nearer edge index, 0 for empty text, or -1 when X misses every character.
        /// </summary>
        private static int GetCursorIndex(RenderingContext context, Vector2 totalSize, int font, TextFormatFlags textFormatFlags, int x, int y, int width, int height, Vector2 mousePosition)
        {
            StringBuilder currentStr = new StringBuilder();
            int index = -1;
            List<Tuple<int, int>> cList = new List<Tuple<int, int>>();
           
            // X of index 0 under the current alignment, used as the origin for every span.
            int measurement = GetCursorPosition(context, x, width, font, textFormatFlags, totalSize, currentStr, 0);

            if (current.currentText.Length == 0)
            {
                return 0;
            }

            int prevMeasure = 0;
            // Each span runs from the width of the prefix before a character to the width
            // including it.
            for (int i = 0; i < current.currentText.Length; i++)
            {
                currentStr.Append(current.currentText[i]);
                Vector2 currentMeasure = context.MeasureString(font, currentStr);
                cList.Add(new Tuple<int, int>(prevMeasure, (int)(currentMeasure.X)));
                prevMeasure = (int)currentMeasure.X;
            }

            for (int i = 0; i < cList.Count; i++)
            {
                Tuple<int, int> item = cList[i];
                int minX = measurement + item.Item1;
                int maxX = measurement + item.Item2;
                int midPoint = ((minX + maxX) / 2);
                // A touch left of a character's midpoint selects the edge before it, right of it
                // the edge after. With origin 100 and 'ab' measuring 10 and 20, a touch at 107
                // lies in 100 to 110 past midpoint 105 and gives 1, while a touch at 118 gives 2.
                if (mousePosition.X >= minX && mousePosition.X <= maxX)
                {
                    if (mousePosition.X > midPoint)
                    {
                        index = i + 1;
                    }
                    else
                    {
                        index = i;
                    }
                }
            }


            return index;
        }

        /// <summary>
        /// Converts a character index to a screen X by measuring the prefix. Right-aligned text is
        /// offset by the free space to its left, centred text by half of it.
        /// </summary>
        private static int GetCursorPosition(RenderingContext context, float x, float width, int font, TextFormatFlags textFormatFlags, Vector2 totalSize, StringBuilder currentStr, int cursorIndex)
        {
            // currentStr must be empty on entry, since characters are appended to it; callers
            // clear it before each call.
            int cPos = 0;

            // The index is capped at the text length, and index 0 measures as 0 before alignment.
            cursorIndex = Math.Min(current.currentText.Length, cursorIndex);

            for (int i = 0; i < cursorIndex; i++)
            {
                currentStr.Append(current.currentText[i]);
                cPos = (int)context.MeasureString(font, currentStr).X;
            }

            // Centring is checked first, so it wins when both flags are set. Centred example: x 0,
            // width 200, text 100 wide and a prefix of 30 give 50 + 30 = 80.
            if ((textFormatFlags & TextFormatFlags.HorizontalCenter) == TextFormatFlags.HorizontalCenter)
            {
                cPos = (int)x + ((int)width - (int)totalSize.X) / 2 + cPos;
            }
            else if ((textFormatFlags & TextFormatFlags.Right) == TextFormatFlags.Right)
            {
                cPos = (int)x + (int)width - (int)totalSize.X + cPos;
            }
            else
            {
                cPos = cPos + (int)x;
            }

            return cPos;
        }



        internal static bool TextBlock(string value, RenderingContext context, float x, int y, float width, int height, int font, Color color, TextFormatFlags textFormatFlags, int id = -1, bool editable = false)
        {
            Rectangle bounds = new Rectangle((int)x, y, (int)width, height);

            // Read-only variant: it draws the string and reports whether a touch was released
            // inside its bounds this frame.
            var state = GetPressedState(ref bounds);
            context.DrawString(value, x, y, width, height, font, color, textFormatFlags);

            return (state == ImmediateControlState.Released);
        }
    }

}
