/*
 * Nodes are dequeued in the order they were reached, so the destination first comes off the queue
 * along a fewest-edge route. Each newly reached node records in mCameFrom the node it came from,
 * and that chain is walked back to fill the solution. Both buffers are cleared at the start and
 * end, so one instance can run repeated searches.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------------
// Breadth-first search: the path with the fewest edges. Hibernated nodes and
// nodes of other types are not walked through.
//---------------------------------------------------------------------------
public class LbSearchBreadthFirst<T> : LbSearchBase<T> where T : LbGraphNode
{
	protected Queue<T>				mOpen;
	protected Dictionary<T, T>		mCameFrom;

	public LbSearchBreadthFirst(int capacity)
	{
		mOpen = new Queue<T>(capacity);
		mCameFrom = new Dictionary<T, T>(capacity);
	}

	public override bool FindPath(T source, T destination, ref LbSearchSolution<T> solution)
	{
		if (solution == null)
			solution = new LbSearchSolution<T>();
		solution.Clear();

		if (source == null || destination == null)
			return false;

		mOpen.Clear();
		mCameFrom.Clear();
		mOpen.Enqueue(source);
		// The source's null predecessor is what stops the walk-back loop below.
		mCameFrom[source] = null;

		bool found = false;
		while (mOpen.Count > 0 && !found)
		{
			T node = mOpen.Dequeue();
			if (node == destination)
			{
				found = true;
				break;
			}

			foreach (LbGraphNode edge in node.mEdges)
			{
				T next = edge as T;
				if (next == null || mCameFrom.ContainsKey(next) || next.IsNodeHibernated())
					continue;

				mCameFrom[next] = node;
				mOpen.Enqueue(next);
			}
		}

		if (found)
		{
			// Walking from the destination back to the source and pushing each node leaves the
			// source on top: for A to B to C the pushes are C, B, A.
			for (T node = destination; node != null; node = mCameFrom[node])
				solution.mStack.Push(node);
		}

		mOpen.Clear();
		mCameFrom.Clear();
		return found;
	}
}
