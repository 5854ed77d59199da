// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.AdSize: the banner size (only the standard banner).
namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();

        private AdSize()
        {
        }
    }
}
