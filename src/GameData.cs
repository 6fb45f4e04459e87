/*
 * Keeps one long-lived instance across scene loads. In Start it loads the player's gems,
 * purification progress and ad purchase from PlayerPrefs into SavedPlayerData, creates the ad
 * configuration, then raises OnAllDataLoaded. SavePlayerData writes those values back.
 * SavePreviousRunData writes a run in progress, and DeletePreviousRunData removes it key by key.
 * Both save methods flush PlayerPrefs and show the save icon.
 */
using UnityEngine;
using TelrivanTools;

/// <summary>
/// Loads and saves what outlasts a run, and holds the downloaded ad configuration.
/// </summary>
public class GameData : MonoBehaviour
{
    private const string GEMS_KEY = "GEMS";
    private const string PURIFICATION_TIER_KEY = "PURIFICATION_TIER";
    private const string PURIFICATION_FILL_KEY = "PURIFICATION_FILL";
    private const string NO_ADS_PURCHASED_KEY = "NO_ADS_PURCHASED";

    // The saved run, which the dungeon writes and game over deletes.
    private const string RUN_FLOOR_NUM_KEY = "RUN_FLOOR_NUM";
    private const string RUN_SCORE_KEY = "RUN_SCORE";
    private const string RUN_MAX_COMBO_KEY = "RUN_MAX_COMBO";
    private const string RUN_GEM_MULTIPLIER_KEY = "RUN_GEM_MULTIPLIER";
    private const string RUN_IS_ENDLESS_MODE_KEY = "RUN_IS_ENDLESS_MODE";
    private const string RUN_CAN_REVIVE_KEY = "RUN_CAN_REVIVE";
    /// <summary>
    /// Must list every run key, since DeletePreviousRunData deletes only the keys listed here.
    /// </summary>
    private static readonly string[] PREVIOUS_RUN_KEYS =
    {
        RUN_FLOOR_NUM_KEY, RUN_SCORE_KEY, RUN_MAX_COMBO_KEY, RUN_GEM_MULTIPLIER_KEY, RUN_IS_ENDLESS_MODE_KEY, RUN_CAN_REVIVE_KEY
    };

    private static GameData _instance = null;

    public static event Utils.GenericVoidDelegate OnAllDataLoaded;

    public static PlayerData SavedPlayerData { get; private set; }
    public static AdMobConfig DownloadedAdMobConfig { get; private set; }

    private void Awake()
    {
        // The first instance survives scene loads; any later one destroys its own GameObject.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Missing keys fall back to 0 gems, tier 1, an empty fill and no purchase. The purchase
        // flag counts only when stored as 1.
        SavedPlayerData = new PlayerData(
            PlayerPrefs.GetInt(GEMS_KEY, 0),
            PlayerPrefs.GetInt(PURIFICATION_TIER_KEY, 1),
            PlayerPrefs.GetFloat(PURIFICATION_FILL_KEY, 0f),
            PlayerPrefs.GetInt(NO_ADS_PURCHASED_KEY, 0) == 1);
        DownloadedAdMobConfig = new AdMobConfig();

        // Listeners that subscribed before Start are called; those that subscribe later are not.
        if (OnAllDataLoaded != null)
        {
            OnAllDataLoaded();
        }
    }

    private void OnDestroy()
    {
        // A destroyed duplicate leaves the live instance and its listeners untouched.
        if (_instance == this)
        {
            _instance = null;
            // Listeners were for this instance's load.
            OnAllDataLoaded = null;
        }
    }

    /// <summary>
    /// Reads SavedPlayerData, which is set only in Start, so it needs the load to have happened
    /// first.
    /// </summary>
    public static void SavePlayerData()
    {
        PlayerPrefs.SetInt(GEMS_KEY, SavedPlayerData.Gems);
        PlayerPrefs.SetInt(PURIFICATION_TIER_KEY, SavedPlayerData.PurificationTier);
        PlayerPrefs.SetFloat(PURIFICATION_FILL_KEY, SavedPlayerData.PurificationFill);
        PlayerPrefs.SetInt(NO_ADS_PURCHASED_KEY, SavedPlayerData.NoAdsPurchased ? 1 : 0);
        PlayerPrefs.Save();
        Debug.Log("Player data saved: " + SavedPlayerData.Gems + " gems, purification tier " + SavedPlayerData.PurificationTier);
        SaveIcon.PopInSaveIcon();
    }

    public static void SavePreviousRunData(Dungeon inDungeon)
    {
        PlayerPrefs.SetInt(RUN_FLOOR_NUM_KEY, inDungeon.FloorNum);
        PlayerPrefs.SetInt(RUN_SCORE_KEY, inDungeon.Score);
        PlayerPrefs.SetInt(RUN_MAX_COMBO_KEY, inDungeon.MaxCombo);
        PlayerPrefs.SetInt(RUN_GEM_MULTIPLIER_KEY, inDungeon.GemMultiplier);
        PlayerPrefs.SetInt(RUN_IS_ENDLESS_MODE_KEY, inDungeon.IsEndlessMode ? 1 : 0);
        PlayerPrefs.SetInt(RUN_CAN_REVIVE_KEY, inDungeon.CanRevive ? 1 : 0);
        PlayerPrefs.Save();
        Debug.Log("Run saved: floor " + inDungeon.FloorNum + ", score " + inDungeon.Score);
        SaveIcon.PopInSaveIcon();
    }

    public static void DeletePreviousRunData()
    {
        foreach (string key in PREVIOUS_RUN_KEYS)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
}
