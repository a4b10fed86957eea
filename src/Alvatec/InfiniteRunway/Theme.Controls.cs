using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The current theme's control settings: the jog control's defaults, the frame time the
    /// controls count their presses in, and the touch timings.
    /// </summary>
    public partial class Theme
    {
        public static Theme Current => ThemeManager.Shared.Theme;

        public static Color Black = Color.Black;
        public static Color White => WHITE;
        public static Color DarkGray = Color.DarkGray;

        public JogControlSettings JogControl { get; } = new JogControlSettings();

        public UpdateThreadSettings UpdateThread { get; } = new UpdateThreadSettings();

        public TouchInputSettings TouchInput { get; } = new TouchInputSettings();

        public class JogControlSettings
        {
            public int SwipeThreshold = 20;
            public int DefaultIndex = 0;
            public bool ShowBackground = true;
            public bool ShowOutline = true;
            public float FadeInSpeed = 8;
            public float FadeOutSpeed = 4;
            public ControlAnimation ClickAnimation = new ControlAnimation { Duration = 0.2f };
        }

        public class UpdateThreadSettings
        {
            /// <summary>
            /// One frame of the game's fixed 60 Hz step.
            /// </summary>
            public int GameTimeMilliseconds = 16;
        }

        public class TouchInputSettings
        {
            /// <summary>
            /// The same 300 ms after which UIControl takes a press as a long press.
            /// </summary>
            public int LongPressTime = 300;
            public int BrowseTime = 1000;
        }
    }
}
