namespace Alvatec.InfiniteRunway
{
	using ProtoBuf;

	/// <summary>
	/// Values 111 to 116 are the wire form. The three Terminating kinds end an open path, and the
	/// two ImplicitLoopClose kinds close the path back to its first node.
	/// </summary>
	[ProtoContract]
	public enum NodeType : int
	{
		/// <summary>Plot the node. It x,y,z does not require any special evaluation.</summary>
		[ProtoEnum]
		Node = 111,
		/// <summary>Evaluate a bezier curve toward this node. It's x,y,z requires special evaluation.</summary>
		[ProtoEnum]
		BezierNode = 112,
		/// <summary>Plot the node, then a line from the last node back to the first node.</summary>
		[ProtoEnum]
		ImplicitLoopCloseNode = 113,
		/// <summary>
		/// Evaluate a bezier curve toward this node, then evaluate a bezier curve from this node back to the first.
		/// This operation's x,y,z requires special evaluation.
		/// </summary>
		[ProtoEnum]
		BezierImplicitLoopCloseNode = 114,
		/// <summary>Plot the node is the last node in the set of nodes not to be closed implicitly.</summary>
		[ProtoEnum]
		TerminatingNode = 115,
		/// <summary>
		/// Evaluate a bezier curve toward this node then plot the node. It's x,y,z requires special evaluation. It is
		/// the last node in the sequence not to be closed implicitly.
		/// </summary>
		[ProtoEnum]
		TerminatingBezierNode = 116,
		/// <summary>The scenery editor's names: the row codes above, and the kinds that only its own paths use.</summary>
		[ProtoEnum]
		SimpleLine = Node,
		[ProtoEnum]
		Curve = BezierNode,
		[ProtoEnum]
		CurveStart = BezierNode,
		[ProtoEnum]
		LineEnd = ImplicitLoopCloseNode,
		[ProtoEnum]
		Stop = ImplicitLoopCloseNode,
		[ProtoEnum]
		CurveEnd = BezierImplicitLoopCloseNode,
		[ProtoEnum]
		StopCurve = BezierImplicitLoopCloseNode,
		[ProtoEnum]
		OpenLineEnd = TerminatingNode,
		/// <summary>A path's plain point, and the point that closes a pavement's shape or hole.</summary>
		[ProtoEnum]
		End = Node,
		[ProtoEnum]
		Last = ImplicitLoopCloseNode,
		[ProtoEnum]
		Start = 200,
		[ProtoEnum]
		StartCurve = 201,
		[ProtoEnum]
		Taxipoint = 202,
		[ProtoEnum]
		CornerSmooth = 203,
		[ProtoEnum]
		CornerMedium = 204
	}
}
