/*
 * AdNetService implementation on the Unity Ads API. Only readiness checks and the display of
 * interstitial and rewarded video ads call Unity Ads; the banner, session and flow methods are
 * empty, and the banner and interstitial showing flags always read false. Each display call
 * creates an async token, shows an Advertisement placement if one is ready, and resolves the token
 * from the ShowResult callback; when nothing is ready the token fails at once. Callers therefore
 * get a token back either way and learn the outcome from it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

namespace LansaLix.AdNetwork
{
    public class AdNetUnity : AdNetService
    {
        public AdNetUnity()
        {
        }

        /// <summary>
        /// Nothing in this class sets the property, so it keeps its default of false.
        /// </summary>
        public override bool hasVisibleElement { get; protected set; }

        public override bool IsBannerShowing { get { return false; } }
        public override bool IsInterstitialShowing { get { return false; } }



        public override void InitForGame()
        {
        }
        public override void DeinitForGame()
        {
        }
        public override void StartSession()
        {
        }
        public override void UpdateSession()
        {
        }
        public override void EndSession()
        {
        }

        public override bool BackButtonPressed()
        {
            return false;
        }

        public override bool HasBannerAdSupport()
        {
            return false;
        }
        public override void FetchBannerAd()
        {
        }
        public override void DisplayBannerAd()
        {
        }
        public override void HideBannerAd()
        {
        }

        public override bool HasInterstitialAdSupport()
        {
            return false;
        }

        /// <summary>
        /// The context argument does not affect the result here.
        /// </summary>
        public override bool IsReadyToDisplayInterstitial(AdNetLocation context)
        {
            return Advertisement.IsReady();
        }
        
        public override void FetchInterstitialAd(AdNetLocation context)
        {
        }

        public override FileSystem.IAsyncToken<bool> DisplayInterstitialAd(AdNetLocation context)
        {
            FileSystem.AsyncToken<bool> token = new FileSystem.AsyncToken<bool>();
            Debug.Log("DisplayInterstitialAd");
            // Readiness is checked before showing so that an unready ad fails the token at once
            // instead of leaving it pending.
            if (Advertisement.IsReady()) {

                ShowOptions options = new ShowOptions
                {
                    resultCallback = result =>
                    {
                        Debug.Log("DisplayInterstitialAd - result: " + result);
                        switch (result)
                        {
                            case ShowResult.Finished: token.Succeed(true); break;
                            // A skipped interstitial succeeds with true, the same as a finished
                            // one; only Failed fails the token, with a message string.
                            case ShowResult.Skipped: token.Succeed(true); break;
                            case ShowResult.Failed: token.Fail("ad failed"); break;
                        }
                        return;
                    }
                };

                Advertisement.Show("video", options);
            }
            else
            {
                token.Fail("no ad ready");
            }
            return token;
        }

        public override bool HasVideoAdSupport()
        {
            return true;
        }

        public override bool IsReadyToDisplayVideo()
        {
            // Readiness is checked for the rewardedVideo placement, the same one
            // DisplayVideoRewardAd shows.
            return Advertisement.IsReady ("rewardedVideo");
        }

        public override void FetchVideoAd()
        {
        }
        public override FileSystem.IAsyncToken<int> DisplayVideoRewardAd()
        {
            FileSystem.AsyncToken<int> token = new FileSystem.AsyncToken<int>();
            
            if (IsReadyToDisplayVideo())
            {
                
                ShowOptions options = new ShowOptions
                {
                    resultCallback = result =>
                    {
                        switch(result)
                        {
                            case ShowResult.Finished:
                                // Only a fully watched video resolves the token, with a fixed
                                // value of 3.
                                token.Succeed(3);
                                break;
                            case ShowResult.Skipped:
                                // A skip fails the token with ClosedByUser instead of succeeding
                                // with zero, so callers can tell a skip from a service failure.
                                token.Fail(AdNetResponse.ClosedByUser);
                                break;
                            case ShowResult.Failed:
                                token.Fail(AdNetResponse.ServiceFailure);
                                break;
                        }
                    }
                };
                
                Advertisement.Show("rewardedVideo", options);
            }
            else
                token.Fail(AdNetResponse.NoneAvailable);
            
            return token;
        }

        public override void OnDisplayedVideoRewardAd()
        {
        }

        public override void OnCompletedVideoRewardAd(int reward = 0)
        {
        }

        public override void OnTerminatedVideoRewardAd(AdNetResponse reason)
        {
        }


        public override void OnGameInitialLoad()
        {
        }
        public override void OnGameLevelStarted()
        {
        }
        public override void OnGameLevelFinished()
        {
        }
    }
}
