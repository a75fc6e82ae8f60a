/*
 * Asks the Graph API for the player's permissions and sets HasPublishPermissions when
 * publish_actions is listed as granted. The request is asynchronous, so the flag changes only when
 * the response arrives. An error or an empty response leaves it as it was.
 */
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json.Linq;

namespace LansaLix.Social
{
	// The permissions the player granted the app, as last asked of Facebook
	public class FacebookPermissionCache
	{
		public bool HasPublishPermissions { get; private set; }

		public void UpdatePermissions ()
		{
			FB.API ("/me/permissions", HttpMethod.GET, delegate(IGraphResult result) {
				if (result.Error != null || string.IsNullOrEmpty (result.RawResult)) {
					return;
				}

				JToken permissions = JObject.Parse (result.RawResult) ["data"];
				HasPublishPermissions = permissions != null && permissions.Any (permission =>
					(string)permission ["permission"] == "publish_actions" && (string)permission ["status"] == "granted");
			});
		}
	}
}
