/*
 * Keeps a list of distinct nodes, while the edges live in each node's mEdges list. Adding an edge
 * registers both ends as nodes first. Null ends are ignored, and duplicate nodes or edges are
 * skipped. An undirected edge is stored as two directed ones.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------------
// The nodes of a graph and the edges between them (kept on the nodes).
//---------------------------------------------------------------------------
public class LbGraph
{
	protected List<LbGraphNode>	mNodes = new List<LbGraphNode>();

	public LbGraph() {}

	public void AddNode(LbGraphNode node)
	{
		if (node != null && !mNodes.Contains(node))
			mNodes.Add(node);
	}

	public void AddDirectedEdge(LbGraphNode from, LbGraphNode to)
	{
		if (from == null || to == null)
			return;

		AddNode(from);
		AddNode(to);
		if (!from.mEdges.Contains(to))
			from.mEdges.Add(to);
	}

	public void AddUndirectedEdge(LbGraphNode nodeA, LbGraphNode nodeB)
	{
		AddDirectedEdge(nodeA, nodeB);
		AddDirectedEdge(nodeB, nodeA);
	}
}
