// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.Reward: what a watched rewarded video gives.
using System;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }
}
