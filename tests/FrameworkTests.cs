// The Lb framework as the game joins it: a tile's brain (LbStateMachine) running the game's own tile states,
// LbEventSys, LbPersistentDataTable through LbResource, and LansaLix.FileSystem's local files.
using System.IO;
using System.Text;
using LansaLix.FileSystem;
using UnityEngine;
using Xunit;

public class FrameworkTests : World
{
	// A scene of their own: Boot would hand over to FrontEnd on the first frame and sweep the objects away.
	public FrameworkTests()
	{
		EngineLoop.RegisterScene("FrameworkTests", () => { });
		EngineLoop.LoadScene("FrameworkTests");
	}

	// A game tile prefab as the project holds it: an Animation with the selection flash and a brain prefab
	// whose table moves Idle -> Selected on TileSelected and back on TileReleased.
	static GameObject TilePrefab()
	{
		LbStateMachine brain = EngineLoop.MakePrefab("GameTileBrain", go =>
		{
			var machine = go.AddComponent<LbStateMachine>();
			machine.mInitialState = "GameTileStateIdle";
			machine.mTransitions.Add(new LbStateMachine.Transition("GameTileStateIdle", LbEventID.TileSelected, "GameTileStateSelected"));
			machine.mTransitions.Add(new LbStateMachine.Transition("GameTileStateSelected", LbEventID.TileReleased, "GameTileStateIdle"));
		}).GetComponent<LbStateMachine>();
		return EngineLoop.MakePrefab("GameTile", go =>
		{
			go.AddComponent<Animation>().AddClip(new AnimationClip { name = "TileSelect", length = 0.2f }, "TileSelect");
			go.AddComponent<GameTile>().brainPrefab = brain;
		});
	}

	static string State(GameTile tile) { return tile.GetComponentInChildren<LbStateMachine>().CurrentStateName(); }

	[Fact]
	public void TileBrainMovesBetweenIdleAndSelectedOnQueuedEvents()
	{
		GameTile tile = Object.Instantiate(TilePrefab()).GetComponent<GameTile>();
		Animation anim = tile.GetComponent<Animation>();
		Assert.Equal("GameTileStateIdle", State(tile));

		// The scale is set away from one so the asserts can see the state's enter, and later its
		// exit, put it back to one.
		tile.transform.localScale = new Vector3(2f, 2f, 2f);
		tile.isSelected = true;
		EngineLoop.Frame();		// Idle sees the selection and queues TileSelected
		Assert.Equal("GameTileStateIdle", State(tile));
		EngineLoop.Frame();		// the queued event runs Idle's exit and Selected's enter
		// CurrentStateIs takes the name's string hash. string.GetHashCode is stable only within
		// one process, so such a value must never be stored.
		Assert.True(tile.GetComponentInChildren<LbStateMachine>().CurrentStateIs("GameTileStateSelected".GetHashCode()));
		Assert.Equal(Vector3.one, tile.transform.localScale);
		Assert.True(anim.IsPlaying("TileSelect"));

		tile.transform.localScale = new Vector3(2f, 2f, 2f);
		tile.isSelected = false;
		// Ten frames must cover the 0.2 s TileSelect clip and the frame the queued TileReleased
		// runs; if either grows, raise the count.
		EngineLoop.Frames(10);	// the flash ends, Selected queues TileReleased, its exit resets the tile
		Assert.Equal("GameTileStateIdle", State(tile));
		Assert.Equal(Vector3.one, tile.transform.localScale);
	}

	[Fact]
	public void BroadcastReachesOnlyTheListenersOfItsId()
	{
		// The test scene's setup is empty, so it has no event system; one is made before Instance
		// is read.
		new GameObject("LbEventSys").AddComponent<LbEventSys>();
		LbEventSys events = MonoSingleton<LbEventSys>.Instance;
		GameObject prefab = TilePrefab();
		GameTile a = Object.Instantiate(prefab).GetComponent<GameTile>();
		GameTile b = Object.Instantiate(prefab).GetComponent<GameTile>();
		GameTile c = Object.Instantiate(prefab).GetComponent<GameTile>();
		events.AddListener(a, LbEventID.TileSelected);
		events.AddListener(b, LbEventID.TileSelected);
		events.AddListener(c, LbEventID.TileReleased);

		// Broadcast runs the listeners at once, unlike the tile's own queued events, so the states
		// change with no frame in between.
		Assert.True(events.Broadcast(LbEventID.TileSelected));
		Assert.Equal("GameTileStateSelected", State(a));
		Assert.Equal("GameTileStateSelected", State(b));
		Assert.Equal("GameTileStateIdle", State(c));

		// b now listens only for TileReleased. a keeps Selected because it never listened for that
		// id.
		events.RemoveListener(b, LbEventID.TileSelected);
		events.AddListener(b, LbEventID.TileReleased);
		events.Broadcast(LbEventID.TileReleased);
		Assert.Equal("GameTileStateSelected", State(a));
		Assert.Equal("GameTileStateIdle", State(b));
	}

	[Fact]
	public void PersistentDataTableSavedUnderPersistentDataPathIsReadBackByLbResource()
	{
		const string name = "PlayerPrefs.bytes";
		// Live tables left by other code are dropped, so the first get cannot find one in memory.
		LbResource.RemoveAllPersistentDataTables();
		// LoadIfNotFound gives null when neither a live table nor a file exists. Only
		// CreateIfNotFound makes one.
		Assert.Null(LbResource.GetPersistentDataTable(name, LbResource.ResourceType.PlayerData, LbResource.Options.LoadIfNotFound));

		LbPersistentDataTable table = LbResource.GetPersistentDataTable(name, LbResource.ResourceType.PlayerData, LbResource.Options.CreateIfNotFound);
		table.SetInt("level", 12);
		// The ':' and ';' check that values holding separator characters survive the saved format.
		table.SetString("title", "Caves : 1 ; of 3");
		table.SetFloat("volume", 0.5f);
		table.SetBool("muted", true);
		table.Serialize();
		Assert.True(File.Exists(Path.Combine(mDataPath, name)));
		LbResource.RemovePersistentDataTable(name);	// forget the live table: the next get reads the file

		LbPersistentDataTable read = LbResource.GetPersistentDataTable(name, LbResource.ResourceType.PlayerData, LbResource.Options.LoadIfNotFound);
		// A different object proves the values came back from the file and not from the cached
		// table.
		Assert.NotSame(table, read);
		// Four keys: the save adds nothing beyond the four Set calls.
		Assert.Equal(4, read.KeyCount());
		Assert.Equal(12, read.GetInt("level"));
		Assert.Equal("Caves : 1 ; of 3", read.GetString("title"));
		Assert.Equal(0.5f, read.GetFloat("volume"));
		Assert.True(read.GetBool("muted"));
	}

	[Fact]
	public void FileSystemSetsThenGetsALocalFileAndFailsAMissingOne()
	{
		var files = new FileSystem(new GameObject("AppConfig").AddComponent<LbResource>());
		// "{PersistentData}" in a path is replaced by this value, so the file lands under
		// mDataPath/Save.
		files.SetURIToken("PersistentData", Application.persistentDataPath);
		byte[] data = Encoding.UTF8.GetBytes("{\"level\":7}");

		IAsyncToken<bool> set = files.Set("{PersistentData}/Save/Player.json", data);
		// Set completes on a later frame, so the token is read only after one.
		EngineLoop.Frame();
		Assert.True(set.IsReady && set.Success);
		Assert.Equal(data, File.ReadAllBytes(Path.Combine(mDataPath, "Save", "Player.json")));

		IAsyncToken<byte[]> got = null, missing = null;
		// got and missing stay null until their Ready callbacks run; one frame is enough for both
		// reads.
		files.Get("{PersistentData}/Save/Player.json").Ready(t => got = t);
		files.Get("{PersistentData}/Save/Missing.json").Ready(t => missing = t);
		EngineLoop.Frame();
		Assert.True(got.Success);
		Assert.Equal(data, got.Value);
		// A missing file fails the token with an error rather than giving an empty array.
		Assert.False(missing.Success);
		Assert.NotNull(missing.Error);
	}
}
