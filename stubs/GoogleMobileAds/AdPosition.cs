// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.AdPosition: where a banner sits.
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom
    }
}
