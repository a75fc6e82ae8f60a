namespace Game
{
// Kinds of scene the app can load (AppConfig's scene manifest)
public enum SceneType
{
	Dev,
	Demo,
	TitleScreen,
	Chapter_01,
}
} // namespace Game
