/*
 * Holds a serializable scene name and integer type that can be copied from another entry or reset.
 */
using System;
using UnityEngine;

[Serializable]
public class LbSceneEntry
{
	public string sceneName;
	public int sceneType;

	public LbSceneEntry() {}
	public LbSceneEntry(string name) { sceneName = name; }
	public LbSceneEntry(LbSceneEntry other)
	{
		// A null source leaves both fields at their defaults.
		if (other != null)
		{
			sceneName = other.sceneName;
			sceneType = other.sceneType;
		}
	}

	public void Clear()
	{
		sceneName = string.Empty;
		sceneType = 0;
	}
}
