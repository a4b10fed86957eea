using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Counts how often a message has been sent, so it can be offered again.
	/// </summary>
	public class ShortcutEntry
	{
		string name; // Display name of the shortcut

		MessageBase msg; // Message template
		int count = 0; // Number of times
		bool manual = false; // Manually created?

		// Display name of the shortcut
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		// Message template
		public MessageBase Message
		{
			get { return msg; }
			set { msg = value; }
		}

		// Number of times
		public int Count
		{
			get { return count; }
			set { count = value; }
		}

		// Manually created?
		public bool Manual
		{
			get { return manual; }
			set { manual = value; }
		}
	}

	public class MessageShortcutManager
	{
		Dictionary<string, ShortcutEntry> shortcutMessages; // Dictionary of shortcut messages

		ATCManager ATCManager;

		public MessageShortcutManager(ATCManager manager)
		{
			ATCManager = manager;
			shortcutMessages = new Dictionary<string, ShortcutEntry>();
		}

		public void Destroy()
		{
			ATCManager = null;
		}

		private void manager_MessageSent(object sender, ATCMessageReceivedEventArgs e)
		{
			AddMessageShortcut(e.Message);
		}

		public void AddMessageShortcut(MessageBase msg, bool manual = false)
		{
			// The clone is stripped of options so that messages differing only in options share
			// one shortcut.
			var msgClone = msg.Clone();
			msgClone.RemoveAllOptions ();

			var name = ATCMessageFormat.FormattedMessageString(msgClone.MessageString);

			// Lookup is by name and Manual flag, and the dictionary key combines both, so a
			// manual and an automatic entry with the same name are kept apart.
			var shortcut = shortcutMessages.FirstOrDefault(x=>x.Value.Name == name && x.Value.Manual == manual).Value;
			if (shortcut == null) 
			{
				shortcut = new ShortcutEntry ();
				shortcutMessages[(manual ? "manual:" : "auto:") + name] = shortcut;
			}

			// The message is kept only when the manager resolves an entity for the new message.
			if (ATCManager.GetEntity (msgClone) != null)
				shortcut.Message = msgClone;

			shortcut.Name = name;
			shortcut.Count++;
			// Once manual, an entry stays manual.
			shortcut.Manual = manual || (shortcut.Name == name && shortcut.Manual);
		}
	}
}
