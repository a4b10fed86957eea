/*
 * Shows system messages in a translucent, bordered panel with a header line, fed by the global
 * SystemMessaging.NewMessage event. AddMessage merges duplicates by text, keeps the active list
 * sorted by severity and plays a beep. Each Update drops expired messages, shows the entry that
 * sorts last and blinks the text for non-zero severities. Render draws the border and header
 * divider over the children. The panel hides when no message is active, and the whole control
 * hides while the aircraft is crashed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Alvatec.Framework;
using Alvatec.Framework.Drawing;
using Alvatec.Framework.Audio;
using Alvatec.InfiniteRunway.Core;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Diag = System.Diagnostics;

namespace Alvatec.InfiniteRunway
{
    public class SystemMessageControl : ContainerControl
    {
        /// <summary>
        /// Static, so every instance shares one sound, loaded by the first constructor that finds
        /// it null.
        /// </summary>
        protected static Sound beepSound;
        private Color informationColor = Color.Violet;
        private Color warningColor = new Color(255, 201, 112);
        private Color errorColor = new Color(255, 44, 44);

        private MessageItem currentMessage;
        /// <summary>
        /// Filled in the constructor for the three known severities; the lookup in Update throws
        /// for any other severity value.
        /// </summary>
        private Dictionary<MessageSeverity, Color> colorBySeverity = new Dictionary<MessageSeverity, Color>();
        /// <summary>
        /// Active messages in ascending Severity order; the last entry is the one displayed.
        /// </summary>
        private List<MessageItem> currentMessages = new List<MessageItem>();
        /// <summary>
        /// History of added entries, capped at 15 by dropping the oldest.
        /// </summary>
        private List<MessageItem> allMessages = new List<MessageItem>();
        private TextBlock textblock = new TextBlock();
        private TextBlock headerTextblock = new TextBlock();
        private Canvas backgroundCanvas;
        private Diag.Stopwatch messageTimeoutWatch = Diag.Stopwatch.StartNew();
        /// <summary>
        /// Measures time since the last blink toggle and is restarted on each toggle.
        /// </summary>
        private Diag.Stopwatch flashWatch = Diag.Stopwatch.StartNew();

        public SystemMessageControl(Microsoft.Xna.Framework.Rectangle bounds)
        {
            colorBySeverity[MessageSeverity.Information] = informationColor;
            colorBySeverity[MessageSeverity.Warning] = warningColor;
            colorBySeverity[MessageSeverity.Error] = errorColor;
            
            backgroundCanvas = new Canvas();
            backgroundCanvas.BackgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.75f);
            backgroundCanvas.ShowBackground = true;
            backgroundCanvas.Bounds = bounds;
            backgroundCanvas.Visibility = true;
            AddChild(backgroundCanvas);

            headerTextblock.Bounds = new Microsoft.Xna.Framework.Rectangle(2, 2, bounds.Width - 4, UIUtils.ScaleForCurrentResolution(20));
            headerTextblock.Visibility = true;
            headerTextblock.TextAlignment = Alvatec.Framework.HorizontalAlignment.Center;
            headerTextblock.Font = UIUtils.GetFontForCurrentResolution("SegoeWP", 8);
            headerTextblock.TextWrapping = TextWrapping.Wrap;
            headerTextblock.Text = "MESSAGES";
            backgroundCanvas.AddChild(headerTextblock);

            // The text block fills the panel below the header with a 2-pixel inset, e.g. 200x100
            // bounds and a 20-pixel header give (2, 22) at size 196x76; Render later recomputes
            // this with a 15-unit header.
            textblock.Bounds = new Microsoft.Xna.Framework.Rectangle(2, headerTextblock.Bounds.Height + 2, bounds.Width - 4, bounds.Height - 4 - headerTextblock.Bounds.Height);
            textblock.Visibility = true;
            textblock.TextAlignment = Alvatec.Framework.HorizontalAlignment.Center;
            textblock.Font = UIUtils.GetFontForCurrentResolution("SegoeWP", 8);
            textblock.TextWrapping = TextWrapping.Wrap;
            backgroundCanvas.AddChild(textblock);
            
            // The event is static, so Dispose must remove this handler or the control stays
            // referenced and keeps receiving messages.
            SystemMessaging.NewMessage += new EventHandler<MessageEventArgs>(SystemMessaging_NewMessage);

            // Hidden until Update finds an active message.
            backgroundCanvas.Visibility = false;

            if (beepSound == null)
            {
                beepSound = InfiniteRunwayGame.Instance.Audio.LoadSound("Sounds/Beep_01");
                beepSound.Is3d = false;
                beepSound.IsLooped = false;
                beepSound.Volume = 1.0f;
            }
        }

        public override void Dispose()
        {
            // Removing a new delegate works because delegate equality compares target and method,
            // not instance.
            SystemMessaging.NewMessage -= new EventHandler<MessageEventArgs>(SystemMessaging_NewMessage);
            base.Dispose();
        }

        public override void Render(RenderingContext context)
        {
            // Children render first, so the border and divider end up on top of them.
            base.Render(context);

            // Layout is recomputed every frame so the text blocks follow any change to the panel's
            // bounds.
            headerTextblock.Bounds = new Microsoft.Xna.Framework.Rectangle(2, 2, backgroundCanvas.Bounds.Width - 4, UIUtils.ScaleForCurrentResolution(15));
            textblock.Bounds = new Microsoft.Xna.Framework.Rectangle(2, headerTextblock.Bounds.Height + 2, backgroundCanvas.Bounds.Width - 4, backgroundCanvas.Bounds.Height - 4 - headerTextblock.Bounds.Height);

            if (backgroundCanvas.Visibility)
            {
                context.DrawRectangle(backgroundCanvas.TransformedBounds, Color.Transparent, Color.White, 2.0f);

                Vector2 start = new Vector2(backgroundCanvas.Bounds.X, headerTextblock.TransformedBounds.Bottom);
                Vector2 end = new Vector2(backgroundCanvas.Bounds.Right, headerTextblock.TransformedBounds.Bottom);

                context.DrawLine(start, end, Color.White, 2.0f);
            }
        }

        private void SystemMessaging_NewMessage(Object sender, MessageEventArgs e)
        {
            AddMessage(e.Message, e.Title, e.Timeout, e.Severity);
        }

        public void AddMessage(string message, string title, TimeSpan timeout, MessageSeverity severity)
        {
            // A repeated text only restarts its timeout and returns early, so it plays no beep,
            // changes no header and adds nothing to the history.
            MessageItem existing = currentMessages.Where (x => string.Compare(x.Message, message) == 0).FirstOrDefault();
            if (existing != null)
            {
                existing.ResetTimeout();
                return;
            }

            currentMessages.Add(new MessageItem()
            {
                Message = message,
                Severity = severity,
                Timeout = timeout
            });

            // OrderBy is stable, so a new message goes after existing ones of equal Severity; one
            // with a lower Severity value sorts before the displayed entry, which stays shown.
            currentMessages = currentMessages.OrderBy(x => x.Severity).ToList();
            allMessages.Add(currentMessages.Last());

            // A single header is shared, so each new message replaces the title; null or empty
            // restores the default.
            if (string.IsNullOrEmpty(title))
            {
                headerTextblock.Text = "MESSAGES";
            }
            else
            {
                headerTextblock.Text = title;
            }

            if (allMessages.Count > 15)
            {
                allMessages.RemoveAt(0);
            }

            // Stopping first restarts the beep from the beginning when messages arrive in quick
            // succession.
            InfiniteRunwayGame.Instance.Audio.Stop(beepSound);
            InfiniteRunwayGame.Instance.Audio.Play(beepSound);
        }
        
        public override void Update(float p)
        {
            bool hasTimedOut = false;
            for (int i = 0; i < currentMessages.Count; i++)
            {
                MessageItem item = currentMessages[i];
                if (item.HasTimedOut)
                {
                    hasTimedOut = true;
                    currentMessages.RemoveAt(i);
                    // Stepping back keeps the element that shifted into index i from being
                    // skipped.
                    i--;
                }
            }

            if (currentMessages.Any())
            {
                // The text and color are refreshed only after an expiry or when the last entry is
                // not the one currently shown.
                if (hasTimedOut || currentMessage == null || !currentMessages.Last().Equals(currentMessage))
                {
                    currentMessage = currentMessages.Last();

                    textblock.Text = currentMessage.Message;
                    textblock.Foreground = colorBySeverity[currentMessage.Severity];
                }
            }
            else
            {
                textblock.Visibility = false;
                currentMessage = null;
            }

            if (currentMessage != null)
            {
                backgroundCanvas.Visibility = true;

                // The zero severity value shows steadily; others blink, toggling after 200 ms for
                // errors and 400 ms otherwise, so an error completes one on-off cycle in about 400
                // ms.
                if (currentMessage.Severity > 0)
                {
                    int flashOffset = currentMessage.Severity == MessageSeverity.Error ? 200 : 400;
                    if (flashWatch.ElapsedMilliseconds > flashOffset)
                    {
                        textblock.Visibility = !textblock.Visibility;
                        flashWatch.Reset();
                        flashWatch.Start();
                    }
                }
                else
                {
                    textblock.Visibility = true;
                }
            }
            else
            {
                backgroundCanvas.Visibility = false;
            }

            // Applied after the panel logic so a crash hides the control whatever message is
            // active; base.Update still runs.
            this.Visibility = !SimInterface.Instance.Aircraft.State.IsCrashed;

            base.Update(p);
        }
    }

}
