using System.Collections.Generic;
using Newtonsoft.Json;

namespace LansaLix.Social
{
	// The app requests pending for a user
	public class FacebookRequestList
	{
		/// <summary>
		/// Null when the response has no "data" array.
		/// </summary>
		[JsonProperty ("data")]
		public List<FacebookRequest> Requests { get; set; }
	}
}
