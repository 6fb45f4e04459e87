// Stand-in for the ad network's plugin: start-up, ad requests and banners. Nothing is fetched or shown.
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static string AppId { get; private set; }

        public static void Initialize(string inAppId)
        {
            AppId = inAppId;
        }
    }

    public enum AdSize
    {
        SmartBanner
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        private readonly string _adUnitId;
        private bool _loaded;
        private bool _shown;
        private bool _destroyed;

        public BannerView(string inAdUnitId, AdSize inAdSize, AdPosition inAdPosition)
        {
            _adUnitId = inAdUnitId;
        }

        /// <summary>
        /// A loaded banner shows until it is hidden, which is why GoogleAdsManager hides each at once.
        /// </summary>
        public void LoadAd(AdRequest inRequest)
        {
            _loaded = true;
            _shown = true;
        }

        public void Show()
        {
            _shown = true;
        }

        public void Hide()
        {
            _shown = false;
        }

        public void Destroy()
        {
            _destroyed = true;
            _shown = false;
        }

        public override string ToString()
        {
            return "BannerView " + _adUnitId + (_destroyed ? " destroyed" : !_loaded ? " not loaded" : _shown ? " shown" : " hidden");
        }
    }
}
