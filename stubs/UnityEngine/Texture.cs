// Stand-in for Unity's engine: Texture and Texture2D. No pixels; the game only passes them around.
namespace UnityEngine
{
	public class Texture : Object { }

	public class Texture2D : Texture { }
}
