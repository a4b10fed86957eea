/*
 * Base lesson script that exposes its startLocation as the Situation RenleLixScript requires, and
 * shows messages using one display timeout shared by all lessons. The timeout, highlight flag and
 * highlight canvases are static, so every lesson instance reads and writes the same values.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class LessonBase : RenleLixScript
    {
        protected static float InfoBubbleTimeout;
        protected SituationStartLocation startLocation;

        protected static bool showHighlightArea;
        protected static Canvas HighlightCanvas1;
        protected static Canvas HighlightCanvas2;
        protected static Canvas HighlightCanvas3;

        public override SituationStartLocation Situation => startLocation;

        public LessonBase()
        {
        }

        /// <summary>
        /// Shows a message on the user interface.
        /// </summary>
        /// <param name="message">The message to show.</param>
        protected void ShowMessage(string message)
        {
            // Passes the shared static InfoBubbleTimeout, so every lesson's messages use one
            // duration, and changing it affects all lessons at once.
            base.ShowMessage(message, InfoBubbleTimeout);
        }

        public override void Start()
        {
        }

        public static void HighlightArea(Rectangle rectangle, float timeout)
        {

        }

        public static void HighlightControl(string name)
        {

        }

        public static void HighlightControl(string name, float timeout)
        {

        }

        float time;

        public override void Update(float dt)
        {
        }
    }
}
