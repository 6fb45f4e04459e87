/*
 * Tests for the ad manager and the player's data, run against a scene built by the SceneTest base,
 * with time passed through Wait before state is checked. The ad tests read private BannerView
 * fields by name to see whether each banner is shown or hidden, and they use the manager's static
 * events and flags. They check that a saved no-ads purchase stops any ad from being made, that a
 * rewarded video pays only the reward it was asked for, and that a failed load is retried. The
 * data tests trace gem and purification arithmetic, and a save followed by a rebuilt scene.
 */
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class AdsTests : SceneTest
{
    /// <summary>
    /// Gives the text of the named private banner field on the scene's GoogleAdsManager, or null
    /// while that field holds no view; the assertions rely on that text ending in " shown" or "
    /// hidden".
    /// </summary>
    private static string Banner(string inField)
    {
        return Field<BannerView>(Scene.Get<GoogleAdsManager>(), inField)?.ToString();
    }

    [Fact]
    public void AfterLoad_ThreeHiddenBannersAndAVideo_GameOverBannerShowsAlone()
    {
        Wait(0.02f);
        Assert.True(GoogleAdsManager.IsRewardedVidLoaded);
        Assert.EndsWith(" hidden", Banner("_shopBannerView"));
        Assert.EndsWith(" hidden", Banner("_gemShopBannerView"));
        GoogleAdsManager.SetGameOverBannerVisible(true);
        Assert.EndsWith(" shown", Banner("_gameOverBannerView"));
        Assert.EndsWith(" hidden", Banner("_shopBannerView"));
        Assert.EndsWith(" hidden", Banner("_gemShopBannerView"));
    }

    [Fact]
    public void NoAdsSaved_NothingIsMadeOrLoaded()
    {
        // The key is set before Scene.Build, so the rebuilt scene starts with the purchase already
        // saved; even an explicit show call is expected to leave the banner field empty.
        PlayerPrefs.SetInt("NO_ADS_PURCHASED", 1);
        Scene.Build();
        Wait(0.02f);
        Assert.True(GameData.SavedPlayerData.NoAdsPurchased);
        Assert.False(GoogleAdsManager.IsRewardedVidLoaded);
        Assert.Null(Banner("_gameOverBannerView"));
        GoogleAdsManager.SetGameOverBannerVisible(true);
        Assert.Null(Banner("_gameOverBannerView"));
    }

    [Fact]
    public void RewardedVideo_PaysOnlyTheAskedRewardThenClosesAndReloads()
    {
        Wait(0.02f);
        List<string> events = new List<string>();
        // One handler, other, is attached to all four rewards that were not asked for, so any
        // wrong payout shows up in the list as "other".
        TelrivanTools.Utils.GenericVoidDelegate revive = () => events.Add("revive"), other = () => events.Add("other"), closed = () => events.Add("closed");
        GoogleAdsManager.OnRewardedRevive += revive;
        GoogleAdsManager.OnRewardedGemMultiplier += other;
        GoogleAdsManager.OnRewardedShopDiscount += other;
        GoogleAdsManager.OnRewardedShopReroll += other;
        GoogleAdsManager.OnRewardedMultiPurify += other;
        GoogleAdsManager.OnRewardBasedVideoClosed += closed;
        // The events are reached through the type, so they are static; the finally block detaches
        // every handler even if the show call throws, so none carries over into later tests.
        try
        {
            GoogleAdsManager.ShowRewardedVideoAd(GoogleAdsManager.eVidRewardType.Revive);
        }
        finally
        {
            GoogleAdsManager.OnRewardedRevive -= revive;
            GoogleAdsManager.OnRewardedGemMultiplier -= other;
            GoogleAdsManager.OnRewardedShopDiscount -= other;
            GoogleAdsManager.OnRewardedShopReroll -= other;
            GoogleAdsManager.OnRewardedMultiPurify -= other;
            GoogleAdsManager.OnRewardBasedVideoClosed -= closed;
        }
        // Order counts: the revive reward must come before the closed event, and nothing else may
        // fire.
        Assert.Equal(new[] { "revive", "closed" }, events);
        Assert.True(GoogleAdsManager.IsRewardedVidLoaded);
    }

    [Fact]
    public void FailedLoad_IsNotLoadedAndRetriesAfterThirtySeconds()
    {
        Wait(0.02f);
        GoogleAdsManager ads = Scene.Get<GoogleAdsManager>();
        // The rewarded-video unit ID is emptied through reflection, and the test then expects the
        // next load to fail.
        Scene.FindField(typeof(GoogleAdsManager), "_serverAdUnitRewardedVideoID").SetValue(ads, "");
        GoogleAdsManager.ShowRewardedVideoAd(GoogleAdsManager.eVidRewardType.ShopReroll);
        Assert.False(GoogleAdsManager.IsRewardedVidLoaded);

        Scene.FindField(typeof(GoogleAdsManager), "_serverAdUnitRewardedVideoID").SetValue(ads, GameData.DownloadedAdMobConfig.AdRewardedVideoID);
        // With the real ID restored, 29.5 s is not enough for a load, but 0.6 s more (30.1 s in
        // all) is, which brackets a retry about 30 s after the failure.
        Wait(29.5f);
        Assert.False(GoogleAdsManager.IsRewardedVidLoaded);
        Wait(0.6f);
        Assert.True(GoogleAdsManager.IsRewardedVidLoaded);
    }
}

public class PlayerDataTests : SceneTest
{
    [Fact]
    public void AwardGems_OneGemPerHundredPointsTimesMultiplier()
    {
        // 1250 points is 12 whole hundreds, times a multiplier of 2 gives 24 gems, and 5 + 24 =
        // 29; 99 points is 0 hundreds, so 0 gems whatever the multiplier.
        PlayerData data = new PlayerData(inGems: 5);
        Assert.Equal(24, data.AwardGems(1250, 2));
        Assert.Equal(29, data.Gems);
        Assert.Equal(0, data.AwardGems(99, 3));
    }

    [Fact]
    public void IncreasePurification_CarriesOverTiersAndStopsFullAtTierFour()
    {
        PlayerData data = new PlayerData();
        // 60 gives tier 1 at 0.6, so each tier takes 100. Adding 150 makes 0.6 + 1.5 = 2.1, which
        // moves up two tiers to tier 3 at 0.1. Adding 300 more stops at tier 4, full, and only
        // then is endless mode unlocked.
        data.IncreasePurification(60);
        Assert.Equal((1, 0.6f), (data.PurificationTier, data.PurificationFill));
        data.IncreasePurification(150);
        Assert.Equal(3, data.PurificationTier);
        // A precision of 4 places allows for float error in sums such as 0.6 + 1.5.
        Assert.Equal(0.1f, data.PurificationFill, 4);
        Assert.False(data.IsEndlessModeUnlocked);
        data.IncreasePurification(300);
        Assert.Equal((4, 1f), (data.PurificationTier, data.PurificationFill));
        Assert.True(data.IsEndlessModeUnlocked);
    }

    [Fact]
    public void SavePlayerData_ThenANewLoad_GivesTheSameValues()
    {
        Wait(0.02f);
        GameData.SavedPlayerData.AwardGems(4200, 1);
        // 4200 points at a multiplier of 1 gives 42 gems, and 130 purification gives tier 2 at
        // 0.3; the test expects to read these same values back after the rebuild.
        GameData.SavedPlayerData.IncreasePurification(130);
        GameData.SavePlayerData();
        Assert.True(Field<Canvas>(Scene.Get<SaveIcon>(), "_saveCanvas").enabled);

        // The test rebuilds the scene and expects the values to come back from what was saved.
        Scene.Build();
        Wait(0.02f);
        PlayerData loaded = GameData.SavedPlayerData;
        Assert.Equal((42, 2, false), (loaded.Gems, loaded.PurificationTier, loaded.NoAdsPurchased));
        Assert.Equal(0.3f, loaded.PurificationFill, 4);
    }
}
