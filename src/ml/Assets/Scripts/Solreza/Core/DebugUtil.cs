using UnityEngine;

//---------------------------------------------------------------------------
// Logging that names the object a message is about.
//---------------------------------------------------------------------------
public static class DebugUtil
{
	public static void LogError(string message, object context)
	{
		Debug.LogError(context != null ? "[" + context.GetType().Name + "] " + message : message);
	}
}
