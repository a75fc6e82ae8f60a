/*
 * Tracks waypoints that wrap grid path nodes and links them into loops through each waypoint's
 * mIdxConnectedTo slot index.
 */
using UnityEngine;

public class WaypointNodeTracker : PathNodeTracker<WaypointNode>
{
	/// <summary>
	/// Consecutive waypoints joined by a found path form a chain, and the chain's last waypoint
	/// links back to its start. If slots 0, 1 and 2 reach each other in turn and slot 3 is empty,
	/// the links are 0 to 1, 1 to 2 and 2 to 0.
	/// </summary>
	public void ConnectWaypoints(LbSearchBase<GridTile> search)
	{
		LbSearchSolution<GridTile> pathSolution = new LbSearchSolution<GridTile>();
		int chainStartIndex = -1;
		for (int i = 0; i < mList.Length; i++)
		{
			WaypointNode waypointNode = mList[i];
			if (waypointNode != null && waypointNode.mGridPathNode != null)
			{
				if (chainStartIndex == -1)
				{
					chainStartIndex = i;
				}
				WaypointNode reachableNext = null;
				if (i + 1 < mList.Length && mList[i + 1] != null && search.FindPath(waypointNode.mGridPathNode, mList[i + 1].mGridPathNode, ref pathSolution))
				{
					reachableNext = mList[i + 1];
				}
				if (reachableNext == null)
				{
					waypointNode.mIdxConnectedTo = chainStartIndex;
					chainStartIndex = -1;
				}
				else
				{
					waypointNode.mIdxConnectedTo = i + 1;
				}
			}
		}
	}

	/// <summary>
	/// Depends on ConnectWaypoints having set mIdxConnectedTo. Returns the grid tile of the linked
	/// waypoint, or null when location is not tracked.
	/// </summary>
	public GridTile NextAfter(GridTile location)
	{
		if (location != null)
		{
			for (int i = 0; i < mList.Length; i++)
			{
				WaypointNode waypointNode = mList[i];
				if (waypointNode != null && waypointNode.mGridPathNode == location)
				{
					WaypointNode connectedWaypoint = mList[waypointNode.mIdxConnectedTo];
					if (connectedWaypoint != null)
					{
						return connectedWaypoint.mGridPathNode;
					}
				}
			}
		}
		return null;
	}

	public int AddNodeAtIndex(PathNode location, int index)
	{
		if (location != null && LbUtil.INRANGE(index, 0, mList.Length - 1))
		{
			// Each call creates a new GameObject to host the waypoint that wraps location.
			GameObject gameObject = new GameObject($"Waypoint_{location.gameObject.name}");
			if (gameObject != null)
			{
				WaypointNode waypointNode = gameObject.AddComponent<WaypointNode>();
				if (waypointNode != null)
				{
					waypointNode.SetNode(location);
					return TrackNodeAtIndex(waypointNode, index);
				}
			}
		}
		return -1;
	}
}
