/*
 * Static entry point for a report alert taking a title, message, reason, initiator and XNA color,
 * with one static Grid field for the alert.
 */
using Alvatec.Framework;
using Alvatec.PRIRETRO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway {
    class ReportControl
    {
        public static void Show(string titleText, string messageText, string reason, string initiator, Microsoft.Xna.Framework.Color color)
        {
        }

        /// <summary>
        /// Static, so at most one alert grid is referenced across all calls.
        /// </summary>
        private static Grid alert;
    }
}
