/*
 * Defines a selection entry holding a colour, index, enabled flag, sending flag and text, plus
 * three subtypes that add no state; only ResendLastMessageEntry changes behaviour, by overriding
 * IsSending.
 */
using System;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public partial class SelectionEntry
	{
		private Microsoft.Xna.Framework.Color color;
		private int index;
		private bool enabled;
		private bool isSending;

		/// <summary>
		/// Color, Index and Enabled are write-only, so callers can set them but not read them back.
		/// </summary>
		public Color Color { set => color = value; }
		public int Index { set => index = value; }
		public virtual Boolean IsSending { get => isSending; private set => isSending = value; }
		public Boolean Enabled { set { enabled = value; } }
		public string Text { get; set; }

		public SelectionEntry()
		{
		}
	}

	public class BackItemSelectionEntry : SelectionEntry
	{
		public BackItemSelectionEntry() : base()
		{
		}
	}

	public class ResendLastMessageEntry : SelectionEntry
	{
		/// <summary>
		/// Hides the base setter so this entry always reports sending.
		/// </summary>
		public override Boolean IsSending => true;

		public ResendLastMessageEntry() : base()
		{
		}
	}
	
	public class SendSelectionEntry : SelectionEntry
	{
		public SendSelectionEntry() : base()
		{
		}
	}
}
