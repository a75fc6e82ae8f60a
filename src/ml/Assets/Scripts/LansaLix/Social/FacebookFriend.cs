using Newtonsoft.Json;

namespace LansaLix.Social
{
	// A friend of the player as the Graph API lists it
	public class FacebookFriend
	{
		/// <summary>
		/// The JSON names are fixed by the Graph API. Properties can be renamed, but the strings
		/// must stay as they are.
		/// </summary>
		[JsonProperty ("id")]
		public string Id { get; set; }

		[JsonProperty ("first_name")]
		public string FirstName { get; set; }

		[JsonProperty ("last_name")]
		public string LastName { get; set; }

		// the friend plays the game too
		[JsonProperty ("installed")]
		public bool HasAppInstalled { get; set; }
	}
}
