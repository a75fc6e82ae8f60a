// Stand-in for the Parse SDK for Unity: ParseFacebookUtils. Logs in the local stand-in Parse server's user
// linked to that Facebook id, creating and saving it on first login; no network.
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
	public static class ParseFacebookUtils
	{
		public static Task<ParseUser> LogInAsync(string facebookId, string accessToken, DateTime expiration)
		{
			ParseUser user = ParseServer.Records<ParseUser>("_User").FirstOrDefault(u => (string)u.mServerKeys.SelectToken("authData.facebook.id") == facebookId);
			if (user == null) user = new ParseUser();
			user.mServerKeys["authData"] = new JObject { ["facebook"] = new JObject { ["id"] = facebookId, ["access_token"] = accessToken, ["expiration_date"] = expiration } };
			user.SaveAsync();
			ParseUser.CurrentUser = user;
			return Task.FromResult(user);
		}
	}
}
