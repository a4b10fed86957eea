/*
 * Option enums for the clipping library: the boolean operation, the fill rule, subject or clip
 * role, and the join and end styles used when offsetting; Direction and EdgeSide are internal.
 */
using System.Runtime.CompilerServices;

namespace ClipperLib {
	public enum ClipType {
		ctIntersection,
		ctUnion,
		ctDifference,
		ctXor
	}
	internal enum Direction {
		dRightToLeft,
		dLeftToRight
	}
	internal enum EdgeSide {
		esLeft,
		esRight
	}
	public enum EndType {
		etClosedPolygon,
		etClosedLine,
		etOpenButt,
		etOpenSquare,
		etOpenRound
	}
	public enum JoinType {
		jtSquare,
		jtRound,
		jtMiter
	}
	public enum PolyFillType {
		pftEvenOdd,
		pftNonZero,
		pftPositive,
		pftNegative
	}
	public enum PolyType {
		ptSubject,
		ptClip
	}
}
