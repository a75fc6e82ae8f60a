/*
 * Two SocialManager backends are defined here, plus the request type they share. The dummy one
 * answers at once from hardcoded friends and requests. The Facebook one signs in to Facebook,
 * links that session to a Parse user, and builds friend and request lists from both services.
 * Asynchronous work returns AsyncToken objects that callers wait on with Ready. The Facebook login
 * chains three steps: the Facebook login, then FacebookLogin for Parse, then LoadSocialData.
 * GetFriends fills the inherited SocialFriendWithAppList. QueryPendingRequestsForPlayer and
 * SetProfilePicture later search that list by user id, so requests read while it is empty get a
 * null Friend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Parse;
using LansaLix;
using LansaLix.Social;
using UnityEngine;

namespace LansaLix.Social
{
    /// <summary>
    /// Offline social backend. Initialization, request checks, sending and Open Graph actions
    /// succeed at once; logging and posting calls do nothing; friends and pending requests come
    /// from fixed in-memory lists.
    /// </summary>
    public class SocialManagerDummy : SocialManager
    {
        /// <summary>
        /// Backing store for QueryPendingRequestsForPlayer. DeleteRequestInternal removes from this
        /// same list, so a deletion stays visible to every later query.
        /// </summary>
        private List<SocialRequest> _fakePendingRequests = new List<SocialRequest>();
        /// <summary>
        /// Guards the one-time seeding of _fakePendingRequests. Once it is false, queries return
        /// whatever the deletions have left, rather than reseeding.
        /// </summary>
        private bool _addFakeRequestsOnce = true;

        public override string UserId { get; protected set; }
        public override bool CanAccessRequests { get { return true; } }
        /// <summary>
        /// Reports initialized no matter what, and its empty setter discards any assignment.
        /// </summary>
        public override bool IsInitialized { get { return true; } protected set { } }


        /// <summary>
        /// Returns a token that has already succeeded with true. No setup work is done.
        /// </summary>
        public override LansaLix.FileSystem.IAsyncToken<bool> Initialize()
        {
            var asyncToken = new LansaLix.FileSystem.AsyncToken<bool>();
            asyncToken.Succeed(true);
            return asyncToken;
        }

        public override LansaLix.FileSystem.IAsyncToken<bool> Login()
        {
            var asyncToken = new LansaLix.FileSystem.AsyncToken<bool>();

            // Sets a fixed display name before the data login is attempted, so the name is present
            // even if that login fails.
            PlayerFirstName = "Chiefo";
            
            LoginStatus = SocialLoginStatus.LoggingIn;

            // Credentials come from editor fields on SocialController. If either one is null or
            // empty, the login fails synchronously with DataManagerLoginFailure and the data
            // manager is never contacted.
            string username = MonoSingleton<SocialController>.Instance.EditorParseUsername;
            string password = MonoSingleton<SocialController>.Instance.EditorParsePassword;
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                // The returned token stays pending until ParseLogin completes. LoginStatus then
                // moves from LoggingIn to LoggedIn or LoggedOut to match the outcome.
                MonoSingleton<AppConfig>.Instance.DataManager.ParseLogin(username, password).Ready(dataLoginToken =>
                {
                    if (dataLoginToken.Success)
                    {
                        LoginStatus = SocialLoginStatus.LoggedIn;
                        
                        asyncToken.Succeed(true);
                    }
                    else
                    {
                        LoginStatus = SocialLoginStatus.LoggedOut;
                        asyncToken.Fail(SocialNetError.DataManagerLoginFailure);
                    }
                });
            }
            else
            {
                LoginStatus = SocialLoginStatus.LoggedOut;
                asyncToken.Fail(SocialNetError.DataManagerLoginFailure);
            }
            return asyncToken;
        }

		/// <summary>
		/// Does nothing, so LoginStatus and any loaded friend data are left as they were.
		/// </summary>
		public override void Logout()
		{
		}

        /// <summary>
        /// Answers false for any friend and request type, including a null friend.
        /// </summary>
        public override LansaLix.FileSystem.IAsyncToken<bool> AlreadyPendingRequest(SocialFriendGeneric socialFriend, SocialRequest.RequestType requestType)
        {
            var token = new LansaLix.FileSystem.AsyncToken<bool>();
            token.Succeed(false);
            return token;
        }

        public override void PostToFeedBeatLevel(int levelIndex)
        {
        }

        /// <summary>
        /// Succeeds with true without performing any action.
        /// </summary>
        public override LansaLix.FileSystem.IAsyncToken<bool> OpenGraphAction(string actionName, Dictionary<string, string> parameters)
        {
            var token = new LansaLix.FileSystem.AsyncToken<bool>();
            token.Succeed(true);
            return token;
        }

        /// <summary>
        /// This method and the analytics and feed methods that follow have empty bodies, so their
        /// calls are accepted and dropped.
        /// </summary>
        public override void LogAchievedLevel(int level)
        {

        }

        public override void LogActivatedApp()
        {

        }

        public override void LogCompletedTutorial(string name)
        {

        }

        public override void LogInitiatedCheckout(string productId)
        {

        }

        public override void LogSpentCredits(int amount, string description)
        {

        }

        public override void LogPurchase(float amount, string productId)
        {

        }

        public override void PostToFeed(string link, string linkName, string linkCaption, string linkDescription, string picture)
        {

        }

        /// <summary>
        /// Replaces the app-friend list with six fixed friends who have level, score and star data.
        /// It then appends those six, plus five friends without app data, to SocialFriendList. The
        /// token succeeds synchronously with the app-friend list only.
        /// </summary>
        protected override LansaLix.FileSystem.IAsyncToken<List<SocialFriendWithApp>> GetFriends()
        {
            var asyncToken = new LansaLix.FileSystem.AsyncToken<List<SocialFriendWithApp>>();
            // Clearing first keeps repeated calls from duplicating the app friends.
            // QueryPendingRequestsForPlayer reads entries 0 to 3 of this list by index.
            SocialFriendWithAppList.Clear();

            // Score and star lists need not match in length. This friend has three of each, while
            // the next has two scores and three stars.
            SocialFriendWithAppList.Add(new SocialFriendWithApp(
                userId: "11111111",
                firstName: "John", 
                lastName: "Test", 
                highestCompletedLevel: 3, 
                scores: new List<int>
                    {
                        66666,
                        2000,
                        3000
                    }, 
                stars: new List<int>
                    {
                        1, 
                        1,
                        1
                    }, 
                profilePicture: null
            ));
            SocialFriendWithAppList.Add(new SocialFriendWithApp(
                userId: "22222222",
                firstName: "Tweedle Dee", 
                lastName: "Test", 
                highestCompletedLevel: 2, 
                scores: new List<int>
                    {
                        55555,
                        1000
                    }, 
                stars: new List<int>
                    {
                        1, 
                        1,
                        1
                    }, 
                profilePicture: null
            ));
            SocialFriendWithAppList.Add(new SocialFriendWithApp(
                userId: "33333333",
                firstName: "Incontinence", 
                lastName: "Test", 
                highestCompletedLevel: 1, 
                scores: new List<int>
                    {
                        44444,
                        2000
                    }, 
                stars: new List<int>
                    {
                        1, 
                        1,
                        1
                    }, 
                profilePicture: null
            ));
            SocialFriendWithAppList.Add(new SocialFriendWithApp(
                userId: "44444444",
                firstName: "Brad and Angelina", 
                lastName: "Test", 
                highestCompletedLevel: 2, 
                scores: new List<int>
                    { 
                        77777,
                        6238
                    }, 
                stars: new List<int>
                    {
                        1, 
                        1,
                        1
                    }, 
                profilePicture: null
            ));
            SocialFriendWithAppList.Add(new SocialFriendWithApp(
                userId: "55555555",
                firstName: "Underarm Deoderant", 
                lastName: "Test", 
                highestCompletedLevel: 2, 
                scores: new List<int>
                    {
                        88888,
                        4231
                    }, 
                stars: new List<int>
                    {
                        1, 
                        1,
                        1
                    }, 
                profilePicture: null
            ));
            SocialFriendWithAppList.Add(new SocialFriendWithApp(
                userId: "66666666",
                firstName: "Stogie", 
                lastName: "Test", 
                highestCompletedLevel: 2, 
                scores: new List<int>
                    {
                        421,
                        54545
                    }, 
                stars: new List<int>
                    {
                        1, 
                        1,
                        1
                    }, 
                profilePicture: null
            ));
            
            // Cast upcasts each SocialFriendWithApp, so the app friends appear in the general list
            // ahead of the friends without app data.
            SocialFriendList.AddRange(SocialFriendWithAppList.Cast<SocialFriendGeneric>());
            
            // These entries are added only to SocialFriendList and carry just an id and a name,
            // with no level or score data.
            SocialFriendList.Add(new SocialFriendGeneric(
                userId: "7",
                firstName: "Schmitty", 
                lastName: "Test"));
            SocialFriendList.Add(new SocialFriendGeneric(
                userId: "8",
                firstName: "Gorf", 
                lastName: "Test"));
            SocialFriendList.Add(new SocialFriendGeneric(
                userId: "9",
                firstName: "Trevor's Toenail", 
                lastName: "Test"));
            SocialFriendList.Add(new SocialFriendGeneric(
                userId: "10",
                firstName: "Bimmy and Jimmy", 
                lastName: "Test"));
            SocialFriendList.Add(new SocialFriendGeneric(
                userId: "11",
                firstName: "Schloop Dagroop", 
                lastName: "Test"));
            
			// Returns the manager's own list instance, not a copy.
			asyncToken.Succeed(SocialFriendWithAppList);
            return asyncToken;
        }

        /// <summary>
        /// Fails on every call with a message, so callers must handle a failed token for any user
        /// id.
        /// </summary>
        public override LansaLix.FileSystem.IAsyncToken<Texture> GetFriendProfilePicture(string userID)
        {
            var asyncToken = new LansaLix.FileSystem.AsyncToken<Texture>();
            asyncToken.Fail("Not implemented.");
            return asyncToken;
        }

        protected override LansaLix.FileSystem.IAsyncToken<List<SocialRequest>> QueryPendingRequestsForPlayer()
        {
            var asyncToken = new LansaLix.FileSystem.AsyncToken<List<SocialRequest>>();
            // Seeds five requests on the first call, picking senders by index. GetFriends must
            // have filled at least four app friends first, or the List indexer throws
            // ArgumentOutOfRangeException. For example, id "1" is a GiveGateTicket with DataInt 36
            // sent by the fourth friend.
            if (_addFakeRequestsOnce)
            {
                _fakePendingRequests.Clear();
                _fakePendingRequests.Add(CreateDummyRequest(SocialRequest.RequestType.GiveExtraLife, 0, SocialFriendWithAppList[1], "0"));
                _fakePendingRequests.Add(CreateDummyRequest(SocialRequest.RequestType.GiveGateTicket, 36, SocialFriendWithAppList[3], "1"));
                _fakePendingRequests.Add(CreateDummyRequest(SocialRequest.RequestType.AskForExtraLife, 0, SocialFriendWithAppList[0], "2"));
                _fakePendingRequests.Add(CreateDummyRequest(SocialRequest.RequestType.AskForGateTicket, 36, SocialFriendWithAppList[2], "3"));
                _fakePendingRequests.Add(CreateDummyRequest(SocialRequest.RequestType.AskForGateTicket, 7, SocialFriendWithAppList[3], "4"));
                _addFakeRequestsOnce = false;
            }
            
            // A copy is returned so callers can iterate it while DeleteRequestInternal removes
            // entries from the backing list.
            var dupeList = new List<SocialRequest>(_fakePendingRequests);
            asyncToken.Succeed(dupeList);
            return asyncToken;
        }

        /// <summary>
        /// Reports success without sending or recording anything, so a sent request never shows up
        /// in later queries.
        /// </summary>
        protected override LansaLix.FileSystem.IAsyncToken<bool> SendRequest(IEnumerable<SocialFriendGeneric> friend, IEnumerable<SocialFriendGeneric> excludedFriends, string title, string message, SocialRequest request)
        {
            var token = new LansaLix.FileSystem.AsyncToken<bool>();
            token.Succeed(true);
            return token;
        }

        /// <summary>
        /// SocialRequest does not override Equals, so Remove matches only the exact instances the
        /// query handed out. Removing an unknown request still succeeds; only a null request fails.
        /// </summary>
        protected override LansaLix.FileSystem.IAsyncToken<bool> DeleteRequestInternal(SocialRequest socialRequest)
        {
            LansaLix.FileSystem.IAsyncToken<bool> asyncToken = new LansaLix.FileSystem.AsyncToken<bool>();
            if (socialRequest != null && _fakePendingRequests != null)
            {
                _fakePendingRequests.Remove(socialRequest);
                ((LansaLix.FileSystem.AsyncToken<bool>)asyncToken).Succeed(true);
            }
            else
            {
                ((LansaLix.FileSystem.AsyncToken<bool>)asyncToken).Fail("Deleting invalid request.");
            }
            return asyncToken;
        }

        /// <summary>
        /// Wraps the type and integer payload in SocialRequestData and pairs it with the sender and
        /// request id, the same shape the Facebook backend builds from parsed request data.
        /// </summary>
        private SocialRequest CreateDummyRequest(SocialRequest.RequestType requestType, int dataInt, SocialFriendGeneric friend, string requestId)
        {
            SocialRequestData data = new SocialRequestData { Type = requestType, DataInt = dataInt };
            return new SocialRequest(data, friend, requestId);
        }
    }

    /// <summary>
    /// Social backend that uses Facebook for identity, friends and requests, and Parse for stored
    /// player progress. Analytics, feed and Open Graph calls pass straight through to
    /// FacebookService.
    /// </summary>
    public class SocialManagerFacebook : SocialManager
    {
        /// <summary>
        /// Single service instance owned by this manager. Its IsInitialized and IsLoggedIn flags
        /// decide which branch Login, LoginPassive, FacebookLogin and CanAccessRequests take.
        /// </summary>
        private readonly FacebookService _facebookService = new FacebookService();

        public override string UserId { get; protected set; }
        /// <summary>
        /// Requests are reachable only while the Facebook session is logged in, regardless of the
        /// Parse state.
        /// </summary>
        public override bool CanAccessRequests { get { return _facebookService.IsLoggedIn; } }
        public override bool IsInitialized { get { return true; } protected set { } }


        public override LansaLix.FileSystem.IAsyncToken<bool> Initialize()
        {
            return _facebookService.Initialize();
        }

        /// <summary>
        /// Two-stage interactive login: the Facebook login first, then FacebookLogin to sign in the
        /// Parse user with that token. Only when both succeed does the status become LoggedIn and
        /// LoadSocialData run. Any failure sets LoggedOut and fails the token with a
        /// SocialNetError.
        /// </summary>
        public override LansaLix.FileSystem.IAsyncToken<bool> Login()
        {
            var token = new LansaLix.FileSystem.AsyncToken<bool>();
            
            LoginStatus = SocialManager.SocialLoginStatus.LoggingIn;

            // If the service is not initialized, the token fails synchronously with InitFailure
            // and no login is attempted.
            if (_facebookService.IsInitialized)
            {
                _facebookService.Login().Ready(facebookLoginToken =>
                {
                    if (facebookLoginToken.Success)
                    {
                        FacebookLogin().Ready(dataLoginToken =>
                        {
                            if (dataLoginToken.Success)
                            {
                                LoginStatus = SocialManager.SocialLoginStatus.LoggedIn;
                                LoadSocialData();

                                token.Succeed(true);
                            }
                            else
                            {
                                LoginStatus = SocialManager.SocialLoginStatus.LoggedOut;
                                token.Fail(SocialNetError.DataManagerLoginFailure);
                            }
                        });
                    }
                    else
                    {
                        // A Facebook failure defaults to LoginFailure. NotInitialized maps to
                        // InitFailure and Cancelled maps to LoginCancelled. Any other enum value,
                        // or an error that is not a FacebookLoginError, keeps the default.
                        SocialNetError errorCode = SocialNetError.LoginFailure;
                        if (facebookLoginToken.Error is FacebookService.FacebookLoginError)
                        {
                            FacebookService.FacebookLoginError err = (FacebookService.FacebookLoginError)facebookLoginToken.Error;
                            switch (err)
                            {
                                case FacebookService.FacebookLoginError.NotInitialized:
                                    errorCode = SocialNetError.InitFailure;
                                    break;
                                case FacebookService.FacebookLoginError.Cancelled:
                                    errorCode = SocialNetError.LoginCancelled;
                                    break;
                            }
                        }
                        LoginStatus = SocialManager.SocialLoginStatus.LoggedOut;
                        token.Fail(errorCode);
                    }
                    return;
                });
            }
            else
            {
                LoginStatus = SocialManager.SocialLoginStatus.LoggedOut;
                token.Fail(SocialNetError.InitFailure);
            }
            return token;
        }

        /// <summary>
        /// Login that does not call the Facebook login itself; it reuses an existing Facebook
        /// session. With no session the token succeeds with false, so callers can tell "no session"
        /// (false) from a real failure (a failed token).
        /// </summary>
        public override LansaLix.FileSystem.IAsyncToken<bool> LoginPassive()
        {
            var token = new LansaLix.FileSystem.AsyncToken<bool>();

            LoginStatus = SocialManager.SocialLoginStatus.LoggingIn;

            if (_facebookService.IsInitialized)
            {
                if (_facebookService.IsLoggedIn)
                {
                    FacebookLogin().Ready(dataLoginToken =>
                    {
                        if (dataLoginToken.Success)
                        {
                            LoginStatus = SocialManager.SocialLoginStatus.LoggedIn;
                            LoadSocialData();

                            token.Succeed(true);
                        }
                        else
                        {
                            LoginStatus = SocialManager.SocialLoginStatus.LoggedOut;
                            token.Fail(SocialNetError.DataManagerLoginFailure);
                        }
                    });
                }
                else
                {
                    LoginStatus = SocialManager.SocialLoginStatus.LoggedOut;
                    token.Succeed(false);
                }
            }
            else
            {
                LoginStatus = SocialManager.SocialLoginStatus.LoggedOut;
                token.Fail(SocialNetError.InitFailure);
            }
            return token;
        }
		
		public override void Logout()
		{
            // Logout only acts when the manager reports logged in and a Parse user exists.
            // Otherwise the Facebook session and cached data are left untouched.
            if (!IsLoggedIn)
            {
                return;
            }
            if (ParseUser.CurrentUser == null)
            {
                return;
            }

            // The Parse user is logged out before Facebook, and then every cached player, friend
            // and request field is reset.
            ParseUser.LogOut();
            _facebookService.Logout();

            Loaded = false;
            SocialFriendWithAppList.Clear();
            PlayerFirstName = null;
            PlayerLastName = null;
            PlayerProfilePicture = null;
            // This is base-class state; clearing it drops the requests that were fetched for the
            // previous user.
            _pendingSocialRequests.Clear();

			LoginStatus = SocialManager.SocialLoginStatus.LoggedOut;
            // Raised only after LoginStatus is set, so handlers already see the logged-out state.
            OnSocialDataChanged();
		}

        /// <summary>
        /// Any exception from ActivateApp is swallowed so that the base completion handling still
        /// runs.
        /// </summary>
        public override void OnInitialLoadComplete()
        {
            try
            {
                Facebook.Unity.FB.ActivateApp();
            }
            catch (Exception) { }
            
            base.OnInitialLoadComplete();
        }

        /// <summary>
        /// Looks for a request of the given type that the current user sent to this friend. For
        /// example, a waiting AskForExtraLife from us gives true for AskForExtraLife but false for
        /// GiveExtraLife. On a match the friend is also added to FriendsWeHaveSentLivesRecently,
        /// whatever the type, and the Contains check prevents duplicates.
        /// </summary>
        public override LansaLix.FileSystem.IAsyncToken<bool> AlreadyPendingRequest(SocialFriendGeneric socialFriend, SocialRequest.RequestType requestType)
        {
            var token = new LansaLix.FileSystem.AsyncToken<bool>();
            if (socialFriend != null && socialFriend.UserId != null)
            {
                _facebookService.GetPendingRequestsForUser(socialFriend.UserId).Ready(pendingToken =>
                {

                    if (pendingToken.Success)
                    {
                        FacebookRequestList pendingRequestsToThisFriend = pendingToken.Value;
                        if (pendingRequestsToThisFriend != null)
                        {
                            if (pendingRequestsToThisFriend.Requests != null)
                            {
                                foreach (FacebookRequest fbRequest in pendingRequestsToThisFriend.Requests)
                                {
                                    // Only requests whose sender equals the current access token's
                                    // user id count. Requests the friend received from other
                                    // people are ignored.
                                    if (fbRequest.Sender.FacebookId == Facebook.Unity.AccessToken.CurrentAccessToken.UserId)
                                    {
                                        // A payload that deserializes to null is skipped, and the
                                        // search continues with the next request.
                                        SocialRequestData requestData = JsonConvert.DeserializeObject<SocialRequestData>(fbRequest.Data);
                                        if (requestData != null)
                                        {
                                            if (requestData.Type == requestType)
                                            {
                                                token.Succeed(true);
                                                if (!FriendsWeHaveSentLivesRecently.Contains(socialFriend))
                                                {
                                                    FriendsWeHaveSentLivesRecently.Add(socialFriend);
                                                }
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Reached when nothing matched, including when the list or its Requests
                        // collection is null.
                        token.Succeed(false);
                    }
                    else
                    {
                        token.Fail(pendingToken.Error);
                    }
                });
            }
            else
            {
                // A null friend or null UserId fails at once, without a Facebook call.
                token.Fail("Invalid friend.");
            }
            return token;
        }

        /// <summary>
        /// Posts a fixed link, caption, description and picture, with levelIndex placed into the
        /// link name exactly as given and no offset applied.
        /// </summary>
        public override void PostToFeedBeatLevel(int levelIndex)
        {
            PostToFeed("http://www.studio.example", "I beat level " + levelIndex + " in Puzzle Raiders!", "Jealous much?", "Come join the fun!", "http://ia.media-imdb.com/images/M/MV5BMjA0ODEzMTc1Nl5BMl5BanBnXkFtZTcwODM2MjAxNA@@._V1_SX214_.jpg");
        }

        public override LansaLix.FileSystem.IAsyncToken<bool> OpenGraphAction(string actionName, Dictionary<string, string> parameters)
        {
            return _facebookService.OpenGraphAction(actionName, parameters);
        }

		public override void LogAchievedLevel(int level)
		{
			_facebookService.LogAchievedLevel(level);
		}

		public override void LogActivatedApp()
		{
			_facebookService.LogActivatedApp();
		}

		public override void LogCompletedTutorial(string name)
		{
			_facebookService.LogCompletedTutorial(name);
		}

		public override void LogInitiatedCheckout(string productId)
		{
			_facebookService.LogInitiatedCheckout(productId);
		}

		public override void LogSpentCredits(int amount, string description)
		{
			_facebookService.LogSpentCredits(amount, description);
		}

		public override void LogPurchase(float amount, string productId)
		{
			_facebookService.LogPurchase(amount, productId);
		}

		public override void PostToFeed(string link, string linkName, string linkCaption, string linkDescription, string picture)
		{
			_facebookService.PostToFeed(link, linkName, linkCaption, linkDescription, picture);
		}
		
		/// <summary>
		/// Signs in to Parse using the current Facebook user id and token string with a fixed
		/// far-future expiry. On success it passes the Parse user to OnSocialUserChanged and
		/// refreshes the permission cache. If Facebook is not logged in, it fails at once.
		/// </summary>
		protected LansaLix.FileSystem.IAsyncToken<bool> FacebookLogin()
        {
            var token = new LansaLix.FileSystem.AsyncToken<bool>();
            if (_facebookService.IsLoggedIn)
            {
                // UserId is set before the Parse sign-in finishes, so it holds the Facebook id
                // even if that sign-in then fails.
                UserId = _facebookService.FacebookId;

                ParseFacebookUtils.LogInAsync(Facebook.Unity.AccessToken.CurrentAccessToken.UserId,
                    Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, new DateTime(3000, 1, 1))
                    .ContinueWith(task =>
                    {

                        // The ContinueWith continuation can run off the Unity main thread. The
                        // permission update is therefore queued through UnityMainThreadRunner,
                        // while the token is completed directly from the continuation.
                        if (task.IsFaulted)
                        {
                            token.Fail(task.Exception);
                        }
                        else
                        {
                            OnSocialUserChanged(task.Result);

                            UnityMainThreadRunner.Run(() =>
                            {
                                _facebookService.PermissionCache.UpdatePermissions();
                            });
                            token.Succeed(true);
                        }
                    });
            }
            else
            {
                token.Fail("Not logged in to Facebook: " + token.Error);
            }
            return token;
        }
		
        /// <summary>
        /// Fetches the player's picture, then the friends who have the app installed, then those
        /// friends' Parse users. It builds one SocialFriendWithApp for each friend that has stored
        /// progress. The token succeeds once every picture fetch it started has returned.
        /// </summary>
        protected override LansaLix.FileSystem.IAsyncToken<List<SocialFriendWithApp>> GetFriends()
        {

            var asyncToken = new LansaLix.FileSystem.AsyncToken<List<SocialFriendWithApp>>();
            _facebookService.GetProfilePicture(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, FacebookService.ProfilePictureSize.SmallSquare).Ready(playerPictureToken =>
            {
                // Reset first, so that a failed fetch does not leave the previous user's picture
                // in place.
                PlayerProfilePicture = null;
                if (playerPictureToken.Success)
                {
                    PlayerProfilePicture = playerPictureToken.Value;
                }
            
                _facebookService.GetFriendsWhoHaveAppInstalled().Ready(installedFriendsToken => {
                    if (installedFriendsToken.Success)
                    {
                        // The list and player names change only after the installed-friends call
                        // succeeds. A failed call leaves the earlier list intact.
                        SocialFriendWithAppList.Clear();
                        PlayerFirstName = _facebookService.FirstName;
                        PlayerLastName = _facebookService.LastName;

                        FacebookFriendList fbFriendList = installedFriendsToken.Value;
                        int numFriends = 0;
                        if (fbFriendList != null && fbFriendList.Friends != null)
                        {
                            numFriends = fbFriendList.Friends.Count;
                        }
                        // With no friends the Parse query is skipped and the cleared, empty list
                        // is returned.
                        if (numFriends == 0)
                        {
                            asyncToken.Succeed(SocialFriendWithAppList);
                            return;
                        }
                        FindFriendUsers(fbFriendList).Ready(usersToken => {
                            if (usersToken.Success)
                            {
                                var userList = usersToken.Value;

                                // Single-element array that every picture callback shares as the
                                // count of picture fetches still outstanding.
                                int[] profilePictureRequestCount = new int[1];
                                foreach(FacebookFriend friend in fbFriendList.Friends)
                                {
                                    // A friend is matched to a Parse user by the stored FacebookId
                                    // field. Friends with no Parse user, or with no
                                    // HighestLevelCompletedIndex or LevelScores, are left out. A
                                    // missing LevelStars only leaves stars null.
                                    var user = userList.FirstOrDefault(u => u.ContainsKey("FacebookId") && u["FacebookId"].ToString() == friend.Id);
                                    if (user == null)
                                    {
                                        continue;
                                    }
                                    string facebookId = friend.Id;
                                    if (!user.ContainsKey("HighestLevelCompletedIndex") || !user.ContainsKey("LevelScores"))
                                    {
                                        continue;
                                    }
                                    int highestCompletedLevel = Convert.ToInt32(user["HighestLevelCompletedIndex"]);
                                    List<int> stars = null;
                                    if (user.ContainsKey("LevelStars"))
                                    {
                                        stars = ExtractIntList(user["LevelStars"]);
                                    }

                                    SocialFriendWithApp friendData = new SocialFriendWithApp(userId: facebookId, firstName: friend.FirstName, lastName: friend.LastName, highestCompletedLevel: highestCompletedLevel, scores: ExtractIntList(user["LevelScores"]), stars: stars, profilePicture: null);
                                    SocialFriendWithAppList.Add(friendData);

                                    // Example: with three qualifying friends whose fetches finish
                                    // after the loop, the counter reaches 3. The third callback to
                                    // return brings it to 0 and succeeds the token, even if some
                                    // fetches failed.
                                    profilePictureRequestCount[0]++;
                                    _facebookService.GetProfilePicture(facebookId, FacebookService.ProfilePictureSize.SmallSquare).Ready(picturesToken =>
                                    {
                                        if (picturesToken.Success)
                                        {
                                            SetProfilePicture(facebookId, picturesToken.Value);
                                        }

                                        profilePictureRequestCount[0]--;
                                        // Clamping keeps the counter from going below zero.
                                        profilePictureRequestCount[0] = Math.Max(profilePictureRequestCount[0], 0);
                                        if (profilePictureRequestCount[0] == 0)
                                        {
                                            asyncToken.Succeed(SocialFriendWithAppList);
                                            return;
                                        }
                                    });
                                }
                                // If no friend qualified, no picture callback runs, so the empty
                                // list is returned here.
                                if (profilePictureRequestCount[0] == 0)
                                {
                                    asyncToken.Succeed(SocialFriendWithAppList);
                                    return;
                                }
                            }
                            else
                            {
                                asyncToken.Fail(usersToken.Error);
                            }
                        });
                    }
                    else
                    {
                        // Fails with a null error, so callers get no detail about why the
                        // installed-friends call failed.
                        asyncToken.Fail((object)null);
                    }
                });
            });
            return asyncToken;
        }

        public override LansaLix.FileSystem.IAsyncToken<Texture> GetFriendProfilePicture(string userID)
        {
            var asyncToken = new LansaLix.FileSystem.AsyncToken<Texture>();
            asyncToken.Fail("Not implemented.");
            return asyncToken;
        }

        /// <summary>
        /// Turns a Parse array field into ints. A null field gives null, a value that is not a
        /// List&lt;object&gt; gives an empty list, and each element goes through Convert.ToInt32.
        /// For example, elements 120L and 3.0 give [120, 3].
        /// </summary>
        private static List<int> ExtractIntList(object parseObjectField)
        {
            if (parseObjectField == null)
            {
                return null;
            }
            List<int> intList = new List<int>();
            List<object> parseList = parseObjectField as List<object>;
            if (parseList != null)
            {
                foreach (object item in parseList)
                {
                    intList.Add(Convert.ToInt32(item));
                }
            }
            return intList;
        }

        /// <summary>
        /// Builds the player's incoming requests from Facebook. Payloads that fail to parse are
        /// skipped. Senders are looked up in SocialFriendWithAppList and left null when not found.
        /// Invite requests are deleted on Facebook and left out of the result.
        /// </summary>
        protected override LansaLix.FileSystem.IAsyncToken<List<SocialRequest>> QueryPendingRequestsForPlayer()
        {
            var token = new LansaLix.FileSystem.AsyncToken<List<SocialRequest>>();

            _facebookService.GetPendingRequestsForPlayer().Ready(pendingToken =>
            {
                if (pendingToken.Success)
                {
                    List<SocialRequest> pendingRequests = new List<SocialRequest>();

                    FacebookRequestList pendingRequestsFromFB = pendingToken.Value;
                    if (pendingRequestsFromFB != null)
                    {
                        if (pendingRequestsFromFB.Requests != null)
                        {
                            foreach (FacebookRequest fbRequest in pendingRequestsFromFB.Requests)
                            {
                                SocialRequestData requestData = null;
                                // A parse error is swallowed for each request, so one malformed
                                // payload does not fail the whole query.
                                try
                                {
                                    requestData = JsonConvert.DeserializeObject<SocialRequestData>(fbRequest.Data);
                                }
                                catch (Exception) { }
                                if (requestData == null)
                                {
                                    continue;
                                }
                                SocialFriendWithApp friend = SocialFriendWithAppList.Find(delegate (SocialFriendWithApp friendGeneric) {
                                    return (friendGeneric.UserId == fbRequest.Sender.FacebookId);
                                });
                                SocialRequest socialRequest = new SocialRequest(requestData: requestData, friend: friend, requestId: fbRequest.RequestId);
                                if (socialRequest.RequestData.Type == SocialRequest.RequestType.Invite)
                                {
                                    // The deletion token is not waited on; the invite is simply
                                    // dropped from the returned list.
                                    _facebookService.DeletePendingRequest(fbRequest.RequestId);
                                }
                                else
                                {
                                    pendingRequests.Add(socialRequest);
                                }
                            }
                        }
                    }
                    token.Succeed(pendingRequests);
                }
                else
                {
                    token.Fail(pendingToken.Error);
                }
            });

            return token;
        }
        /// <summary>
        /// Serializes the request payload to JSON as the Facebook request data, which
        /// QueryPendingRequestsForPlayer and AlreadyPendingRequest later deserialize. Title,
        /// message and request must be non-null. Either friend collection may be null, in which
        /// case a null id array is passed to the service.
        /// </summary>
        protected override LansaLix.FileSystem.IAsyncToken<bool> SendRequest(IEnumerable<SocialFriendGeneric> friends, IEnumerable<SocialFriendGeneric> excludedFriends, string title, string message, SocialRequest request)
        {
            var token = new LansaLix.FileSystem.AsyncToken<bool>();
            if (title != null && message != null && request != null)
            {
                string[] userIds = null;
                if (friends != null)
                {
                    userIds = (from f in friends select f.UserId).ToArray();
                }

                string[] excludedUserIds = null;
                if (excludedFriends != null)
                {
                    excludedUserIds = (from f in excludedFriends select f.UserId).ToArray();
                }

                // A request with no RequestData is sent with an empty data string.
                string dataString = request.RequestData != null ? JsonConvert.SerializeObject(request.RequestData) : String.Empty;
                _facebookService.SendRequest(userIds, excludedUserIds, title, message, dataString).Ready(sendToken =>
                    {
                        if (sendToken.Success)
                        {
                            token.Succeed(true);
                        }
                        else
                        {
                            token.Fail("Could not send Facebook request:" + sendToken.Error);
                        }
                    });
            }
            else
            {
                token.Fail("Invalid request data.");
            }
            return token;
        }

        /// <summary>
        /// Deletes on Facebook by request id and returns the service's token as is. A null request
        /// or null id fails at once.
        /// </summary>
        protected override LansaLix.FileSystem.IAsyncToken<bool> DeleteRequestInternal(SocialRequest socialRequest)
        {
            if (socialRequest != null && socialRequest.RequestId != null)
            {
                return _facebookService.DeletePendingRequest(socialRequest.RequestId);
            }
            else
            {
                LansaLix.FileSystem.IAsyncToken<bool> asyncToken = new LansaLix.FileSystem.AsyncToken<bool>();
                ((LansaLix.FileSystem.AsyncToken<bool>)asyncToken).Fail("Deleting invalid request.");
                return asyncToken;
            }
        }

        /// <summary>
        /// Attaches the texture to the first app friend whose id matches. An id that is no longer
        /// in the list is ignored, for example when the list was rebuilt before the picture
        /// arrived.
        /// </summary>
        protected void SetProfilePicture(string facebookID, Texture texture)
        {
            SocialFriendWithApp friend = SocialFriendWithAppList.Find(delegate (SocialFriendWithApp friendWithApp)
            {
                return (friendWithApp.UserId == facebookID);
            });
            if (friend != null)
            {
                friend.ProfilePicture = texture;
            }
        }

        /// <summary>
        /// Runs a single Parse query for all users whose FacebookId is among the friend ids and
        /// copies the results into a list. Friends must be non-null; GetFriends calls this only
        /// after checking that there is at least one friend.
        /// </summary>
        private LansaLix.FileSystem.IAsyncToken<List<ParseUser>> FindFriendUsers(FacebookFriendList friendList)
        {
            var token = new LansaLix.FileSystem.AsyncToken<List<ParseUser>>();

            string[] friendUserIds = new string[friendList.Friends.Count];

            for (int i = 0; i < friendUserIds.Length; ++i)
            {
                friendUserIds[i] = friendList.Friends[i].Id;
            }

            ParseQuery<ParseUser> friendsQuery = ParseUser.Query.WhereContainedIn("FacebookId", friendUserIds);
            // Parse faults pass the task's AggregateException as the token error.
            friendsQuery.FindAsync().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    token.Fail(task.Exception);
                }
                else
                {
                    List<ParseUser> friendUserList = new List<ParseUser>();
                    foreach (ParseUser user in task.Result)
                    {
                        friendUserList.Add(user);
                    }
                    token.Succeed(friendUserList);
                }
            });

            return token;
        }
    }

    /// <summary>
    /// A platform request together with its typed payload and sender. RequestId is what the delete
    /// methods use to remove it.
    /// </summary>
    public class SocialRequest
	{
        /// <summary>
        /// Kept in SocialRequestData.Type and carried inside the JSON request data. Invite requests
        /// are deleted on read by the Facebook backend instead of being listed.
        /// </summary>
        public enum RequestType {
            None,
            GiveExtraLife,
            AskForExtraLife,
            GiveGateTicket,
            AskForGateTicket,
            Invite
        }

		/// <summary>
		/// Friend may be null when the sender is not a loaded app friend, as
		/// QueryPendingRequestsForPlayer allows.
		/// </summary>
		public SocialRequest(SocialRequestData requestData, SocialFriendGeneric friend, string requestId)
		{
            RequestData = requestData;
            Friend = friend;
            RequestId = requestId;
		}

        public SocialRequestData RequestData { get; set; }
        public SocialFriendGeneric Friend { get; set; }
        public string RequestId { get; set; }

		/// <summary>
		/// RequestData must be non-null here, or formatting throws NullReferenceException.
		/// </summary>
		public override string ToString()
		{
			return string.Format("[SocialRequest: Type={0}, DataInt={1}]", RequestData.Type, RequestData.DataInt);
		}
	}
}
