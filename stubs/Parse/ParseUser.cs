// Stand-in for the Parse SDK for Unity: ParseUser, a local key-value user saved to the local stand-in of the
// Parse server. CurrentUser is the user logged in on this device (forgotten when persistentDataPath changes).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseUser : ParseObject
	{
		static ParseUser sCurrent;
		static string sCurrentDir;

		public ParseUser() : base("_User") { }

		public static ParseUser CurrentUser
		{
			get { return sCurrentDir == UnityEngine.Application.persistentDataPath ? sCurrent : null; }
			internal set { sCurrent = value; sCurrentDir = UnityEngine.Application.persistentDataPath; }
		}

		public static ParseQuery<ParseUser> Query { get { return new ParseQuery<ParseUser>("_User"); } }

		public string Username
		{
			get { return ContainsKey("username") ? Get<string>("username") : null; }
			set { this["username"] = value; }
		}

		public string Password { set { mServerKeys["password"] = Hash(value); } }

		/// <summary>Creates the account on the server stand-in and logs it in (how a test makes an account).</summary>
		public Task SignUpAsync()
		{
			if (Username == null || Query.FindAsync().Result.Any(u => u.Username == Username))
				return Task.FromException(new InvalidOperationException("Account already exists for this username."));
			SaveAsync();
			CurrentUser = this;
			return Task.CompletedTask;
		}

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			ParseUser user = Query.FindAsync().Result.FirstOrDefault(u => u.Username == username && (string)u.mServerKeys["password"] == Hash(password));
			if (user == null) return Task.FromException<ParseUser>(new InvalidOperationException("invalid login parameters"));
			CurrentUser = user;
			return Task.FromResult(user);
		}

		public static void LogOut() { CurrentUser = null; }

		static string Hash(string password)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
		}
	}
}
