using LansaLix.FileSystem;

namespace LansaLix.AdNetwork
{
	/// <summary>
	/// The app's side of the ad network: shows an ad where the game asks for one, when the service has one.
	/// </summary>
	public class AdManager
	{
		private readonly AdNetService _adNetService;

		public AdManager(AdNetService adNetService)
		{
			_adNetService = adNetService;
			_adNetService.InitForGame();
			_adNetService.StartSession();
		}

		public bool IsBannerShowing { get { return _adNetService.IsBannerShowing; } }

		// True when a showing ad took the back button for itself
		public bool BackButtonPressed()
		{
			return _adNetService.BackButtonPressed();
		}

		public IAsyncToken<bool> InitiaiteInterstitialAd(AdNetService.AdNetLocation location)
		{
			if (_adNetService.HasInterstitialAdSupport() && _adNetService.IsReadyToDisplayInterstitial(location))
			{
				return _adNetService.DisplayInterstitialAd(location);
			}

			AsyncToken<bool> token = new AsyncToken<bool>();
			token.Fail(AdNetService.AdNetResponse.NoneAvailable);
			return token;
		}

		// Succeeds with the reward earned; fails with an AdNetService.AdNetResponse
		public IAsyncToken<int> InitiateVideoRewardAd()
		{
			AsyncToken<int> token = new AsyncToken<int>();
			if (!_adNetService.HasVideoAdSupport())
			{
				token.Fail(AdNetService.AdNetResponse.NoneAvailable);
				return token;
			}

			_adNetService.OnDisplayedVideoRewardAd();
			_adNetService.DisplayVideoRewardAd().Ready(result =>
			{
				if (result.Success)
				{
					_adNetService.OnCompletedVideoRewardAd(result.Value);
					token.Succeed(result.Value);
				}
				else
				{
					_adNetService.OnTerminatedVideoRewardAd(result.Error is AdNetService.AdNetResponse ? (AdNetService.AdNetResponse)result.Error : AdNetService.AdNetResponse.ServiceFailure);
					token.Fail(result.Error);
				}
			});
			return token;
		}
	}
}
