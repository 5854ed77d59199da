// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.BannerView: a banner that loads and shows at once, and hides.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        private readonly string _adUnitId;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            _adUnitId = adUnitId;
        }

        /// <summary>
        /// Raises OnAdLoaded at once, never OnAdFailedToLoad; the real BannerView loads
        /// asynchronously and can fail.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Debug.Log("[Ads] banner " + _adUnitId + " shown");
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public void Hide()
        {
            Debug.Log("[Ads] banner " + _adUnitId + " hidden");
        }

        public void Destroy()
        {
        }
    }
}
