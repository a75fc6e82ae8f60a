using Newtonsoft.Json;

namespace LansaLix.Social
{
	// A Graph API user: the player's own profile with its friends, or the sender of a request
	public class FacebookProfile
	{
		[JsonProperty ("id")]
		public string FacebookId { get; set; }

		[JsonProperty ("first_name")]
		public string FirstName { get; set; }

		[JsonProperty ("last_name")]
		public string LastName { get; set; }

		/// <summary>
		/// Null when the JSON has no "friends" object.
		/// </summary>
		[JsonProperty ("friends")]
		public FacebookFriendList FriendList { get; set; }
	}
}
