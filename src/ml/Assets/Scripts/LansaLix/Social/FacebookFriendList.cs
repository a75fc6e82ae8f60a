using System.Collections.Generic;
using Newtonsoft.Json;

namespace LansaLix.Social
{
	// The "friends" edge of a Graph API profile
	public class FacebookFriendList
	{
		/// <summary>
		/// Null when the response has no "data" array.
		/// </summary>
		[JsonProperty ("data")]
		public List<FacebookFriend> Friends { get; set; }
	}
}
