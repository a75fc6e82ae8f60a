// Stand-in for Unity's engine: LayerMask, over the project's layer names (Unity's built-in ones; the host adds its own).
namespace UnityEngine
{
	public struct LayerMask
	{
		public static readonly string[] layerNames = new string[32];

		static LayerMask()
		{
			layerNames[0] = "Default";
			layerNames[1] = "TransparentFX";
			layerNames[2] = "Ignore Raycast";
			layerNames[4] = "Water";
			layerNames[5] = "UI";
		}

		// -1 when no layer has that name.
		public static int NameToLayer(string layerName) { return System.Array.IndexOf(layerNames, layerName); }
	}
}
