// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.RewardBasedVideoAd: one video that loads at once, and shows at once,
// reports that it was watched (OnAdRewarded) and closed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd _instance = new RewardBasedVideoAd();
        private bool _loaded;
        private string _adUnitId;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public static RewardBasedVideoAd Instance { get { return _instance; } }

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _adUnitId = adUnitId;
            _loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        /// <summary>
        /// The plugin plays a video the user may close unrewarded; here Show raises OnAdOpening,
        /// OnAdRewarded with a fixed reward, and OnAdClosed at once.
        /// </summary>
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Debug.Log("[Ads] rewarded video " + _adUnitId + " watched");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
