/*
 * Spawn point that joins the path graph through a one-way edge to the nearest walkable grid tile
 * on the game board.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Path/Spawn Node")]
public class SpawnNode : PathNode
{
	public enum SpawnType
	{
		Generic,
		SurvivorOnly,
		ZombieOnly
	}

	public SpawnType spawnerType;

	public PathNode mNearestPathNode;

	public bool IsConnectedToPathGraph()
	{
		return mNearestPathNode != null;
	}

	public void ConnectToPathGraph(LbGraph pathGraph)
	{
		// When no walkable tile is found, no edge is added and the node stays unconnected.
		GridTile gridTile = MonoSingleton<GameControl>.Instance.mGameBoard.FindClosestWalkableGridTileTo(this);
		if (gridTile != null)
		{
			mNearestPathNode = gridTile;
			pathGraph.AddDirectedEdge(this, gridTile);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
