// Tests share the engine stand-in's one static world: they run one at a time, each from a fresh world
// and a fresh persistentDataPath.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
	/// <summary>
	/// A folder unique to each test, so player data saved by one test is never seen by the next.
	/// </summary>
	protected readonly string mDataPath = Path.Combine(Path.GetTempPath(), "mq-test-" + Guid.NewGuid().ToString("N"));

	protected World()
	{
		Directory.CreateDirectory(mDataPath);
		Scenes.Start(mDataPath);
	}

	/// <summary>The program started again on the same player data.</summary>
	protected void Restart() { Scenes.Start(mDataPath); }

	/// <summary>Host input lines, as a player would type them.</summary>
	protected static void Run(params string[] lines) { foreach (string line in lines) Commands.Run(line); }

	public void Dispose()
	{
		// The world is reset before its data folder is removed. A delete that fails on IO is
		// ignored, so cleanup alone never fails a test.
		EngineLoop.Reset(null);
		try { Directory.Delete(mDataPath, true); } catch (IOException) { }
	}
}
