using System;

namespace Alvatec.Framework
{
	/// <summary>
	/// Single-bit values that combine with |, and other names for them. Default is zero and sets no
	/// flag.
	/// </summary>
	[Flags]
	public enum TextFormatFlags : int
	{
		Default = 0x0,
		WordBreak = 0x1,
		WordEllipsis = 0x2,
		NoClipping = 0x4,
		Left = 0x8,
		Right = 0x10,
		Top = 0x20,
		Bottom = 0x40,
		HorizontalCenter = 0x80,
		VerticalCenter = 0x100,
		NoPadding = 0x200,
		// Other names the callers use for the same flags.
		Center = HorizontalCenter,
		CenterHorizontal = HorizontalCenter,
		HCenter = HorizontalCenter,
		HorizontalAlign = HorizontalCenter,
		Middle = VerticalCenter,
		CenterVertical = VerticalCenter,
		VCenter = VerticalCenter,
		VerticalAlign = VerticalCenter,
		LeftAlign = Left,
		RightAlign = Right,
		RightBottom = Right | Bottom,
		WordWrap = WordBreak,
		EndEllipsis = WordEllipsis,
		NoClip = NoClipping,
	}
}
