using LbBuildConfig;

/// <summary>
/// This game's build configuration.
/// </summary>
public class BuildConfigPuzzleRaiders : LbBuildConfigSingleton<BuildConfigPuzzleRaiders>
{
    /// <summary>
    /// Levels the game can hold, and levels shipped in this build.
    /// </summary>
    public static int msMaxLevels = 100;
    /// <summary>
    /// Both are 100, so every level the game can hold ships in this build.
    /// </summary>
    public static int msMaxShippingLevels = 100;
}
