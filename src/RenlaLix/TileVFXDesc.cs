/*
 * Serializable data pairing a particle prefab with tile type, effect, group filter and match type
 * values.
 */
using UnityEngine;

[System.Serializable]
public class TileVFXDesc
{
	public ParticleSystem VfxPrefab;
	public GameCollectionVFX.TileEffect VfxType;
	public GameCollectionVFX.GroupFilter VfxGroupFilter;
	public Tile.Type TileType;
	public Tile.MatchType MatchType;
	public int PoolCount;
}
