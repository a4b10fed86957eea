using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// This frame's fingers and keys for the UI. BeginInput reads the fingers (TouchLayer: the
    /// mouse on the desktop) and BeginKeyInput the keyboard, once a frame; each Begin/Next/End
    /// walk then hands the frame's events out in order.
    /// </summary>
    public class InputManager
    {
        public static InputManager Manager = new InputManager();

        private List<TouchActionEventArgs> touches = new List<TouchActionEventArgs>();
        private List<KeyEvent> keys = new List<KeyEvent>();
        private KeyboardState previousKeyboard;
        private static readonly HashSet<Keys> keysDownSinceFrame = new HashSet<Keys>();

        /// <summary>
        /// This frame's keyboard: the keys held now and those pressed since the last frame, even where they were
        /// let go before it (a tap shorter than a frame). NextFrame reads it once a frame.
        /// </summary>
        public static KeyboardState FrameKeyboard { get; private set; }

        public static void KeyDown(object sender, InputKeyEventArgs e)
        {
            keysDownSinceFrame.Add(e.Key);
        }

        public static void NextFrame()
        {
            keysDownSinceFrame.UnionWith(Keyboard.GetState().GetPressedKeys());
            FrameKeyboard = new KeyboardState(new List<Keys>(keysDownSinceFrame).ToArray());
            keysDownSinceFrame.Clear();
        }

        private class Session
        {
            public int Index;
        }

        public object BeginInput()
        {
            TouchLayer.Instance.Update();
            touches = TouchLayer.Instance.ListTouchEvents();
            return new Session();
        }

        public bool NextEvent(object session, out TouchInput touch)
        {
            var walk = (Session)session;
            touch = walk.Index < touches.Count ? ToInput(touches[walk.Index]) : default(TouchInput);
            return walk.Index++ < touches.Count;
        }

        public void EndInput(object session)
        {
        }

        public object BeginKeyInput()
        {
            KeyboardState keyboard = FrameKeyboard;
            keys.Clear();
            foreach (Keys key in keyboard.GetPressedKeys())
                if (previousKeyboard.IsKeyUp(key))
                    keys.Add(new KeyEvent(key, KeyInputState.Pressed));
            foreach (Keys key in previousKeyboard.GetPressedKeys())
                if (keyboard.IsKeyUp(key))
                    keys.Add(new KeyEvent(key, KeyInputState.Released));
            previousKeyboard = keyboard;
            bool shift = keyboard.IsKeyDown(Keys.LeftShift) || keyboard.IsKeyDown(Keys.RightShift);
            foreach (KeyEvent keyEvent in keys)
                if (keyEvent.State == KeyInputState.Pressed)
                    GameTextInput.KeyPressed(keyEvent.Key, shift);
            return new Session();
        }

        public bool NextKeyEvent(object session, out KeyEvent keyEvent)
        {
            var walk = (Session)session;
            keyEvent = walk.Index < keys.Count ? keys[walk.Index] : default(KeyEvent);
            return walk.Index++ < keys.Count;
        }

        public void EndKeyInput(object session)
        {
        }

        public object BeginCapture()
        {
            return new Session();
        }

        public bool NextCapture(object session, ref TouchActionEventArgs capture)
        {
            var walk = (Session)session;
            if (walk.Index >= touches.Count)
                return false;
            capture = touches[walk.Index++];
            return true;
        }

        /// <summary>
        /// Whether there was any finger to hand out.
        /// </summary>
        public bool EndCapture(object session)
        {
            return touches.Count > 0;
        }

        public object BeginOutput()
        {
            return new Session();
        }

        public bool NextOutput(object session, out TouchInput touch)
        {
            return NextEvent(session, out touch);
        }

        public bool EndOutput(object session)
        {
            return touches.Count > 0;
        }

        /// <summary>
        /// The event of the finger with this ID this frame, or null.
        /// </summary>
        public TouchActionEventArgs Find(int id)
        {
            return touches.Find(t => t.ID == id);
        }

        /// <summary>
        /// Lets go of every finger, so a touch that opened something does not act on it too.
        /// </summary>
        public void ClearTouchInputs()
        {
            foreach (var touch in touches)
                TouchLayer.Instance.ReleaseTouchEvent(touch);
            touches.Clear();
        }

        private static TouchInput ToInput(TouchActionEventArgs touch)
        {
            var state = touch.State == TouchLocationState.Pressed ? TouchInputState.Pressed
                : touch.State == TouchLocationState.Released ? TouchInputState.Released
                : touch.State == TouchLocationState.Moved ? TouchInputState.Moved : TouchInputState.Cancelled;
            return new TouchInput(touch.ID, state);
        }
    }
}
