using UnityEngine;

public class WaypointNodeTracker : PathNodeTracker<WaypointNode>
{
	public void ConnectWaypoints(LbSearchBase<GridTile> search)
	{
		LbSearchSolution<GridTile> pathSolution = new LbSearchSolution<GridTile>();
		int num = -1;
		for (int i = 0; i < mList.Length; i++)
		{
			WaypointNode waypointNode = mList[i];
			if (waypointNode != null && waypointNode.mGridPathNode != null)
			{
				if (num == -1)
				{
					num = i;
				}
				WaypointNode waypointNode2 = null;
				if (i + 1 < mList.Length && mList[i + 1] != null && search.FindPath(waypointNode.mGridPathNode, mList[i + 1].mGridPathNode, ref pathSolution))
				{
					waypointNode2 = mList[i + 1];
				}
				if (waypointNode2 == null)
				{
					waypointNode.mIdxConnectedTo = num;
					num = -1;
				}
				else
				{
					waypointNode.mIdxConnectedTo = i + 1;
				}
			}
		}
	}

	public GridTile NextAfter(GridTile location)
	{
		if (location != null)
		{
			for (int i = 0; i < mList.Length; i++)
			{
				WaypointNode waypointNode = mList[i];
				if (waypointNode != null && waypointNode.mGridPathNode == location)
				{
					WaypointNode waypointNode2 = mList[waypointNode.mIdxConnectedTo];
					if (waypointNode2 != null)
					{
						return waypointNode2.mGridPathNode;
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
