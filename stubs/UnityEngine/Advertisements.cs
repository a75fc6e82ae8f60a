// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad network that is always ready and whose ads end
// with Advertisement.Result (Finished unless a test sets another). Shows are recorded in Advertisement.Shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		/// <summary>Test hooks: whether ads are ready, how the next ads end, the placements shown so far.</summary>
		public static bool Ready = true;
		public static ShowResult Result = ShowResult.Finished;
		public static readonly List<string> Shown = new List<string>();

		public static bool IsReady() { return Ready; }
		public static bool IsReady(string placementId) { return Ready; }

		public static void Show(string placementId, ShowOptions options)
		{
			if (Ready) Shown.Add(placementId);
			if (options != null && options.resultCallback != null) options.resultCallback(Ready ? Result : ShowResult.Failed);
		}
	}
}
