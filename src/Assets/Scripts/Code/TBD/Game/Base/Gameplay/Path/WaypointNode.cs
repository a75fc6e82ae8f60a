/*
 * Waypoint node whose positions come from a linked grid tile, or the origin when no tile is
 * linked.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Path/Waypoint")]
public class WaypointNode : PathNode
{
	public GridTile mGridPathNode;

	public int mIdxConnectedTo;

	public WaypointNode()
	{
		mGridPathNode = null;
		mIdxConnectedTo = 0;
	}

	public void SetNode(PathNode node)
	{
		// A node that is not a GridTile leaves the link null, so both position methods then return
		// Vector3.zero.
		mGridPathNode = node as GridTile;
		mIdxConnectedTo = 0;
	}

	public override Vector3 GetPosition()
	{
		if (mGridPathNode != null)
		{
			return mGridPathNode.GetPosition();
		}
		return Vector3.zero;
	}

	public override Vector3 GetGraphPosition(bool centered = true)
	{
		if (mGridPathNode != null)
		{
			return mGridPathNode.GetGraphPosition(centered);
		}
		return Vector3.zero;
	}
}
