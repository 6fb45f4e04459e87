// Stand-in for the ad configuration the game downloads from its own server, which is not in this
// code: it holds the ad network's public test IDs.
public class AdMobConfig
{
    public string AdAppID = "ca-app-pub-3940256099942544~3347511713";
    public string AdShopBannerID = "ca-app-pub-3940256099942544/6300978111";
    public string AdGameOverBannerID = "ca-app-pub-3940256099942544/6300978111";
    public string AdGemShopBannerID = "ca-app-pub-3940256099942544/6300978111";
    public string AdRewardedVideoID = "ca-app-pub-3940256099942544/5224354917";
}
