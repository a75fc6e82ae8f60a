using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using UnityEngine;



[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class SpawnWaveDesc
{
	[JsonProperty("swdwct")] public int mWaveCountTotal;          // How many to spawn this wave.
	[JsonProperty("swdstim")] public float mSpawnTimer;           // How often to spawn during the cycle.
	[JsonProperty("swdcpsmin")] public int mCountPerSpawnMin;     // Range of enemies to spawn at each event.
	[JsonProperty("swdspsmax")] public int mCountPerSpawnMax;
	[JsonProperty("swdicpsaxs")] public int mIncCountPerSpawnAfterXSpawns;
	[JsonProperty("swdstwcd")] public float mSpawnTimerWaveCooldown;  // Delay between waves.
	[JsonProperty("swdasids")] public Game.SpawnerID mActiveSpawnerIDs;
}


[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BoardDesc
{	// NOTE: Do not write directly to these values, as it will mess up
	// the inner working of the board. Use BoardZone.ResetDimensions and recreate the level.
	[JsonProperty("bdcol")] public int mColumns;
	[JsonProperty("bdrow")] public int mRows;
	[JsonProperty("bdhstr")] public int mHorzStride;

	public void SetDefaults() {
		mColumns = LevelData.msMaxColumnsOnScreen;
		mRows = LevelData.msMaxRowsOnScreen;
		mHorzStride = LevelData.msMaxColumnsOnScreen;
	}

	public int Stride() {
		if ( mHorzStride == 0 ) {
			mHorzStride = LevelData.msMaxColumnsOnScreen;  // Fallback, should have been preset.
		}
		return mHorzStride;
	}
	public int GPosToIndex(int column, int row) {
		return column + mHorzStride * row;
	}
}
