/*
 * Wraps the Facebook Unity SDK for login, friend lookup, profile pictures, app requests, Graph API
 * posts and analytics events, and reports each asynchronous result through an AsyncToken that the
 * caller waits on with Ready. Initialize must complete before Login or any Log method does
 * anything, and Login fails with NotInitialized otherwise. GetProfile fills FirstName, LastName
 * and the installed-friends cache from one Graph call. GetFriendsWhoHaveAppInstalled reuses that
 * cache until Logout clears it. Profile pictures are cached in memory per Facebook id for the life
 * of the service.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LansaLix.FileSystem;
using Facebook.Unity;
using LansaLix.Logging;
using System.Linq;
using Newtonsoft.Json;

namespace LansaLix.Social
{
	public class FacebookService
	{
		/// <summary>
		/// Error values passed to Fail during login; NotInitialized comes from Login, and the other
		/// two come from the SDK login callback in LoginInternal.
		/// </summary>
		public enum FacebookLoginError
		{
			NotInitialized,
			Cancelled,
			LoginFailure
		}

		/// <summary>
		/// Medium maps to the Graph "type=normal" query, not to a value named medium.
		/// </summary>
		public enum ProfilePictureSize
		{
			SmallSquare,
			Small,
			Medium,
			Large
		}

		public bool IsInitialized { get; private set; }
		/// <summary>
		/// Needs both the SDK flag and a non-empty user id on the current access token; the SDK
		/// flag is checked first, so the token is only read while the SDK reports a login.
		/// </summary>
		public bool IsLoggedIn { get { return FB.IsLoggedIn && AccessToken.CurrentAccessToken.UserId != string.Empty; } }

		public FacebookPermissionCache PermissionCache { get; private set; }
		public string FacebookId { get; private set; }
		public string FirstName { get; private set; }
		public string LastName { get; private set; }

		/// <summary>
		/// Stays null until GetProfile receives a friends list, and Logout resets it to null so the
		/// next call fetches again.
		/// </summary>
		private FacebookFriendList _cachedInstalledFriendsList = null;

		/// <summary>
		/// Keyed by Facebook id only, so the first texture fetched for an id, at whatever size, is
		/// returned for every later request for that id.
		/// </summary>
		private readonly Dictionary<string, Texture> _profilePictureTextureCache = new Dictionary<string, Texture> ();

		public FacebookService ()
		{
			PermissionCache = new FacebookPermissionCache ();
		}

		private bool _logVerbose = true;

		// Facebook API

		public IAsyncToken<bool> Initialize ()
		{
			var token = new AsyncToken<bool> ();
			// Repeated calls after initialization resolve at once without calling FB.Init again.
			if (IsInitialized) {
				token.Succeed (true);
				return token;
			} else {
				FB.Init (delegate {
					IsInitialized = true;

					if (FB.IsLoggedIn) {
						// FacebookId is only set here when the SDK already holds a session at init
						// time.
						FacebookId = AccessToken.CurrentAccessToken.UserId;
					}
					token.Succeed (true);
				});
			}

			return token;
		}

		public IAsyncToken<bool> Login ()
		{
			var token = new AsyncToken<bool> ();
			if (IsLoggedIn) {
				token.Succeed (true);
				return token;
			}

			if (!IsInitialized) {
				token.Fail (FacebookLoginError.NotInitialized);
				return token;
			}

			// Only read permissions are requested here; OpenGraphAction checks PermissionCache for
			// publish permissions instead.
			var loginPermissions = new List<string> { "public_profile", "email", "user_friends" };
			var loginToken = LoginInternal (loginPermissions);
			loginToken.Ready (delegate(IAsyncToken<bool> readPermissionLogin) {
				if (readPermissionLogin.Success) {
					FacebookId = AccessToken.CurrentAccessToken.UserId;
					token.Succeed(true);
				} else {
					token.Fail(readPermissionLogin.Error);
				}
			});
			return token;
		}

		public bool Logout ()
		{
			// Returns false without touching the SDK when there is no session to end.
			if (!IsLoggedIn)
				return false;

			if (!IsInitialized)
				return false;

			FB.LogOut ();
			// Dropping the cache keeps a later login from seeing the previous user's friends.
			_cachedInstalledFriendsList = null;
			return true;
		}

		public IAsyncToken<FacebookFriendList> GetFriendsWhoHaveAppInstalled ()
		{
			var token = new AsyncToken<FacebookFriendList> ();
			if (!IsLoggedIn) {
				token.Fail ("Not logged in.");
				return token;
			}

			// no profile to use to build the friends list
			if (_cachedInstalledFriendsList == null) {
				// The profile request refills the cache as a side effect; if the response has no
				// friends list the cache stays null, and the caller receives a null list as a
				// success.
				GetProfile ().Ready (delegate(IAsyncToken<bool> innerToken) {
					if (innerToken.Success) {
						token.Succeed (_cachedInstalledFriendsList);
					} else {
						token.Fail (innerToken.Error);
					}
				});
			} else {
				// we cached the logged in player's profile, the friends info that says if they have the app installed.
				token.Succeed (_cachedInstalledFriendsList);
			}

			return token;
		}

		/// <summary>
		/// Width and height go straight into the picture query, for example 64 and 64 give
		/// "width=64&amp;height=64".
		/// </summary>
		public IAsyncToken<Texture> GetProfilePicture (string facebookId, int width, int height)
		{
			//let caller determine best size based on their usage
			return GetProfilePictureInternal (facebookId, string.Format ("width={0}&height={1}", width, height));
		}

		public IAsyncToken<Texture> GetProfilePicture (string facebookId, ProfilePictureSize size)
		{
			switch (size) {
			case ProfilePictureSize.SmallSquare:
				return GetProfilePictureInternal (facebookId, "type=square");
			case ProfilePictureSize.Small:
				return GetProfilePictureInternal (facebookId, "type=small");
			case ProfilePictureSize.Medium:
				return GetProfilePictureInternal (facebookId, "type=normal");
			case ProfilePictureSize.Large:
				return GetProfilePictureInternal (facebookId, "type=large");
			}

			// Reached only for a value outside the four named members, such as a cast integer, and
			// falls back to the square picture.
			return GetProfilePictureInternal (facebookId, "type=square");
		}

		// does not require read permissions
		public IAsyncToken<bool> SendRequest (string[] toFacebookIds, string[] excludedFacebookIds, string title, string message, string data)
		{
			var token = new AsyncToken<bool> ();
			// The filters and maximum-recipients arguments are left null, so only the explicit
			// recipient and exclusion lists shape the request.
			FB.AppRequest (
				message,
				toFacebookIds,
				null,
				excludedFacebookIds,
				null,
				data,
				title,
				fBResult =>
			    {
                    // Success needs a result with no error and a non-empty raw body; anything else
                    // goes to the failure branch, which reports the error and raw text and uses
                    // "null" for missing parts.
                    if (fBResult != null && fBResult.Error == null && !string.IsNullOrEmpty(fBResult.RawResult)) {
						FacebookSendRequestResult result = null;
						try {
							result = JsonConvert.DeserializeObject<FacebookSendRequestResult> (fBResult.RawResult);
						} catch (Exception) {
							// A body that cannot be parsed as FacebookSendRequestResult still
							// counts as a sent request.
							token.Succeed (true);
                            return;
						}

						// A parsed Cancelled flag fails with "Canceled." before any error check is
						// made.
						if (result != null && result.Cancelled) {
							token.Fail ("Canceled.");
						} else if (result != null && result.Error == null) {
							token.Succeed (true);
                        } else {
							var resultError = result != null && result.Error != null ? result.Error : "null";
							var fail = "SendRequest(): Error in result: [" + resultError + "]";
							token.Fail (fail);
						}
					} else {
						var error = fBResult != null && fBResult.Error != null ? fBResult.Error : "null";
						var rawResult = fBResult != null && fBResult.RawResult != null ? fBResult.RawResult : "null";
						var fail = "SendRequest(): Error during send: " + error + ", Text: " + rawResult;
						token.Fail (fail);
					}
				});

			return token;
		}

		public IAsyncToken<FacebookRequestList> GetPendingRequestsForPlayer ()
		{
			// Uses the user id of the current access token, so this needs an active login.
			return GetPendingRequestsForUser (AccessToken.CurrentAccessToken.UserId);
		}

		public IAsyncToken<FacebookRequestList> GetPendingRequestsForUser (string facebookId)
		{
			var token = new AsyncToken<FacebookRequestList> ();

			// get all requests
			var apiQuery = string.Format ("/{0}/apprequests?access_token={1}", facebookId, AccessToken.CurrentAccessToken.TokenString);
			// The query carries the current token string explicitly as the access_token parameter.
			FB.API (apiQuery, HttpMethod.GET, delegate(IGraphResult fBResult) {
				if (fBResult.Error != null) {
					token.Fail (fBResult.Error);
				} else if (fBResult.RawResult == null) {
					// A null body fails with a null error, whereas GetPendingRequest treats the
					// same case as success with no request.
					token.Fail (null);
				} else {
					var requestList = JsonConvert.DeserializeObject<FacebookRequestList> (fBResult.RawResult);
					token.Succeed (requestList);
				}
			});

			return token;
		}

		public IAsyncToken<bool> DeletePendingRequest (string requestId)
		{
			var token = new AsyncToken<bool> ();

			// Deletes by request id alone, and any response without an error counts as success.
			var apiQuery = string.Format ("/{0}", requestId);
			FB.API (apiQuery, HttpMethod.DELETE, delegate(IGraphResult fBResult) {
				if (fBResult.Error != null) {
					token.Fail (fBResult.Error);
				} else {
					token.Succeed (true);
				}
			});

			return token;
		}

		public IAsyncToken<FacebookRequest> GetPendingRequest (string requestId)
		{
			var token = new AsyncToken<FacebookRequest> ();

			var apiQuery = string.Format ("/{0}?access_token={1}", requestId, AccessToken.CurrentAccessToken.TokenString);
			FB.API (apiQuery, HttpMethod.GET, delegate(IGraphResult fBResult) {
				if (fBResult.Error != null) {
					token.Fail (fBResult.Error);
				} else if (fBResult.RawResult == null) {
					// A null body resolves successfully with a null request, so callers must check
					// the value as well as Success.
					token.Succeed (null);
				} else {
					var request = JsonConvert.DeserializeObject<FacebookRequest> (fBResult.RawResult);
					token.Succeed (request);
				}
			});

			return token;
		}

		public void PostToFeed (string link, string linkName, string linkCaption, string linkDescription, string picture)
		{
			// Unity Facebook Sharing is still in beta so we don't really want to use it for something we 
			// don't explicitly neeed right now. Also we were having horrible experiences with it on
			// newer versions of iOS. Unity iOS bug:
			// https://issuetracker.unity3d.com/issues/ios-ios11-iteapplication-openurl-sourceapplication-annotation-internalerror-when-trying-to-open-an-app-that-is-currently-closed
			// Still open, some events don't fire due to iOS 11 deprecating UIApplication openURL.
		}

		public IAsyncToken<bool> OpenGraphAction (string actionName, Dictionary<string, string> parameters)
		{
			var token = new AsyncToken<bool> ();
			// The publish check reads the state held in PermissionCache and does not query
			// Facebook here.
			var hasPublishPermissions = PermissionCache.HasPublishPermissions;
			if (!hasPublishPermissions) {
				token.Fail ("No publish permission.");
				return token;
			}

			// The path is /me/ followed by a fixed namespace, a colon and the action name, and the
			// parameters are sent as the request's form data.
			FB.API (
				string.Format ("/me/{0}:{1}", "lansalix-pr-live", actionName),
				HttpMethod.POST,
			delegate(IGraphResult result) {
				if (result.Error != null) {
					token.Fail (result.Error);
				} else {
					token.Succeed (true);
				}
			},
				parameters);

			return token;
		}

		// Analytics

		public void LogAchievedLevel (int level)
		{
			// Each Log method returns silently before initialization, so events raised earlier are
			// dropped, not queued.
			if (!IsInitialized)
				return;

			// The level is sent as a string parameter, not as the event's numeric value.
			FB.LogAppEvent (AppEventName.AchievedLevel, parameters: new Dictionary<string, object>() { { AppEventParameterName.Level, level.ToString () } } );
		}

		public void LogActivatedApp ()
		{
			if (!IsInitialized)
				return;

			FB.LogAppEvent (AppEventName.ActivatedApp);
		}

		public void LogCompletedTutorial (string name)
		{
			if (!IsInitialized)
				return;

			FB.LogAppEvent (AppEventName.CompletedTutorial, parameters: new Dictionary<string, object>() { { AppEventParameterName.Description, name } } );
		}

		public void LogInitiatedCheckout (string productId)
		{
			if (!IsInitialized)
				return;

			FB.LogAppEvent (AppEventName.InitiatedCheckout, parameters: new Dictionary<string, object>() { { AppEventParameterName.Description, productId } });
		}

		public void LogSpentCredits (int amount, string description)
		{
			if (!IsInitialized)
				return;

			// The amount is passed as the event's value to sum, with the description as a
			// parameter.
			FB.LogAppEvent (AppEventName.SpentCredits, amount, parameters: new Dictionary<string, object> () { { AppEventParameterName.Description, description } });
		}

		public void LogPurchase (float amount, string productId)
		{
			if (!IsInitialized)
				return;

			// The currency is always "USD".
			FB.LogPurchase (amount, "USD", new Dictionary<string, object> () { { AppEventParameterName.Description, productId } });
		}

		private IAsyncToken<bool> LoginInternal (IEnumerable<string> loginScope)
		{
			var token = new AsyncToken<bool> ();
			// There are three outcomes: an error gives LoginFailure; a non-null raw result
			// succeeds only if the SDK now reports a login and otherwise counts as Cancelled; a
			// null raw result with no error succeeds.
			FB.LogInWithReadPermissions (loginScope, result => {
				if (result.Error != null) {
					token.Fail (FacebookLoginError.LoginFailure);
				} else if (result.RawResult != null) {
					// player cancelled login
					if (FB.IsLoggedIn) {
						token.Succeed (true);
					} else {
						token.Fail (FacebookLoginError.Cancelled);
					}
				} else {
					token.Succeed (true);
				}
			});

			return token;
		}

		private IAsyncToken<bool> GetProfile ()
		{
			var token = new AsyncToken<bool> ();
			if (!IsLoggedIn) {
				token.Fail ("Not logged into Facebook.");
				return token;
			}

			// One request returns the user's names and each friend's installed flag, which is all
			// the installed-friends list needs.
			FB.API ("/me?fields=id,first_name,last_name,friends.fields(id,first_name,last_name,installed)", HttpMethod.GET, delegate(IGraphResult result) {
				if (result.Error != null) {
					token.Fail (result.Error);
				} else {
					var profile = JsonConvert.DeserializeObject<FacebookProfile>(result.RawResult);
					if (profile != null) {
						FirstName = profile.FirstName;
						LastName = profile.LastName;

						if (profile.FriendList != null && profile.FriendList.Friends != null) {
							// A fresh list replaces any earlier cache, so friends who no longer
							// have the app installed drop out on the next fetch.
							_cachedInstalledFriendsList = new FacebookFriendList () { Friends = new List<FacebookFriend> () };
							// only add the friends who have the app installed
							foreach (var friend in profile.FriendList.Friends.Where(friend => friend.HasAppInstalled)) {
								_cachedInstalledFriendsList.Friends.Add (friend);
							}
						}
						token.Succeed (true);
					} else {
						token.Fail (false);
					}
				}
			});

			return token;
		}

		private IAsyncToken<Texture> GetProfilePictureInternal (string facebookId, string sizeParams)
		{
			var token = new AsyncToken<Texture> ();
			// The cache lookup and the Graph call both run inside the delegate given to
			// UnityMainThreadRunner.Run, so the token may be returned before it resolves.
			UnityMainThreadRunner.Run (delegate {
				if(_profilePictureTextureCache.ContainsKey(facebookId))
				{
					token.Succeed(_profilePictureTextureCache[facebookId]);
					return;
				}

				FB.API(string.Format("/{0}/picture?{1}", facebookId, sizeParams), HttpMethod.GET, delegate (IGraphResult result)
				{
					if(result.Error == null)
					{
						// Only successful responses are cached, so a failed fetch is tried again
						// on the next call.
						_profilePictureTextureCache[facebookId] = result.Texture;

						token.Succeed(result.Texture);
						token.Fail(null);
					}
					else
					{
						token.Fail(result.Error);
					}
				});
			});

			return token;
		}

		// LOGGING

		[System.Diagnostics.Conditional("LANSALIX_DEVELOPMENT")]
		private void LogVerbose (string message)
		{
			// Calls to this method are compiled away, arguments included, unless
			// LANSALIX_DEVELOPMENT is defined; when the calls are kept, _logVerbose gates output
			// at run time.
			if (_logVerbose)
				FacebookDebug.Log (message);
		}
	}
}
