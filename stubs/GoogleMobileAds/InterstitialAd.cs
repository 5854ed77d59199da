// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.InterstitialAd: it loads at once, and shows at once and reports that it closed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Unlike the plugin, which loads over the network and may fail, this marks the ad loaded and
    /// raises OnAdLoaded at once.
    /// </summary>
    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            _loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Debug.Log("[Ads] interstitial " + _adUnitId + " shown and closed");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            _loaded = false;
        }
    }
}
