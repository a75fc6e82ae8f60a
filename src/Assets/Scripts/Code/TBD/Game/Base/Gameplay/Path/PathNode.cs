/*
 * Graph node component holding a runtime on/off flag and spawner ID that Unity does not serialize.
 */
using System;
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Path/Path Node")]
public class PathNode : LbGraphNode
{
	[NonSerialized]
	public bool mbNodeOn;

	[NonSerialized]
	public Game.SpawnerID mSpawnerID;

	/// <summary>
	/// Returns the state just stored.
	/// </summary>
	public bool NodeOn(bool isOn)
	{
		mbNodeOn = isOn;
		return mbNodeOn;
	}

	public bool IsNodeOn()
	{
		return mbNodeOn;
	}

	public override void Awake()
	{
		base.Awake();
	}
}
