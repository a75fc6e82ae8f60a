/*
 * Checks that the Boot scene a test starts in hands over to FrontEnd after one frame, dropping
 * InitialBoot.
 */
using UnityEngine;
using Xunit;

public class BootTests : World
{
	[Fact]
	public void BootWaitsAFrameThenLoadsFrontEnd()
	{
		Assert.Equal("Boot", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("InitialBoot"));

		EngineLoop.Frame();

		Assert.Equal("FrontEnd", Application.loadedLevelName);
		Assert.Null(GameObject.Find("InitialBoot"));
	}
}
