// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service that is not rebuilt: a
// banner request is only counted, and nothing is fetched or shown.
namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        /// <summary>
        /// How many banners were requested.
        /// </summary>
        public static int requests;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) { requests++; }
    }
}
