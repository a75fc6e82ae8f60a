using UnityEngine;

namespace LansaLix.Logging
{
	// Log channel of the Facebook service
	public static class FacebookDebug
	{
		public static void Log (string message)
		{
			Debug.Log ("[Facebook] " + message);
		}
	}
}
