/*
 * Holds the shared state and logic for a social platform session: login status, friend lists,
 * pending requests and the friends who were recently sent lives. The platform calls are abstract
 * and are left to subclasses, such as fetching friends, querying, sending and deleting requests,
 * and logging events. LoadSocialData fetches friends, sets Loaded and then refreshes pending
 * requests. That refresh only works once Loaded is true. AcceptRequests re-queries the server,
 * grants incoming gifts, and answers incoming asks by sending gifts back, deleting each handled
 * request. Listeners are notified through events that are mostly run on the Unity main thread via
 * UnityMainThreadRunner.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Parse;
using LansaLix;
using LansaLix.FileSystem;

namespace LansaLix.Social {

	// Base controller for Facebook integration/interface
	// It doesn't know anything about our game characters, 
	// it just gets names from facebook. 
	public abstract class SocialManager {

		public delegate void DataChangedHandler();

		public event EventHandler LoginStatusChanged;
		public event DataChangedHandler OnDataChanged;
		public event EventHandler SocialRequestsChanged;
		public event Action<ParseUser> SocialUserChanged;
		
		public const string SOCIAL_ICON_NAME = "icon_facebook";
		/// <summary>
		/// Static and mutable, so views share one tint for social buttons.
		/// </summary>
		public static Color SOCIAL_BUTTON_TINT_COLOR = new Color32( 84, 44, 251, 255 );


		public enum SocialLoginStatus {
			LoggedOut,
			LoggingIn,
			LoggedIn
		}
		
		protected bool _logVerbose = true;
		
		public bool Loaded { get; protected set; }
		public virtual bool CanLogin {  
			get { return SocialLoginStatus.LoggedOut == LoginStatus; }
		}
		public SocialLoginStatus LoginStatus { 
			get { return _loginStatus; }
			// Raises LoginStatusChanged only when the value actually changes, so assigning
			// LoggedIn twice notifies once. The handler is queued onto the main thread rather than
			// run inline.
			protected set {
				var prevStatus = LoginStatus;
				_loginStatus = value;
				if (prevStatus != _loginStatus) {
					UnityMainThreadRunner.Run(OnLoginStatusChanged);
				}
			}
		}
		private SocialLoginStatus _loginStatus;
		
		// convenience methods for views
		public bool IsLoggedIn { get { return LoginStatus == SocialLoginStatus.LoggedIn; } }
		
		public List< SocialFriendWithApp > SocialFriendWithAppList { get; protected set; }
		public List< SocialFriendGeneric > SocialFriendList { get; protected set; }
		public List< SocialRequest > PendingSocialRequests { get { return _pendingSocialRequests; } }
		public int PendingSocialRequestCount { get { return _pendingSocialRequests.Count; } }

		/// <summary>
		/// Replaced wholesale by each successful query, and shrunk locally by DeleteRequest.
		/// </summary>
		protected List< SocialRequest > _pendingSocialRequests = new List< SocialRequest >();
		/// <summary>
		/// MinValue makes the first unforced UpdatePendingRequestsForPlayer call always query,
		/// because DateTime.Now is far past MinValue plus 15 seconds.
		/// </summary>
		private DateTime _lastPendingSocialRequestTime = DateTime.MinValue;
		/// <summary>
		/// Re-entry guards. While a friends load or a request query is in flight, a second call is
		/// skipped or fails instead of issuing a duplicate query.
		/// </summary>
		private bool _waitingOnLoadQuery = false;
		private bool _waitingOnRequestQuery = false;

		public Texture PlayerProfilePicture { get; protected set; }
		public string PlayerFirstName { get; protected set; }
		public string PlayerLastName { get; protected set; }
		public abstract bool IsInitialized { get; protected set; }
		public abstract string UserId { get; protected set; } // this is considered our generic player "key"
		public abstract bool CanAccessRequests { get; }

		/// <summary>
		/// Filled by SendRequest_GiveExtraLife and emptied only at the start of LoadSocialData, so
		/// "recently" means since the last social data load.
		/// </summary>
		protected List< SocialFriendGeneric > FriendsWeHaveSentLivesRecently { get; set; }

		public SocialManager() {
			SocialFriendList = new List< SocialFriendGeneric >();
			SocialFriendWithAppList = new List< SocialFriendWithApp >();
			FriendsWeHaveSentLivesRecently = new List<SocialFriendGeneric>();
		}

		public virtual bool IsServiceInstallationValid() {
			return true;
		}

		public virtual bool ShouldRequestServiceInstallation() {
			// With the default IsServiceInstallationValid returning true, this returns false
			// unless a subclass overrides either method.
			return !IsServiceInstallationValid();
		}

		public virtual void RequestServiceInstallation(Action<bool> actionOnFinished) {
			// default implementation does nothing
		}

		public abstract IAsyncToken<bool> Initialize();

		public abstract IAsyncToken<bool> Login();

		/// <summary>
		/// Default resolves immediately as a failure, so callers see Success false unless a
		/// subclass supports silent login.
		/// </summary>
		public virtual IAsyncToken<bool> LoginPassive() {
			var token = new AsyncToken<bool>();

			token.Fail( "Not Implemented" );

			return token;
		}

		public abstract void Logout();

		public abstract IAsyncToken<bool> AlreadyPendingRequest( SocialFriendGeneric socialFriend, SocialRequest.RequestType requestType );

		public abstract void PostToFeedBeatLevel( int levelIndex );

		protected abstract IAsyncToken< List< SocialFriendWithApp >> GetFriends();

		public abstract IAsyncToken< Texture > GetFriendProfilePicture( string userID );

		protected abstract IAsyncToken< List<SocialRequest>> QueryPendingRequestsForPlayer();
		protected abstract IAsyncToken< bool > SendRequest( IEnumerable< SocialFriendGeneric > friends, IEnumerable< SocialFriendGeneric > excludedFriends, string title, string message, SocialRequest request );
		protected abstract IAsyncToken< bool > DeleteRequestInternal( SocialRequest socialRequest );

		public abstract IAsyncToken< bool > OpenGraphAction( string actionName, Dictionary< string, string > parameters );

		public abstract void LogAchievedLevel( int level );
		public abstract void LogActivatedApp();
		public abstract void LogCompletedTutorial( string name );
		public abstract void LogInitiatedCheckout( string productId );
		public abstract void LogSpentCredits( int amount, string description );
		public abstract void LogPurchase( float amount, string productId );

		// Facebook Feed hook for posting meaningful event stories to a player's wall
		public abstract void PostToFeed( string link, string linkName, string linkCaption, string linkDescription, string picture );

		public virtual bool CanValidateInAppPurchases() {
			return false;
		}

		/// <summary>
		/// Default reports every receipt as valid. Paired with CanValidateInAppPurchases returning
		/// false, callers can tell that no real check happened.
		/// </summary>
		public virtual IAsyncToken< bool > ValidateInAppPurchase( string itemID, string receipt, string signature ) {
			var token = new AsyncToken<bool>();
			token.Succeed( true );

			return token;
		}

		/// <summary>
		/// Ignored while a previous load is still waiting, so overlapping calls collapse into one
		/// GetFriends query.
		/// </summary>
		public void LoadSocialData() {
			if ( !_waitingOnLoadQuery ) {

				FriendsWeHaveSentLivesRecently.Clear();

				// Load friends using things we said we would need in our permissions prompt at startup
				_waitingOnLoadQuery = true;

				GetFriends().Ready(
					(token) => {
						// Loaded must be set before the request refresh, because
						// UpdatePendingRequestsForPlayer fails with "Can't access requests yet."
						// while Loaded is false. If GetFriends fails, the refresh therefore fails
						// too, but OnDataChanged still fires.
						Loaded = token.Success;

						// Update requests for this player
						UpdatePendingRequestsForPlayer(true);

						// Inform whoever cares
						OnSocialDataChanged();

						_waitingOnLoadQuery = false;
					}
				);
			}
		}

		protected virtual void OnLoginStatusChanged() {
			// Invoked directly; the LoginStatus setter is what schedules this onto the main
			// thread.
			if ( LoginStatusChanged != null ) LoginStatusChanged( this, null );
		}

		protected void OnSocialRequestsChanged() {
			// Copies the event to a local before the null check and call. Callers in this class
			// wrap it in UnityMainThreadRunner.Run.
			var handler = SocialRequestsChanged;
			if ( handler != null ) {
				handler( this, null );
			}
		}

		protected void OnSocialDataChanged() {
			if( null != OnDataChanged ) {
				// The null check happens now, but the handlers run later when the main thread
				// picks up the queued action.
				UnityMainThreadRunner.Run(() => {
					OnDataChanged();
				});
			}
		}

		protected virtual void OnSocialUserChanged( ParseUser user ) {
			if ( null != SocialUserChanged ) {
				UnityMainThreadRunner.Run(() => {
					SocialUserChanged( user );
				});
			}
		}

		public virtual void OnInitialLoadComplete() {
			// does nothing in this base implementation
		}

		[Conditional("LANSALIX_DEVELOPMENT")]
		public void OutputSocialFriends() {
			foreach( var friend in SocialFriendWithAppList ) {
				var levels = string.Empty;
				foreach( var score in friend.LevelScores ){
					levels += score + ", ";
				}

			}
		}

		/// <summary>
		/// Returns the friends who have the app and whose UserId appears in the local player's
		/// GateTicketGifters list. Returns null rather than an empty list when that gifters list is
		/// null.
		/// </summary>
		public IList< SocialFriendWithApp > GetGateTicketGifterFriends() {
			var gifters = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.GateTicketGifters;
			if( null != gifters && null != SocialFriendList ) {
				var gifterFriends = SocialFriendWithAppList.FindAll( (friend) => {
							return gifters.Contains( friend.UserId );
						});
				return gifterFriends;
			}
			else {
				return null;
			}
		}

		/// <summary>
		/// Resolves with the pending request list. It fails without querying when data isn't
		/// loaded, when the platform can't access requests, or when a query is already in flight. A
		/// forced call still fails in that last case.
		/// </summary>
		public IAsyncToken< List< SocialRequest >> UpdatePendingRequestsForPlayer( bool forceQuery = false ) {
			var token = new AsyncToken< List< SocialRequest >>();

			// Get the pending requests from the server
			if ( Loaded && CanAccessRequests && !_waitingOnRequestQuery ) {

				// Unforced calls are throttled to one query per 15 seconds. For example, with a
				// query at t=0s, a call at t=10s gets the cached list, while a call at t=16s
				// queries the server again.
				if ( forceQuery || DateTime.Now > _lastPendingSocialRequestTime + TimeSpan.FromSeconds( 15 ) ) {
					// Query for requests
					_waitingOnRequestQuery = true;

					var requestCountBefore = _pendingSocialRequests.Count;

					QueryPendingRequestsForPlayer().Ready( (requestsToken) => {

						if ( requestsToken.Success ) {
							// Save the requests we got
							_pendingSocialRequests = requestsToken.Value;
							_lastPendingSocialRequestTime = DateTime.Now;

							// Only a change in count raises SocialRequestsChanged. A new list with
							// the same number of requests as before does not notify.
							if ( Loaded && requestCountBefore != _pendingSocialRequests.Count ) {
								// Inform whoever cares
								UnityMainThreadRunner.Run( OnSocialRequestsChanged );
							}
							token.Succeed( _pendingSocialRequests );
						} else {
							token.Fail( "Error getting pending social requests: " + requestsToken.Error );
						}

						// Cleared only inside the callback. The guard stays set until the query
						// completes, even on failure.
						_waitingOnRequestQuery = false;
					});
				} else {
					// Use what we have
					token.Succeed( _pendingSocialRequests );
				}
			} else {
				token.Fail( "Can't access requests yet." );
			}

			return token;
		}

		/// <summary>
		/// Resolves with initiatingRequests, the incoming asks that prompted this gift, so the
		/// caller can delete them once the send succeeds. On failure the same list is passed to
		/// Fail.
		/// </summary>
		public IAsyncToken< List< SocialRequest > > SendRequest_GiveExtraLife( List< SocialFriendGeneric > socialFriends, List< SocialRequest > initiatingRequests ) {

			var token = new AsyncToken< List< SocialRequest > >();

			// Create the request
			MonoSingleton<AppConfig>.Instance.Analytics.LogEvent( "Social_Lives_Send" );

			var requestData = new SocialRequestData();
			requestData.Type = SocialRequest.RequestType.GiveExtraLife;
			var request = new SocialRequest( requestData, null, null );

			if ( null != socialFriends ) {
				// Friends are marked as recently sent a life before the send completes, whether or
				// not it succeeds.
				FriendsWeHaveSentLivesRecently.AddRange( socialFriends );
			}

			var title = Localization.Get( "TXTID_SEND_GIVE_EXTRA_LIFE_TITLE" );
			var message = Localization.Get( "TXTID_SEND_GIVE_EXTRA_LIFE_MESSAGE" );
			SendRequest( socialFriends, null, title, message, request ).Ready( (sendToken) => {
				if ( sendToken.Success ) {
					token.Succeed( initiatingRequests );
				} else {
					token.Fail( initiatingRequests );
				}
			});

			return token;
		}

		/// <summary>
		/// Like SendRequest_GiveExtraLife, but the gate index travels in DataInt, so the receiver
		/// can grant the ticket for that exact gate.
		/// </summary>
		public IAsyncToken< List< SocialRequest > > SendRequest_GiveGateTicket( List< SocialFriendGeneric > socialFriends, int gatedLevelIndex, List< SocialRequest > initiatingRequests ) {

			var token = new AsyncToken< List< SocialRequest > >();

			// Create the request
			MonoSingleton<AppConfig>.Instance.Analytics.LogEvent( "Social_GateTicket_Send", new Dictionary<string, object>{{"GateIndex", gatedLevelIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}} );

			var requestData = new SocialRequestData();
			requestData.Type = SocialRequest.RequestType.GiveGateTicket;
			requestData.DataInt = gatedLevelIndex;
			var request = new SocialRequest( requestData, null, null );

			var title = Localization.Get( "TXTID_SEND_GIVE_GATE_TICKET_TITLE" );
			var message = Localization.Get( "TXTID_SEND_GIVE_GATE_TICKET_MESSAGE" );
			// Fills any {0} placeholder in the localized message with the gate index.
			var substitutedMessage = string.Format( message, gatedLevelIndex );
			SendRequest( socialFriends, null, title, substitutedMessage, request ).Ready( (sendToken) => {
				if ( sendToken.Success ) {
					token.Succeed( initiatingRequests );
				} else {
					token.Fail( initiatingRequests );
				}
			});
			return token;
		}

		public IAsyncToken< bool > SendRequest_AskForExtraLife( List< SocialFriendGeneric > socialFriends ) {
			// Create the request
			MonoSingleton<AppConfig>.Instance.Analytics.LogEvent( "Social_Lives_Ask" );

			var requestData = new SocialRequestData();
			requestData.Type = SocialRequest.RequestType.AskForExtraLife;
			var request = new SocialRequest( requestData, null, null );

			var title = Localization.Get( "TXTID_SEND_ASK_FOR_EXTRA_LIFE_TITLE" );
			var message = Localization.Get( "TXTID_SEND_ASK_FOR_EXTRA_LIFE_MESSAGE" );
			return SendRequest( socialFriends, null, title, message, request );
		}

		public IAsyncToken< bool > SendRequest_AskForGateTicket( List< SocialFriendGeneric > socialFriends, int gatedLevelIndex ) {
			// Create the request
			MonoSingleton<AppConfig>.Instance.Analytics.LogEvent( "Social_GateTicket_Ask", new Dictionary<string, object>{{"GateIndex", gatedLevelIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}} );

			var requestData = new SocialRequestData();
			requestData.Type = SocialRequest.RequestType.AskForGateTicket;
			requestData.DataInt = gatedLevelIndex;
			var request = new SocialRequest( requestData, null, null );

			var title = Localization.Get( "TXTID_SEND_ASK_FOR_GATE_TICKET_TITLE" );
			var message = Localization.Get( "TXTID_SEND_ASK_FOR_GATE_TICKET_MESSAGE" );
			return SendRequest( socialFriends, null, title, message, request );
		}

		public IAsyncToken< bool > SendRequest_Invite( List< SocialFriendGeneric > friends ) {
			// Create the request
			MonoSingleton<AppConfig>.Instance.Analytics.LogEvent( "Social_Invite" );

			var requestData = new SocialRequestData();
			requestData.Type = SocialRequest.RequestType.Invite;
			var request = new SocialRequest( requestData, null, null );

			var title = Localization.Get( "TXTID_SEND_INVITE_TITLE" );
			var message = Localization.Get( "TXTID_SEND_INVITE_MESSAGE" );
			return SendRequest( friends, null, title, message, request );
		}

		/// <summary>
		/// Passing null accepts every pending request. Otherwise only the requests whose RequestId
		/// is also in a freshly queried server list are handled, and the server's copies are used.
		/// For example, asking for IDs A and B when the server now has only B handles just B. This
		/// stops a request already accepted elsewhere from being granted again.
		/// </summary>
		public IAsyncToken< bool > AcceptRequests( IEnumerable<SocialRequest> requests ) {
			var token = new AsyncToken< bool >();

			// We need to get a new set of requests and resolve them against our known set so that we don't
			// double-accept requests we already know about
			var requestCountBefore = _pendingSocialRequests.Count;

			// A forced refresh. It still fails if another request query is in progress, and then
			// AcceptRequests fails with that error.
			UpdatePendingRequestsForPlayer( true ).Ready( (getToken) => {
				if ( getToken.Success ) {

					var allRequests = new List<SocialRequest>( getToken.Value );
					var validRequests = allRequests;

					if ( null != requests ) {
						validRequests = new List<SocialRequest>();
						foreach( var request in requests ) {
							var validCopy = allRequests.FirstOrDefault( r => r.RequestId == request.RequestId );
							if ( null != validCopy ) {
								validRequests.Add( validCopy );
							}
						}
					}

					// Gifts are applied synchronously first. The two ask handlers then run one
					// after the other, and each sends gifts back.
					AcceptGiveExtraLifeRequests( validRequests );
					AcceptGiveGateTicketRequests( validRequests );

					AcceptAskForExtraLifeRequests( validRequests ).Ready( (askForExtraLifeToken) => {
						AcceptAskForGateTicketRequests( validRequests ).Ready( (askForGateTicketToken) => {

							// Compares against the count taken before the refresh, so deletions
							// made while accepting raise SocialRequestsChanged.
							if ( requestCountBefore != _pendingSocialRequests.Count ) {
								UnityMainThreadRunner.Run( OnSocialRequestsChanged );
							}

							// Each ask handler resolves Success with value false when it had
							// nothing to do, so an empty category still counts as success here.
							if ( askForExtraLifeToken.Success && askForGateTicketToken.Success ) {
								token.Succeed( true );
							} else {
								token.Fail( askForGateTicketToken.Error );
							}
							
						});
					});
				} else {
					token.Fail( getToken.Error );
				}
			});

			return token;
		}

		public IAsyncToken< bool > AcceptAllRequests() {
			return AcceptRequests( null );
		}

		public IAsyncToken< bool > DeleteRequest( SocialRequest socialRequest ) {
			var token = new AsyncToken<bool>();

			// The local copy is removed immediately, whatever the server delete later reports.
			if ( _pendingSocialRequests.Contains( socialRequest ) ) {
				_pendingSocialRequests.Remove( socialRequest );
			}

			DeleteRequestInternal( socialRequest ).Ready( (deleteToken) => {
				if ( deleteToken.Success ) {
					token.Succeed( true );
				} else {
					token.Fail( "Error deleting social request: " + deleteToken.Error );
				}
			} );

			return token;
		}

		public bool HaveRecentlySentLifeToFriend( SocialFriendGeneric friend ) {
			return FriendsWeHaveSentLivesRecently.Contains( friend );
		}

		public static string MakeSocialPlatformStringID( string baseStringID ) {
			// For example, "SCORE" becomes "TXTID_FACEBOOK_SCORE".
			return string.Format( "TXTID_FACEBOOK_{0}", baseStringID );
		}

		protected void AcceptGiveExtraLifeRequests( IEnumerable<SocialRequest> requests ) {
			// ToList materialises the filter before the loop, because DeleteRequest removes items
			// from _pendingSocialRequests during iteration.
			var giveExtraLifeRequests = requests.Where( r => r.RequestData.Type == SocialRequest.RequestType.GiveExtraLife ).ToList();

			foreach( var request in giveExtraLifeRequests ) {
				// One life per gift request. Nothing here saves the player afterwards, unlike the
				// gate ticket path.
				MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Lives++;
				DeleteRequest( request );
			}
		}

		protected void AcceptGiveGateTicketRequests( IEnumerable<SocialRequest> requests ) {
			var giveGateTicketRequests = requests.Where( r => r.RequestData.Type == SocialRequest.RequestType.GiveGateTicket ).ToList();

			var saveLocalPlayerRequired = false;
			foreach( var request in giveGateTicketRequests ) {

				var gateLevelIndex = request.RequestData.DataInt;

				var accepted = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.AcceptGateTicket( request.Friend.UserId, gateLevelIndex );
				// Tracks whether any ticket was actually accepted, so the player is saved once
				// after the loop instead of once per request.
				saveLocalPlayerRequired = saveLocalPlayerRequired || accepted;

				// Deleted whether or not AcceptGateTicket accepted the ticket.
				DeleteRequest( request );
			}

			if ( saveLocalPlayerRequired ) {
				MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer( false );
			}
		}

		protected IAsyncToken< bool > AcceptAskForExtraLifeRequests( IEnumerable<SocialRequest> requests ) {
			var token = new AsyncToken<bool>();

			var askForExtraLifeRequests = requests.Where( r => r.RequestData.Type == SocialRequest.RequestType.AskForExtraLife ).ToList();

			// One friend per ask request. Three asks from the same friend put that friend in the
			// list three times.
			var friendsToSendLifeTo = askForExtraLifeRequests.Select( request => request.Friend ).ToList();
			
			if ( friendsToSendLifeTo.Count() > 0 ) {

				// All askers are answered in a single send, and the original asks come back
				// through sendToken.Value to be deleted.
				SendRequest_GiveExtraLife( friendsToSendLifeTo, askForExtraLifeRequests).Ready((sendToken) => {

					if ( sendToken.Success ) {
						var requestsToDelete = sendToken.Value;
						if ( null != requestsToDelete ) {
							foreach( var deleteRequest in requestsToDelete ) {
								DeleteRequest( deleteRequest );
							}
						}
						token.Succeed( true );
					} else {
						token.Fail( "AcceptAskForExtraLifeRequests(): Failure: " + sendToken.Error );
					}

				});
			} else {
				token.Succeed( false );
			}

			return token;
		}

		protected IAsyncToken< bool > AcceptAskForGateTicketRequests ( IEnumerable<SocialRequest> requests ) {
			var token = new AsyncToken< bool >();

			var askForGateTicketRequests = requests.Where( r => r.RequestData.Type == SocialRequest.RequestType.AskForGateTicket ).ToList();

			if ( askForGateTicketRequests.Count > 0 ) {

				// Distinct gate indices decide how many sends happen. For example, asks for gates
				// 3, 3 and 5 produce two sends: the two gate-3 askers together, and the gate-5
				// asker alone.
				var gateIndices = askForGateTicketRequests.Select( request => request.RequestData.DataInt ).Distinct();

				// We need to group request for gate tickets by gate index because the gate ticket we send has to be the
				// same as what the requester asked for
				var sendRequestCount = gateIndices.Count();
				// Shared by every send callback and the countdown below. The outer token resolves
				// only after the last callback, and fails if any one send failed.
				var allSucceeded = true;

				foreach( var gateIndex in gateIndices ) {
					var gateIndexRequests = askForGateTicketRequests.Where( request => request.RequestData.DataInt == gateIndex ).ToList();
					var friendsToGiveGateTicketTo = gateIndexRequests.Select( request => request.Friend ).ToList();

					SendRequest_GiveGateTicket( friendsToGiveGateTicketTo, gateIndex, gateIndexRequests ).Ready( (sendToken) => {

						allSucceeded = allSucceeded && sendToken.Success;

						if ( sendToken.Success ) {
							var requestsToDelete = sendToken.Value;
							if ( null != requestsToDelete ) {
								// Deletes the asks for this gate index, captured when the loop set
								// up this send.
								foreach( var deleteRequest in gateIndexRequests ) {
									DeleteRequest( deleteRequest );
								}
							}
						}

						sendRequestCount--;
						// Once all the send requests are done we can evalute our token
						if ( sendRequestCount <= 0 ) {
							if ( allSucceeded ) {
								token.Succeed( true );
							} else {
								token.Fail( "AcceptAskForGateTicketRequests: Faiure in at least one ticket gift request." );
							}
						}
					});
				}

			} else {
				token.Succeed( false );
			}

			return token;
		}

		[Conditional("LANSALIX_DEVELOPMENT")]
		protected void LogVerbose( string message ) {
			if ( _logVerbose ) {
			}
		}
	}
}
