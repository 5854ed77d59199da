// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.AdRequest: a request made by its Builder; it holds nothing the stand-in ads use.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
