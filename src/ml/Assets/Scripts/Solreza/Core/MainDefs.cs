//---------------------------------------------------------------------------
// Game-wide definitions.
//---------------------------------------------------------------------------
public static class MainDefs
{
	// ChooseAvatarScreen sends a screen as the level to load: the first pick of an avatar starts the first level.
	public enum Screens
	{
		MainMenu = 1,
	}
}
