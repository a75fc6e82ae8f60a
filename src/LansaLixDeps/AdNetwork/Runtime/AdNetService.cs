/*
 * Abstract contract for an ad provider, covering banner, interstitial and rewarded video ads, plus
 * hooks for game loading, sessions, the back button and game flow. A caller can check support and
 * readiness before fetching or displaying an ad. The display calls return an async token that
 * holds the outcome, rather than returning it directly. The enums describe an ad's progress, why
 * it ended, and where in the game it was requested.
 */
using UnityEngine;

namespace LansaLix.AdNetwork
{
	public abstract class AdNetService 
	{
		public enum AdNetStatus
		{
			/// <summary>
			/// As the first member this is the default value of an unset AdNetStatus.
			/// </summary>
			UNCLASSIFIED,
			Initiated,
			InProgress,
			Completed,
		}

		public enum AdNetResponse
		{
			/// <summary>
			/// As the first member this is the default value of an unset AdNetResponse.
			/// </summary>
			UNCLASSIFIED,
			NoneAvailable,
			TimedOut,
			TooManyRequested,
			ServiceFailure,
			ClosedByUser,
		}

		public enum AdNetLocation
		{
			Bootup,
			EndOfLevel,
			Incentivized,
		}

        /// <summary>
        /// The setter is protected, so only implementations can change the value.
        /// </summary>
        public abstract bool hasVisibleElement { get; protected set; }

        public abstract bool IsBannerShowing { get; }
        public abstract bool IsInterstitialShowing { get; }

        // Game level loading...
        //
        public abstract void InitForGame();
        public abstract void DeinitForGame();

        // Session life cycle...
        //
        public abstract void StartSession();
        public abstract void UpdateSession();
        public abstract void EndSession();

        // We are handling taking control of the Back Button
        public abstract bool BackButtonPressed();

        // BannerAd...
        //
        public abstract bool HasBannerAdSupport();
        public abstract void FetchBannerAd();
        public abstract void DisplayBannerAd();
        public abstract void HideBannerAd();

        // InterstitialAd...
        //
        public abstract bool HasInterstitialAdSupport();

        public abstract bool IsReadyToDisplayInterstitial(AdNetLocation context);

        public abstract void FetchInterstitialAd(AdNetLocation context);

        public abstract FileSystem.IAsyncToken<bool> DisplayInterstitialAd(AdNetLocation context);

        // RewardVideoAd... Basic Leveraging for X credit....
        //
        public abstract bool HasVideoAdSupport();

        public abstract bool IsReadyToDisplayVideo();

        public abstract void FetchVideoAd();

        /// <summary>
        /// The int result carries the reward; AdNetUnity's version, for instance, fails the token
        /// with an AdNetResponse when no reward is due.
        /// </summary>
        public abstract FileSystem.IAsyncToken<int> DisplayVideoRewardAd();

        public abstract void OnDisplayedVideoRewardAd();

        /// <summary>
        /// The reward is 0 when a caller passes none.
        /// </summary>
        public abstract void OnCompletedVideoRewardAd(int reward = 0);

        public abstract void OnTerminatedVideoRewardAd(AdNetResponse reason);

        // App Flow...
        //
        public abstract void OnGameInitialLoad();

        public abstract void OnGameLevelStarted();
        public abstract void OnGameLevelFinished();
    }
}
