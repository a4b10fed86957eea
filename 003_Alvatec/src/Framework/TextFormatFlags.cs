using System;

namespace Alvatec.Framework
{
	/// <summary>
	/// Single-bit values that combine with |. Default is zero and sets no flag.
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
	}
}
