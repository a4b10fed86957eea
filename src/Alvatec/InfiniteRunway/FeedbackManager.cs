/*
 * Opens web pages in the device browser: a fixed forum page for feedback, or a knowledge-base
 * article chosen by the caller's topic. Both static methods build a WebBrowserTask holding the
 * target Uri and call Show, and the constructor does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Alvatec.Framework;
using Alvatec.Framework.Drawing;
using WebBrowserTask = Xamarin.WebBrowserTask;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Color = Microsoft.Xna.Framework.Color;

namespace Alvatec.InfiniteRunway
{
    public class FeedbackManager
    {
        public FeedbackManager()
        {
        }

        public static void SendFeedback()
        {
            var task = new WebBrowserTask()
            {
                Uri = new Uri("http://forum.example/forums/135928-renlelix"),
            };

            task.Show();
        }

        public static void GetHelp(string topic)
        {
            // The topic is appended as-is as the last path segment, so a topic of "abc" opens the
            // article path ending in "/abc"; the Uri constructor throws if the joined text is not
            // a valid URI.
            Uri url = new Uri("http://feedback.example/knowledgebase/articles/" + topic);

            var task = new WebBrowserTask()
            {
                Uri = url,
            };

            task.Show();
        }
    }
}
