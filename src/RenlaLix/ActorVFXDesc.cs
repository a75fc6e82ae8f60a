/*
 * Serializable data pairing a particle prefab with actor type, effect and match type values.
 */
using UnityEngine;

[System.Serializable]
public class ActorVFXDesc
{
	public ParticleSystem VfxPrefab;
	public GameCollectionVFX.ActorEffect VfxType;
	public Actor.Type ActorType;
	public Tile.MatchType MatchType;
	public int PoolCount;
}
