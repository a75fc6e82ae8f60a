using Newtonsoft.Json;

namespace LansaLix.Social
{
	// An app request as the Graph API returns it; Data holds the game's request data as JSON
	public class FacebookRequest
	{
		[JsonProperty ("id")]
		public string RequestId { get; set; }

		[JsonProperty ("from")]
		public FacebookProfile Sender { get; set; }

		/// <summary>
		/// Null when the request carries no data.
		/// </summary>
		[JsonProperty ("data")]
		public string Data { get; set; }
	}
}
