/*
 * Plays the game-over flow from end to end: the revive offer, the run stats, gem conversion, queen
 * soul purification and the final action panel, plus the spinning video item that grants a reward.
 * Tests set Dungeon fields and PlayerPrefs, call GameOverCanvas.PresentGameOver, then advance time
 * with Wait and press buttons through Click. Click ignores a button that is not yet interactable,
 * so each wait must outlast the panel's fade-in. Prefs that the scene reads on build are set
 * before Scene.Build, so the rebuilt scene picks them up.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameOverTests : SceneTest
{
    /// <summary>
    /// Lists every panel the game-over canvas can show. Tests that leave the flow check that all of
    /// them are hidden.
    /// </summary>
    private static readonly string[] PANELS = { "_revivePanel", "_statsPanel", "_gemConversionPanel", "_queenSoulPanel", "_actionPanel" };

    private static Dungeon Dungeon
    {
        get { return Scene.Get<Dungeon>(); }
    }

    private static T Ui<T>(string inFieldName)
    {
        return Field<T>(Scene.Get<GameOverCanvas>(), inFieldName);
    }

    private static string Text(string inFieldName)
    {
        return Ui<Text>(inFieldName).text;
    }

    /// <summary>
    /// A 3 by 3 boss floor with default tile states, used wherever a test needs a floor whose boss
    /// has been beaten.
    /// </summary>
    private static Floor ClearedBossFloor()
    {
        return new Floor(new Floor.eTileState[3, 3], true);
    }

    // Game over without a revive, through the stats to where Next was clicked.
    private static void PresentAndClickNext()
    {
        // With no revive left, the flow goes straight to the stats. 2.2 s is long enough for the
        // stats panel to become interactable; with a shorter wait, the Next click would be
        // ignored.
        Dungeon.CanRevive = false;
        GameOverCanvas.PresentGameOver();
        Wait(2.2f);
        Click<GameOverCanvas>("_statsNextBtn");
    }

    [Fact]
    public void Revive_ShowsAdThenUsesReviveAndHidesEveryPanel()
    {
        // Lets the freshly built scene run briefly before the game over starts.
        Wait(0.02f);
        GameOverCanvas.PresentGameOver();
        Assert.True(Ui<Canvas>("_revivePanel").enabled);
        // The revive panel appears at once but only accepts input after its fade, which is checked
        // at 1.1 s.
        Assert.False(Ui<CanvasGroup>("_reviveCanvasGrp").interactable);
        Wait(1.1f);
        Assert.True(Ui<CanvasGroup>("_reviveCanvasGrp").interactable);
        Assert.True(Ui<Button>("_reviveYesBtn").interactable);

        Click<GameOverCanvas>("_reviveYesBtn");
        Wait(0.05f);
        Assert.False(Dungeon.CanRevive);
        Assert.All(PANELS, p => Assert.False(Ui<Canvas>(p).enabled));
        Assert.Equal(0f, Ui<Image>("_blackBG").color.a);
    }

    [Fact]
    public void Stats_ShowRunFigures_ClearedHeaderOnlyForBossWinOutsideEndless()
    {
        DungeonDisplay.IsHealthBarShown = true;
        Dungeon.Score = 12345;
        Dungeon.MaxCombo = 12;
        Dungeon.FloorNum = 4;
        Dungeon.CanRevive = false;
        GameOverCanvas.PresentGameOver();
        Wait(2.2f);
        Assert.False(Ui<Canvas>("_revivePanel").enabled);
        Assert.True(Ui<CanvasGroup>("_statsCanvasGrp").interactable);
        // 12345 is shown with a thousands separator as 12,345. The header reads GAME OVER on two
        // lines when the run did not beat a boss.
        Assert.Equal(("GAME\nOVER", "FLOOR: 4", "MAX COMBO: 12", "12,345"), (Text("_headerText"), Text("_floorText"), Text("_maxComboText"), Text("_scoreText")));
        Assert.False(DungeonDisplay.IsHealthBarShown);

        // A beaten boss offers no revive even when one is left.
        Scene.Build();
        Dungeon.CurrentFloor = ClearedBossFloor();
        GameOverCanvas.PresentGameOver();
        Wait(2.2f);
        Assert.EndsWith("CLEARED", Text("_headerText"));
        Assert.NotEqual("GAME\nOVER", Text("_headerText"));

        Scene.Build();
        Dungeon.CurrentFloor = ClearedBossFloor();
        // Endless mode keeps the plain header even after a boss floor, and it shows the high-score
        // panel.
        Dungeon.IsEndlessMode = true;
        GameOverCanvas.PresentGameOver();
        Wait(2.2f);
        Assert.Equal("GAME\nOVER", Text("_headerText"));
        Assert.True(Ui<GameObject>("_statsHighscorePanel").activeSelf);
    }

    [Fact]
    public void GemConversion_AwardsOnceAndCountsScoreDownWhileGemsCountUp()
    {
        Wait(0.02f);
        // With score 1250 and multiplier x2, the saved gem total jumps to 24 as soon as conversion
        // starts. The on-screen counters then move toward 0 and 24, and the total must still be 24
        // once they finish, so the count-up does not add the gems again.
        Dungeon.Score = 1250;
        Dungeon.GemMultiplier = 2;
        PresentAndClickNext();
        Wait(1.5f);
        Assert.Equal(24, GameData.SavedPlayerData.Gems);
        Assert.Equal("x2", Text("_gemConversionMultiplierText"));
        int score = int.Parse(Text("_gemConversionScoreText").Replace(",", ""));
        int gems = int.Parse(Text("_gemConversionGemText"));
        Assert.InRange(score, 1, 1249);
        Assert.InRange(gems, 1, 23);

        Wait(3.5f);
        Assert.Equal(("0", "24"), (Text("_gemConversionScoreText"), Text("_gemConversionGemText")));
        Assert.Equal(24, GameData.SavedPlayerData.Gems);
        Assert.True(Ui<CanvasGroup>("_actionCanvasGrp").interactable);
    }

    [Fact]
    public void QueenSoul_AfterBossWin_MultipliesOnceAndPurifiesToEndlessUnlock()
    {
        // Saved before Scene.Build, so the rebuilt scene starts at tier 3 with the bar half full.
        PlayerPrefs.SetInt("PURIFICATION_TIER", 3);
        PlayerPrefs.SetFloat("PURIFICATION_FILL", 0.5f);
        Scene.Build();
        Wait(0.02f);
        Dungeon.CurrentFloor = ClearedBossFloor();
        Dungeon.MaxCombo = 30;
        PresentAndClickNext();
        Wait(4.5f);
        Assert.True(Ui<Canvas>("_queenSoulPanel").enabled);
        Assert.True(Ui<Camera>("_queenSoulCamera").enabled);
        Assert.Equal("PURIFYING POWER: x30\n(MAX COMBO)", Text("_purifyingPowerText"));
        Assert.Equal(0.5f, Ui<Image>("_purificationBarFillMask").fillAmount);

        // The multiply button doubles the power from x30 to x60 and can be used only once.
        Click<GameOverCanvas>("_queenSoulMultiplyBtn");
        Wait(0.05f);
        Assert.Equal("PURIFYING POWER: x60\n(MAX COMBO)", Text("_purifyingPowerText"));
        Assert.True(GoogleAdsManager.IsRewardedVidLoaded);
        Assert.False(Ui<Button>("_queenSoulMultiplyBtn").interactable);

        // Purifying saves tier 4 and a full fill at once. The bar then animates and is empty by
        // 2.6 s, the endless-unlock notice comes up, and the proceed group stays hidden until that
        // notice is dismissed.
        Click<GameOverCanvas>("_queenSoulPurifyBtn");
        Assert.Equal((4, 1f), (GameData.SavedPlayerData.PurificationTier, GameData.SavedPlayerData.PurificationFill));
        Wait(2.6f);
        Assert.Equal(0f, Ui<Image>("_purificationBarFillMask").fillAmount);
        Assert.True(Ui<CanvasGroup>("_queenSoulEndlessCanvasGrp").interactable);
        Wait(1f);
        Assert.Equal(0f, Ui<CanvasGroup>("_queenSoulProceedCanvasGrp").alpha);

        Click<GameOverCanvas>("_queenSoulEndlessDimissBtn");
        Wait(1f);
        Assert.Equal(0f, Ui<CanvasGroup>("_queenSoulEndlessCanvasGrp").alpha);
        Assert.True(Ui<CanvasGroup>("_queenSoulProceedCanvasGrp").interactable);
    }

    [Fact]
    public void ActionPanel_SavesOnTheWayIn_ThenGemShopRestartAndExit()
    {
        // Tier 4 is saved and a previous run score of 500 is present. Reaching the action panel
        // must delete RUN_SCORE and save 5 gems.
        PlayerPrefs.SetInt("PURIFICATION_TIER", 4);
        PlayerPrefs.SetInt("RUN_SCORE", 500);
        Scene.Build();
        Wait(0.02f);
        Dungeon.Score = 500;
        PresentAndClickNext();
        Wait(5f);
        Assert.True(Ui<CanvasGroup>("_actionCanvasGrp").interactable);
        Assert.False(PlayerPrefs.HasKey("RUN_SCORE"));
        Assert.Equal(5, PlayerPrefs.GetInt("GEMS"));

        Click<GameOverCanvas>("_gemShopBtn");
        Assert.True(Field<Canvas>(Scene.Get<GemShop>(), "_gemShopCanvas").enabled);
        Assert.Equal("menuMusic", Music.clip.name);

        // In this setup, Restart starts an endless run with the score reset, and it hides every
        // game-over panel as well as the menu.
        Click<GameOverCanvas>("_restartBtn");
        Assert.True(Dungeon.IsEndlessMode);
        Assert.Equal(0, Dungeon.Score);
        Assert.False(Field<Canvas>(Scene.Get<MenuCanvas>(), "_menuCanvas").enabled);
        Assert.All(PANELS, p => Assert.False(Ui<Canvas>(p).enabled));

        Click<GameOverCanvas>("_exitToMenuBtn");
        Assert.True(Field<Canvas>(Scene.Get<MenuCanvas>(), "_menuCanvas").enabled);
    }

    [Fact]
    public void VideoItem_ShowsSpinsAndConsumesIntoItsReward()
    {
        VideoItem item = Scene.Get<VideoItem>();
        // Consuming before any show opens the reward canvas with ExtraDraw.
        item.Consume();
        Assert.Equal(Dungeon.eShopItem.ExtraDraw, Field<Dungeon.eShopItem>(Scene.Get<VideoItemCanvas>(), "_shownReward"));

        item.SetVideoRewardAndShow(Dungeon.eShopItem.NIL, new Vector3(1f, 2f, 0f));
        Assert.True(item.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(2f, item.transform.position.y);
        float before = item.transform.eulerAngles.y;
        // Over 0.5 s the item turns 50 degrees about y, a rate of 100 degrees per second, checked
        // to one decimal place.
        Wait(0.5f);
        Assert.Equal(50f, item.transform.eulerAngles.y - before, 1);

        // Consuming hides the mesh and opens the reward canvas with the reward passed to the last
        // show, here NIL.
        item.Consume();
        Assert.False(item.GetComponent<MeshRenderer>().enabled);
        Assert.True(Field<Canvas>(Scene.Get<VideoItemCanvas>(), "_videoItemCanvas").enabled);
        Assert.Equal(Dungeon.eShopItem.NIL, Field<Dungeon.eShopItem>(Scene.Get<VideoItemCanvas>(), "_shownReward"));
    }
}
