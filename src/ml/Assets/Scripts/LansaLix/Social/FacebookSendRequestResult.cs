using Newtonsoft.Json;

namespace LansaLix.Social
{
	// What the request dialog answers after sending app requests
	public class FacebookSendRequestResult
	{
		/// <summary>
		/// Absent fields leave false here and null in Error.
		/// </summary>
		[JsonProperty ("cancelled")]
		public bool Cancelled { get; set; }

		[JsonProperty ("error")]
		public string Error { get; set; }
	}
}
