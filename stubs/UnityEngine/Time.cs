// Stand-in for Unity's engine: Time, on a fixed step per frame so that runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = 0f;
			frameCount = 0;
		}
	}
}
