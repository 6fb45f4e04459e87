/*
 * Keeps one persistent component that shows AdMob ads. Once game data has loaded and the player
 * has not bought ad removal, it initializes AdMob with IDs from the downloaded config, creates
 * three hidden bottom banners and loads a rewarded video. Static methods let other code show or
 * hide each banner and play the video. The reward kind passed when showing is stored, and AdMob's
 * reward callback routes it to the matching static event. A static flag, set by the loaded
 * callback and cleared by initialization or a failed load, gates IsRewardedVidLoaded together with
 * the SDK's own IsLoaded check.
 */
using GoogleMobileAds.Api;
using System;
using static TelrivanTools.Utils;
using UnityEngine;

public class GoogleAdsManager : MonoBehaviour
{
#region Definitions
//---------------------------------------------------
// Test Ad IDs
//---------------------------------------------------
    private const string GOOGLE_TEST_BANNER          = "ca-app-pub-3940256099942544/6300978111"; // IMPORTANT: Only use Test ads when debugging - sign in to AdMob for your IDs
    private const string GOOGLE_TEST_REWARDED_VIDEO  = "ca-app-pub-3940256099942544/5224354917"; // IMPORTANT: Only use Test ads when debugging - sign in to AdMob for your IDs

    /// <summary>
    /// Picks which static reward event fires when the video grants its reward; ShowRewardedVideoAd
    /// sets it anew for each showing.
    /// </summary>
    public enum eVidRewardType
    {
        GemMultiplier,
        Revive,
        ShopDiscount,
        ShopReroll,
        MultiPurify,
    }
#endregion

#region Static Members
//---------------------------------------------------
// Static Members
//---------------------------------------------------
    // Singleton
    static GoogleAdsManager _instance = null;

    /// <summary>
    /// True only when the loaded callback has set the flag, an instance exists, the video object
    /// was created and the SDK reports it loaded; it is false before Initialize, when ads were
    /// purchased, and after a failed load.
    /// </summary>
    static public bool IsRewardedVidLoaded
    {
        get
        {
            if(_secondaryVidLoadedCheck)
            {
                    if(_instance == null)
                    {
                        return false;
                    }

                    if(_instance._rewardBasedVideoAd == null)
                    {
                        return false;
                    }

                    return _instance._rewardBasedVideoAd.IsLoaded();
            }
            
            return false;
        }
    }
#endregion

//---------------------------------------------------
// Lets have this manager live throughout the entire game
// to save on the frequent initialization as player changes
// game scenes.
//---------------------------------------------------
    void Awake()
    {
        // The first instance becomes the singleton, survives scene changes and subscribes
        // Initialize once; any later copy, for example from reloading the scene that holds it,
        // destroys itself so banners are never created twice.
        if(_instance == null)
        {
            // Singleton.
            _instance = this;
            DontDestroyOnLoad(gameObject);
            
            // Initialize reads saved player data and the downloaded ad config, so it waits for
            // this event instead of running in Awake.
            GameData.OnAllDataLoaded += Initialize;
        }
        else if(_instance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // Only the singleton clears the static reference and frees the banners; a duplicate
        // destroyed in Awake leaves the live instance's ads alone.
        if(_instance == this)
        {
            _instance = null;
            DestroyBanners();
        }
    }

    void Initialize()
    {
        // With ads removed nothing is created, so the banner fields and the video stay null, the
        // static setters return early and IsRewardedVidLoaded stays false.
        if(GameData.SavedPlayerData.NoAdsPurchased == false)
        {
            // Cleared before a new load so the flag only turns true from a loaded event that
            // follows this initialization.
            _secondaryVidLoadedCheck = false;
            _serverAdAppID                = GameData.DownloadedAdMobConfig.AdAppID;
            _serverAdUnitShopBannerID     = GameData.DownloadedAdMobConfig.AdShopBannerID;
            _serverAdUnitGameOverBannerID = GameData.DownloadedAdMobConfig.AdGameOverBannerID;
            _serverAdUnitGemShopBannerID  = GameData.DownloadedAdMobConfig.AdGemShopBannerID;
            _serverAdUnitRewardedVideoID  = GameData.DownloadedAdMobConfig.AdRewardedVideoID;
            
            // Init AdMob
            MobileAds.Initialize(_serverAdAppID);
            
            // Runs after MobileAds.Initialize so the SDK is set up with the app ID before any
            // banner unit is created.
            RequestBanners();
            Debug.Log("Banner Initialized");
        
            // Create an instance of the RewardBasedVideoAd.
            _rewardBasedVideoAd = RewardBasedVideoAd.Instance;

            // Set the delegates.
            _rewardBasedVideoAd.OnAdLoaded += HandleRewardBasedVideoLoaded;
            _rewardBasedVideoAd.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            _rewardBasedVideoAd.OnAdOpening += HandleRewardBasedVideoOpened;
            _rewardBasedVideoAd.OnAdStarted += HandleRewardBasedVideoStarted;
            _rewardBasedVideoAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
            _rewardBasedVideoAd.OnAdClosed += HandleRewardBasedVideoClosed;
            _rewardBasedVideoAd.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
            
            // Requested only after every handler is attached, so the loaded or failed event for
            // this first request is caught.
            RequestRewardBasedVideo();
            Debug.Log("Rewarded Video Initialized");
        }
    }

    void RequestBanners()
    {
        // Create a smart banner at the bottom of the screen.
        _shopBannerView = new BannerView(_serverAdUnitShopBannerID, AdSize.SmartBanner, AdPosition.Bottom);

        // Create an empty ad request.
        AdRequest shopAdRequest = new AdRequest.Builder().Build();
        
        // Load the banner with the request.
        _shopBannerView.LoadAd(shopAdRequest);
        // Each banner is loaded at once but hidden until a screen calls its Set...Visible method;
        // all three share the bottom position and differ only by unit ID.
        _shopBannerView.Hide();

        // Create a smart banner at the bottom of the screen.
        _gameOverBannerView = new BannerView(_serverAdUnitGameOverBannerID, AdSize.SmartBanner, AdPosition.Bottom);

        // Create an empty ad request.
        AdRequest gameOverAdRequest = new AdRequest.Builder().Build();
        
        // Load the banner with the request.
        _gameOverBannerView.LoadAd(gameOverAdRequest);
        _gameOverBannerView.Hide();

        // Create a smart banner at the bottom of the screen.
        _gemShopBannerView = new BannerView(_serverAdUnitGemShopBannerID, AdSize.SmartBanner, AdPosition.Bottom);

        // Create an empty ad request.
        AdRequest gemShopAdRequest = new AdRequest.Builder().Build();
        
        // Load the banner with the request.
        _gemShopBannerView.LoadAd(gemShopAdRequest);
        _gemShopBannerView.Hide();
    }

    /// <summary>
    /// Each banner is null-checked and nulled after Destroy, so a second call, or a call before
    /// RequestBanners, does nothing and the visibility setters then return early.
    /// </summary>
    void DestroyBanners()
    {
        if(_shopBannerView != null)
        {
            _shopBannerView.Hide();
            _shopBannerView.Destroy();
            _shopBannerView = null;
        }

        if(_gameOverBannerView != null)
        {
            _gameOverBannerView.Hide();
            _gameOverBannerView.Destroy();
            _gameOverBannerView = null;
        }
        
        if(_gemShopBannerView != null)
        {
            _gemShopBannerView.Hide();
            _gemShopBannerView.Destroy();
            _gemShopBannerView = null;
        }
    }

    /// <summary>
    /// Does nothing when there is no manager or the shop banner was never created or has been
    /// destroyed; the other two setters follow the same rule for their banners.
    /// </summary>
    static public void SetShopBannerVisible(bool inIsVisible)
    {
        if(_instance == null || _instance._shopBannerView == null)
        {
            return;
        }

        if(inIsVisible)
        {
            _instance._shopBannerView.Show();
        }
        else
        {
            _instance._shopBannerView.Hide();
        }
    }

    static public void SetGameOverBannerVisible(bool inIsVisible)
    {
        if(_instance == null || _instance._gameOverBannerView == null)
        {
            return;
        }

        if(inIsVisible)
        {
            _instance._gameOverBannerView.Show();
        }
        else
        {
            _instance._gameOverBannerView.Hide();
        }
    }

    static public void SetGemShopBannerVisible(bool inIsVisible)
    {
        if(_instance == null || _instance._gemShopBannerView == null)
        {
            return;
        }

        if(inIsVisible)
        {
            _instance._gemShopBannerView.Show();
        }
        else
        {
            _instance._gemShopBannerView.Hide();
        }
    }

    /// <summary>
    /// The result arrives through the loaded or failed-to-load handler. The failure handler also
    /// calls this by name through Invoke, so renaming it breaks the retry.
    /// </summary>
    void RequestRewardBasedVideo()
    {
        AdRequest request = new AdRequest.Builder().Build();
        _rewardBasedVideoAd.LoadAd(request, _serverAdUnitRewardedVideoID);
    }

    /// <summary>
    /// The reward kind is stored before showing because the rewarded callback reads it later; if no
    /// video is ready it is still stored, but nothing plays and no reward event fires.
    /// </summary>
    static public void ShowRewardedVideoAd(eVidRewardType inRewardType)
    {
        _instance._curVidRewardType = inRewardType;
        
        if(IsRewardedVidLoaded)
        {
            _instance._rewardBasedVideoAd.Show();
        }
    }

#region RewardedVideoCallbacks
    public static event GenericVoidDelegate OnRewardBasedVideoLoaded;

    /// <summary>
    /// Marks the video ready for IsRewardedVidLoaded, then tells any listeners that a video can now
    /// be offered.
    /// </summary>
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoLoaded event received");
        _secondaryVidLoadedCheck = true;
        
        if(OnRewardBasedVideoLoaded != null)
        {
            OnRewardBasedVideoLoaded();
        }
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
        // Clearing the flag keeps IsRewardedVidLoaded false until a later request succeeds.
        _secondaryVidLoadedCheck = false;
        // Try again in 30 seconds.
        Invoke("RequestRewardBasedVideo", 30.0f);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoStarted event received");
    }
    
    public static event GenericVoidDelegate OnRewardBasedVideoClosed;

    /// <summary>
    /// Listeners hear of the close first, then a new video is requested so the next offer has one
    /// ready. The flag is not cleared here, so readiness rests on the SDK's IsLoaded until the next
    /// load or failure event.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoClosed event received");
        if(OnRewardBasedVideoClosed != null)
        {
            OnRewardBasedVideoClosed();
        }

        RequestRewardBasedVideo();
    }

    // Reward callbacks
    public static event GenericVoidDelegate OnRewardedGemMultiplier;
    public static event GenericVoidDelegate OnRewardedRevive;
    public static event GenericVoidDelegate OnRewardedShopDiscount;
    public static event GenericVoidDelegate OnRewardedShopReroll;
    public static event GenericVoidDelegate OnRewardedMultiPurify;

    // AdMob's callback
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // AdMob's own reward type and amount are only logged; what the player gets depends solely
        // on _curVidRewardType, so a video shown with Revive fires OnRewardedRevive.
        string type = args.Type;
        double amount = args.Amount;

        Debug.Log("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);

        switch(_curVidRewardType)
        {
        case eVidRewardType.GemMultiplier:
            Debug.Log("Reward Gem Multiplier");
            if(OnRewardedGemMultiplier != null)
            {
                OnRewardedGemMultiplier();
            }
            break;

        case eVidRewardType.Revive:
            Debug.Log("Reward Revive");
            if(OnRewardedRevive != null)
            {
                OnRewardedRevive();
            }
            break;

        case eVidRewardType.ShopDiscount:
            Debug.Log("Reward Shop Discount");
            if(OnRewardedShopDiscount != null)
            {
                OnRewardedShopDiscount();
            }
            break;

        case eVidRewardType.ShopReroll:
            Debug.Log("Reward Shop Reroll");
            if(OnRewardedShopReroll != null)
            {
                OnRewardedShopReroll();
            }
            break;
        
        case eVidRewardType.MultiPurify:
            Debug.Log("Reward Purifcation Multiplier");
            if(OnRewardedMultiPurify != null)
            {
                OnRewardedMultiPurify();
            }
            break;

        // Reached only for an eVidRewardType value that has no case above; it logs and fires no
        // event.
        default:
            Debug.Log("Unhandled Video Reward Type: " + _curVidRewardType.ToString());
            break;
        }
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoLeftApplication event received");
    }
#endregion

#region Callbacks
    /// <summary>
    /// Drops all three banners; the rewarded video object and its handlers are left as they are.
    /// </summary>
    void OnNoAdsValChanged()
    {
        DestroyBanners();
    }
#endregion

#region Private Members
//---------------------------------------------------
// Private Members
//---------------------------------------------------
    // Banners
    BannerView _shopBannerView;
    BannerView _gameOverBannerView;
    BannerView _gemShopBannerView;
    RewardBasedVideoAd _rewardBasedVideoAd;
    string _serverAdAppID = string.Empty;
    string _serverAdUnitShopBannerID = string.Empty;
    string _serverAdUnitGameOverBannerID = string.Empty;
    string _serverAdUnitGemShopBannerID = string.Empty;
    string _serverAdUnitRewardedVideoID = string.Empty;
    
    /// <summary>
    /// Holds GemMultiplier, the enum's first value, until ShowRewardedVideoAd sets it.
    /// </summary>
    eVidRewardType _curVidRewardType;
    
    /// <summary>
    /// Static so the static IsRewardedVidLoaded can read it without an instance; set by the loaded
    /// handler and cleared by Initialize and by a failed load.
    /// </summary>
    static bool _secondaryVidLoadedCheck; // Extra handshake to ensure we have a loaded RewardedVideoAd.
#endregion
}
