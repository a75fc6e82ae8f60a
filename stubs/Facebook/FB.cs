// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB, AccessToken, results, app event names.
// A plain local sign-in service: login succeeds as one local user, who stays signed in across runs (like the SDK's
// access token on the device, a file under persistentDataPath, until LogOut); graph calls are answered by
// FB.LocalStore (see LocalGraph.cs); app events are recorded there. No network. Callbacks are delivered at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { Texture Texture { get; } }
	public interface IAppRequestResult : IResult { }

	internal class Result : ILoginResult, IGraphResult, IAppRequestResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public Texture Texture { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; internal set; }
		public string TokenString { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
	}

	public static class AppEventName
	{
		public const string AchievedLevel = "fb_mobile_level_achieved";
		public const string ActivatedApp = "fb_mobile_activate_app";
		public const string CompletedTutorial = "fb_mobile_tutorial_completion";
		public const string InitiatedCheckout = "fb_mobile_initiated_checkout";
		public const string SpentCredits = "fb_mobile_spent_credits";
	}

	public static class AppEventParameterName
	{
		public const string Level = "fb_level";
		public const string Description = "fb_description";
	}

	public static class FB
	{
		/// <summary>The local sign-in service's one user.</summary>
		public const string LocalUserId = "100000000000001";
		public const string LocalFirstName = "Local";
		public const string LocalLastName = "User";

		/// <summary>What the graph API answers from: friends, requests, posts, logged app events. Starts empty.</summary>
		public static LocalGraph LocalStore = new LocalGraph();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>Test hook: not initialized, logged out, an empty store.</summary>
		public static void Reset()
		{
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
			LocalStore = new LocalGraph();
		}

		// the signed-in user's granted permissions, kept on the device
		static string TokenFile { get { return Application.persistentDataPath + "/FacebookAccessToken.json"; } }

		static AccessToken Token(List<string> granted)
		{
			return new AccessToken { UserId = LocalUserId, TokenString = "local-token-" + LocalUserId, Permissions = granted };
		}

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			AccessToken.CurrentAccessToken = File.Exists(TokenFile) ? Token(JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(TokenFile))) : null;
			if (onInitComplete != null) onInitComplete();
		}

		/// <summary>
		/// Unlike the SDK, no login dialog appears here: every requested permission is granted, and
		/// the result is never cancelled or declined.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Result result = new Result();
			if (!IsInitialized) result.Error = "FB.Init has not been called.";
			else
			{
				List<string> granted = permissions == null ? new List<string>() : permissions.ToList();
				AccessToken.CurrentAccessToken = Token(granted);
				File.WriteAllText(TokenFile, JsonConvert.SerializeObject(granted));
				result.RawResult = JsonConvert.SerializeObject(new Dictionary<string, object> {
					{ "user_id", LocalUserId }, { "access_token", AccessToken.CurrentAccessToken.TokenString }, { "granted_permissions", granted } });
			}
			if (callback != null) callback(result);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			File.Delete(TokenFile);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Result result = IsLoggedIn ? LocalStore.Answer(query, method, formData) : new Result { Error = "An active access token must be used to query information." };
			if (callback != null) callback(result);
		}

		/// <summary>
		/// This stub ignores filters, excludeIds and maxRecipients, while the SDK's request dialog
		/// uses them to narrow who can be picked.
		/// </summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Result result = IsLoggedIn ? LocalStore.Send(message, to, data, title) : new Result { Error = "Not logged in." };
			if (callback != null) callback(result);
		}

		public static void ActivateApp() { LogAppEvent(AppEventName.ActivatedApp); }

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			lock (LocalStore.AppEvents) LocalStore.AppEvents.Add(new LocalGraph.AppEvent { Name = logEvent, ValueToSum = valueToSum, Parameters = parameters });
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			lock (LocalStore.AppEvents) LocalStore.AppEvents.Add(new LocalGraph.AppEvent { Name = "Purchase", ValueToSum = logPurchase, Currency = currency, Parameters = parameters });
		}
	}
}
