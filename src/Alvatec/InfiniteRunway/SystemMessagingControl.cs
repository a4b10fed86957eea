/*
 * Shows system messages from the cockpit messaging service in one text block over a background
 * that flashes toward the message's severity color, and keeps an extended panel of the service's
 * messages merged by text. The constructor subscribes to the service's new-message and deletion
 * events, and Dispose removes the same two handlers. New messages enter currentMessages and
 * allMessages through SystemMessaging_NewMessage, either from the event or from AddMessage. Update
 * then picks currentMessage, draws its text and color, and decides when it is auto-read. In
 * important mode, driven each frame by the service's DisplayImportantMessages flag, the shown
 * message is the service's first message of ImportantMsgFilter type instead of the head of the
 * queue.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public partial class SystemMessagingControl : Grid
    {
        /// <summary>
        /// resetColor is the idle gray that flashes lerp from and that ResetInfoTextBlock and the
        /// click handler return to.
        /// </summary>
        Color resetColor;
        Color informationColor;
        Color warningColor;
        Color errorColor;

        /// <summary>
        /// Maps each severity to its background color; a severity outside these three keys would
        /// make the lookups in Update throw KeyNotFoundException.
        /// </summary>
        Dictionary<MessageType, Color> colorBySeverity;

        /// <summary>
        /// Messages queued for display; in normal mode the head becomes currentMessage, and
        /// deletions remove items by numeric ID.
        /// </summary>
        List<MessageItem> currentMessages;
        /// <summary>
        /// Every message received through SystemMessaging_NewMessage; Update drops entries whose ID
        /// the service no longer lists.
        /// </summary>
        List<MessageItem> allMessages;
        /// <summary>
        /// The message shown now; it stays until it leaves currentMessages, so a later arrival does
        /// not replace it.
        /// </summary>
        MessageItem currentMessage;

        TextBlock largeMessageTextBlock;

        UIControl backgroundRect;

        /// <summary>
        /// Severity passed to GetFirstMessageByType when important mode needs a message to show.
        /// </summary>
        public MessageType ImportantMsgFilter = MessageType.Error;
        Stopwatch timeoutWatch = Stopwatch.StartNew();
        /// <summary>
        /// This fallback timer lets a message be marked read after 10 seconds even without an
        /// explicit read.
        /// </summary>
        Stopwatch messageTimeoutWatch = Stopwatch.StartNew();//In case markMessageAsRead doesn't get called
        /// <summary>
        /// Time since the last flash start; Update turns it into the lerp factor for the
        /// background.
        /// </summary>
        Stopwatch flashWatch = Stopwatch.StartNew();
        /// <summary>
        /// Set from the service's flag at the start of each Update and from the modal dialog
        /// handler, so the dialog's value holds only until the next frame.
        /// </summary>
        bool showImportantMessages;

        public SystemMessagingControl()
            : base()
        {
            sizeProporton = 0.02f;

            currentMessages = new List<MessageItem>();
            allMessages = new List<MessageItem>();

            // The single text block sits in row 0, column 0 and shows either the current message
            // or a placeholder.
            Add(largeMessageTextBlock= new TextBlock(), 0, 0);

            // The reset gray matches informationColor channel for channel, so an information
            // message ends its flash on the same color the auto-read test in Update compares
            // against.
            resetColor = new Color(128, 128, 128, 255);
            informationColor = new Color(128, 128, 128, 255);
            warningColor = new Color(255, 150, 0, 255);
            errorColor = new Color(175, 0, 0, 255);
            flashColor = warningColor;

            colorBySeverity = new Dictionary<MessageType, Color>()
            {
                { MessageType.Information, informationColor },
                { MessageType.Warning, warningColor },
                { MessageType.Error, errorColor }
            };

            // Events are wired at construction, and Dispose unsubscribes them.
            Framework.Application.VirtualCockpit.SystemMessasing.NewMessage += SystemMessaging_NewMessage;
            Framework.Application.VirtualCockpit.SystemMessasing.MessageDeleted += SystemMessaging_MessageDeleted;

            // The panel is filled from whatever messages the service already holds when the
            // control is created.
            InitializeExtendedPanel();
        }

        private void backgroundRect_Clicked(object sender, EventArgs e)
        {
            // A click acts only outside important mode, checked both on this control's flag and on
            // the service's own flag.
            if (!showImportantMessages)
            {
                if (!Framework.Application.VirtualCockpit.SystemMessasing.DisplayImportantMessages)
                {
                    // The service is asked to advance, and the display returns to its idle look:
                    // gray background, larger font and gray text with its cascade removed.
                    Framework.Application.VirtualCockpit.SystemMessasing.ShowNextMessages();
                    backgroundRect.Background = resetColor;

                    timeoutWatch.Restart();

                    largeMessageTextBlock.FontSizeProportion = 0.0275f;
                    foreground = largeMessageTextBlock.Foreground = new Color(128, 128, 128, 255);
                    foreground.Cascade = null;

                    // Restarting here gives the next message a fresh 10-second auto-read window.
                    messageTimeoutWatch.Restart();
                }
            }
        }

        private void UIManager_ModalDialogChanged(object sender, EventArgs e)
        {
            // Important mode turns on whenever a modal dialog has a result, and the panel is
            // emptied so messages arriving meanwhile are appended one at a time in
            // SystemMessaging_NewMessage.
            ShowImportantMessages = UIManager.Instance.ModalDialogResult != DialogResult.None;

            if (UIManager.Instance.ModalDialogResult != DialogResult.None)
            {
                screenPanel.Clear();
            }
        }

        private void SystemMessagingControl_Tapped(object sender, EventArgs e)
        {
            if (Framework.Application.VirtualCockpit.SystemMessasing.DisplayImportantMessages)
            {
                Framework.Application.VirtualCockpit.SystemMessasing.MarkImportantMessagesAsRead();
            }
        }

        private void InitializeExtendedPanel()
        {
            // Messages with the same text are merged into one, keeping the first title and the
            // highest severity.
            var messages = Framework.Application.VirtualCockpit.SystemMessasing.Messages.GroupBy(m =>
                m.Message,
                (k, g) => new
                {
                    Title = g.First().Title,
                    Message = k,
                    Severity = g.OrderByDescending(m => m.Severity).First().Severity
                });

            // Highest severity first; these items use the message text as ID, not the numeric
            // message ID.
            foreach (var message in messages.OrderByDescending(m => m.Severity))
            {
                var messageItem = new MessageItem
                {
                    ID = message.Message,
                    Message = message.Message.Trim(),
                    Title = message.Title,
                };

                screenPanel.Add(new ExtendedContentItem() { Content = messageItem });
            }

            // A 3D skin forces the Register style; otherwise a shorter screen side above 1000
            // pixels picks Light, and a missing side counts as 0 and picks Dark.
            var style = Game.Use3DSkin ? UIStyleType.Register : (Application.MinSide.GetValueOrDefault() > 1000 ? UIStyleType.Light : UIStyleType.Dark);
            screenPanel.LoadUIStyle(UIManager.Instance.Style.GetModalPanelStyle(this, style));

            foreach (var item in screenPanel.Items)
            {
                var message = (MessageItem)item.Content;
                // Each title is filled into the template's titleTextBlock, which must exist or
                // First throws.
                message.Title = ((TextBlock)item.ContentTemplate.VisualTree.Items.First(t => t.ID != null && t.ID.ToString() == "titleTextBlock")).Text.Replace("$TITLENAME$", message.Title);
            }
        }

        public override void Dispose()
        {

            // Removing the handlers matters because the service's events keep a reference to this
            // control until they are taken off.
            Framework.Application.VirtualCockpit.SystemMessasing.NewMessage -= SystemMessaging_NewMessage;
            Framework.Application.VirtualCockpit.SystemMessasing.MessageDeleted -= SystemMessaging_MessageDeleted;

            largeMessageTextBlock.Dispose();

            base.Dispose();
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }

        private void SystemMessaging_NewMessage(object sender, MessageEventArgs e)
        {
            // The parameter name passed does not match the argument being checked.
            if (e.Message == null)
                throw new ArgumentNullException("messageItem");

            // A message ID already on screen is ignored, so duplicates do not restart the flash.
            if(currentMessages.FirstOrDefault(m=>m.ID == e.Message.MessageID) == null)
            {
                // Queued items keep the numeric MessageID, which is what
                // SystemMessaging_MessageDeleted and the allMessages pruning in Update compare
                // against.
                MessageItem message = new MessageItem()
                {
                    ID = e.Message.MessageID,
                    Title = e.Message.Title,
                    Message = e.Message.Message.Trim(),
                    Timeout = e.Message.Timeout,
                    Severity = e.Message.Severity,
                    Action = e.Message.Action
                };

                // The background is cleared first so the flash lerp in Update starts from
                // transparent.
                backgroundRect.Background = Color.Transparent;

                // Both watches restart so the new message gets a full flash ramp and a new idle
                // period.
                flashWatch.Restart();
                timeoutWatch.Restart();

                currentMessages.Add(message);
                allMessages.Add(message);

                // The smaller font marks an active message; the click handler switches back to
                // 0.0275.
                largeMessageTextBlock.FontSizeProportion = 0.022f;

                // The background is made visible even if ResetInfoTextBlock hid it in important
                // mode.
                backgroundRect.DisplayState = DisplayState.Visible;

                messageTimeoutWatch.Restart();

                // The text color is picked from background brightness; with a transparent
                // background the average is 0, so it becomes black.
                foreground = largeMessageTextBlock.Foreground = ((backgroundRect.Background.Red + backgroundRect.Background.Green + backgroundRect.Background.Blue) / 3) > 96 ? Color.White : Color.Black;
                foreground.Cascade = null;

                if (UIManager.Instance.ModalDialogResult == DialogResult.None)
                {
                    // Without a modal dialog the extended list is cleared and rebuilt later; with
                    // one, the message is appended straight away.
                    screenPanel.Clear();
                }
                else
                {
                    // Panel items use the trimmed text as ID, so SystemMessaging_MessageDeleted
                    // can match them against the deleted message's text.
                    var messageItem = new MessageItem
                    {
                        ID = e.Message.Message.Trim(),
                        Message = e.Message.Message.Trim(),
                        Title = e.Message.Title,
                    };

                    screenPanel.Add(new ExtendedContentItem() { Content = messageItem });
                }
            }
        }

        private void SystemMessaging_MessageDeleted(object sender, DeleteMessageEventArgs e)
        {
            // Only the queue is searched here, by numeric ID; allMessages is pruned later in
            // Update.
            var message = currentMessages.FirstOrDefault(m => m.ID == e.MessageID);
            if (message != null)
                currentMessages.Remove(message);

            // Without a modal dialog the panel is rebuilt from the service's remaining messages,
            // merged by text exactly as in InitializeExtendedPanel.
            if (UIManager.Instance.ModalDialogResult == DialogResult.None)
            {
                screenPanel.Clear();
                var messages = Framework.Application.VirtualCockpit.SystemMessasing.Messages.GroupBy(m =>
                    m.Message,
                    (k, g) => new
                    {
                        Title = g.First().Title,
                        Message = k,
                        Severity = g.OrderByDescending(m => m.Severity).First().Severity
                    });
                // ToArray materialises the grouping once before the items are added.
                foreach (var item in messages.OrderByDescending(m => m.Severity).ToArray())
                {
                    var messageItem = new MessageItem
                    {
                        ID = item.Message,
                        Message = item.Message.Trim(),
                        Title = item.Title,
                    };

                    screenPanel.Add(new ExtendedContentItem() { Content = messageItem });
                }
            }
            else if (screenPanel.Items.Count > 0)
            {
                // Removing at i without stepping back skips the element that moves into slot i.
                for (int i = 0; i < screenPanel.Items.Count; i++)
                {
                    var messageItem = (MessageItem)(screenPanel.Items[i]).Content;
                    if ((string)messageItem.ID == e.Message.Message)
                        screenPanel.RemoveAt(i);
                }
            }
        }

        public void AddMessage(int messageID, string message, string title, TimeSpan timeout, MessageType severity, Action action)
        {
            // Checked here because SystemMessaging_NewMessage trims the text and would fail on
            // null.
            if (message == null)
                throw new ArgumentNullException("message");

            // The call goes through the same handler as service events, with a null sender; the
            // wrapper ignores the argument the service's action takes and does nothing when action
            // is null.
            SystemMessaging_NewMessage(null, new MessageEventArgs(new Framework.SystemMessaging.Message()
            {
                MessageID = messageID,
                Message = message,
                Timeout = timeout,
                Severity = severity,
                Title = title,
                Action = (a) => { if (action != null) action(); }
            }));
        }

        /// <summary>
        /// Shows a placeholder: "Important Messages" with the background hidden in important mode,
        /// otherwise "Messages" over the gray background; the flash color and watch are reset as
        /// well.
        /// </summary>
        private void ResetInfoTextBlock()
        {
            flashColor = warningColor;
            flashWatch.Restart();

            largeMessageTextBlock.FontSizeProportion = 0.022f;
            largeMessageTextBlock.Text = Framework.Application.VirtualCockpit.SystemMessasing.DisplayImportantMessages ? "Important Messages" : "Messages";
            backgroundRect.DisplayState = Framework.Application.VirtualCockpit.SystemMessasing.DisplayImportantMessages ? DisplayState.Hidden : DisplayState.Visible;
            backgroundRect.Background = resetColor;
        }

        public override void Update(float p)
        {
            // The service's flag is read again every frame, replacing any value set by the modal
            // dialog handler.
            ShowImportantMessages = Framework.Application.VirtualCockpit.SystemMessasing.DisplayImportantMessages;
            if (showImportantMessages)
            {
                // The shown message is kept while it stays queued; otherwise the service's first
                // message of ImportantMsgFilter type is matched by numeric ID, and currentMessage
                // keeps its old value when the service returns none.
                if(currentMessage == null || currentMessages.Contains(currentMessage) == false)
                {
                    var messageItem = Framework.Application.VirtualCockpit.SystemMessasing.GetFirstMessageByType(ImportantMsgFilter);
                    if (messageItem != null)
                        currentMessage = currentMessages.FirstOrDefault(m => m.ID == messageItem.MessageID);
                }

                if(currentMessage == null)
                {
                    ResetInfoTextBlock();
                }
                else
                {
                    largeMessageTextBlock.Text = currentMessage.Message;
                    // In important mode the background takes the full severity color at once,
                    // without the flash ramp.
                    backgroundRect.Background = colorBySeverity[currentMessage.Severity];
                }

                // In important mode the idle timer is held at zero.
                timeoutWatch.Restart();
            }
            else
            {
                if (currentMessages.Count == 0)
                {
                    // When nothing is queued, the list is refilled from the framework's merged
                    // messages, which keep text as their ID.
                    var messages = Framework.Application.VirtualCockpit.SystemMessasing.Messages.GroupBy(m =>
                        m.Message,
                        (k, g) => new
                        {
                            Title = g.First().Title,
                            Message = k,
                            Severity = g.OrderByDescending(m => m.Severity).First().Severity
                        });

                    foreach (var message in messages.OrderByDescending(m => m.Severity))
                    {
                        var messageItem = new MessageItem
                        {
                            ID = message.Message,
                            Message = message.Message.Trim(),
                            Title = message.Title,
                        };
                        currentMessages.Add(messageItem);
                    }
                }

                // A copy is iterated so entries can be removed during the loop.
                foreach (var message in allMessages.ToArray())
                {
                    // Entries are compared by numeric ID with the service's current messages.
                    if (!Framework.Application.VirtualCockpit.SystemMessasing.Messages.Any(m => m.MessageID == message.ID))
                    {
                        allMessages.Remove(message);
                    }
                }

                // The head of the queue is taken only when nothing valid is shown, for example
                // after the shown message was deleted.
                if (currentMessage == null || currentMessages.Contains(currentMessage) == false)
                {
                    if (currentMessages.Count > 0)
                        currentMessage = currentMessages[0];
                    else
                        currentMessage = null;
                }

                if (currentMessage == null)
                {
                    ResetInfoTextBlock();
                }
                else
                {
                    // The text follows currentMessage; for the background below, a warning at 0.75
                    // s gives a factor of 0.75*2-1 = 0.5, halfway from gray to orange.
                    largeMessageTextBlock.Text = currentMessage.Message;
                    // The flash ramps up between 0.5 and 1 second and holds full severity after
                    // that; before 0.5 s the lerp factor is negative.
                    backgroundRect.Background = Color.Lerp(resetColor, colorBySeverity[currentMessage.Severity], (float)(flashWatch.Elapsed.TotalSeconds>=1.0f ? 1.0f : (flashWatch.Elapsed.TotalSeconds*2f) - 1.0f));
                }

                if(currentMessage != null && largeMessageTextBlock.ActualText!= currentMessage.Message)
                    largeMessageTextBlock.Text = currentMessage.Message;

                // Auto-read needs 10 seconds, framework auto-marking off, and the background back
                // at the reset color.
                if (messageTimeoutWatch.Elapsed.TotalSeconds >= 10.0f && Framework.Application.VirtualCockpit.SystemMessasing.MarkMessagesAsRead==false && backgroundRect.Background.Equals(resetColor))
                    markMessageAsRead(currentMessage);

            }

            base.Update(p);
        }

        /// <summary>
        /// Set-only; Update and the click handler read the backing field.
        /// </summary>
        public bool ShowImportantMessages
        {
            set
            {
                showImportantMessages = value;
            }
        }
    }
}
