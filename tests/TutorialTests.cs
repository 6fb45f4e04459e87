/*
 * Runs the tutorial from start to completion and checks its starting board, then tests the dungeon
 * exit button and the Escape shortcut that leads to the same exit. The tutorial advances only when
 * ProgressIndex receives the expected index, after the waits and card highlights shown here;
 * HighlightCard imitates a highlight by setting the static flag for a moment. The exit tests share
 * a constructor that shows the dungeon UI, places the button at a known position and sets the
 * score to 7, so every exit path can be checked for the same saved state.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : SceneTest
{
    private static Tutorial Tutorial
    {
        get { return Scene.Get<Tutorial>(); }
    }

    private static Image TapImage
    {
        get { return Field<Image>(Tutorial, "_tapIndicatorTapImg"); }
    }

    private static void HighlightCard()
    {
        // The flag is held for 0.05 s, which spans a few frames at 1/60 s, before it is cleared.
        Card.IsAnyCardHighlighted = true;
        Wait(0.05f);
        Card.IsAnyCardHighlighted = false;
    }

    [Fact]
    public void Tutorial_RunsStartToEnd_ThroughHighlightsAndIndices()
    {
        Card.IsAnyCardHighlighted = false;
        // global:: names the Tutorial type, not this class's Tutorial property.
        Assert.False(global::Tutorial.IsTutorialComplete());
        global::Tutorial.StartTutorial();
        Assert.True(Field<Canvas>(Tutorial, "_tutorialCanvas").enabled);
        Assert.False(BoardScroller.IsScrollable);

        Wait(0.1f);
        HighlightCard();
        Wait(0.35f);
        Assert.True(TapImage.enabled);
        // The tap indicator sits over tile (2,1). Its viewport point is shifted so the screen
        // centre is 0 and then scaled to pixels; for example, a viewport x of 0.75 on a
        // 1080-pixel-wide screen gives 270.
        Vector3 viewport = DungeonCamera.ActiveCamera.WorldToViewportPoint(Scene.Get<TileManager>().GetTileTransformPosition(2, 1));
        Assert.Equal((viewport.x - 0.5f) * Screen.width, TapImage.rectTransform.anchoredPosition.x, 2);
        Assert.Equal((viewport.y - 0.5f) * Screen.height, TapImage.rectTransform.anchoredPosition.y, 2);

        // Out of order is ignored.
        global::Tutorial.ProgressIndex(2);
        Wait(0.1f);
        Assert.True(TapImage.enabled);

        // Index 1 is the expected one, so the indicator goes away at once.
        global::Tutorial.ProgressIndex(1);
        Wait(0.05f);
        Assert.False(TapImage.enabled);
        Wait(1.55f);
        HighlightCard();
        Wait(0.35f);
        global::Tutorial.ProgressIndex(2);
        Wait(2.1f);
        Assert.True(TapImage.enabled);
        global::Tutorial.ProgressIndex(3);
        Wait(7.7f);
        HighlightCard();
        Wait(0.5f);
        // Finishing is not instant. 0.5 s after index 4 the tutorial is still incomplete; by 1.1 s
        // scrolling is back, the canvas is hidden and TUTORIAL is saved as 1.
        global::Tutorial.ProgressIndex(4);
        Wait(0.5f);
        Assert.False(global::Tutorial.IsTutorialComplete());
        Wait(0.6f);
        Assert.True(BoardScroller.IsScrollable);
        Assert.False(Field<Canvas>(Tutorial, "_tutorialCanvas").enabled);
        Assert.True(global::Tutorial.IsTutorialComplete());
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL"));
    }

    [Fact]
    public void TutorialRunData_CaptureTargetsAreTheBoardsEnemies()
    {
        RunData runData = global::Tutorial.GetTutorialRunData();
        // Every capture target must sit on an Enemy tile, and the board holds exactly three
        // enemies.
        Assert.All(runData.CaptureTargetPos, p => Assert.Equal(Floor.eTileState.Enemy, runData.TileStates[p.x, p.y]));
        int enemies = 0;
        foreach (Floor.eTileState state in runData.TileStates)
        {
            enemies += state == Floor.eTileState.Enemy ? 1 : 0;
        }
        Assert.Equal(3, enemies);
        Assert.Equal(Floor.eTileState.Enemy, Scene.Get<Dungeon>().CurrentFloor.Nodes[0, 3].State);
    }
}

public class ExitButtonTests : SceneTest
{
    private static RectTransform ExitRect
    {
        get { return Scene.Get<DungeonExitBtn>().transform as RectTransform; }
    }

    private static void AssertExited()
    {
        Assert.Equal(7, PlayerPrefs.GetInt("RUN_SCORE"));
        Assert.False(DungeonDisplay.IsHealthBarShown);
        Assert.False(DungeonDisplay.IsExtraDrawIconShown);
        Assert.True(Field<Canvas>(Scene.Get<MenuCanvas>(), "_menuCanvas").enabled);
        Assert.Equal("menuMusic", Music.clip.name);
        Assert.False(Field<Button>(Scene.Get<DungeonExitBtn>(), "_exitBtn").interactable);
    }

    /// <summary>
    /// Runs after the base constructor has cleared PlayerPrefs and built the scene. After the 0.02
    /// s wait the button has moved out to x 90, while (-100, 50) is where it is expected to slide
    /// back to.
    /// </summary>
    public ExitButtonTests()
    {
        DungeonDisplay.IsHealthBarShown = true;
        DungeonDisplay.IsExtraDrawIconShown = true;
        ExitRect.anchoredPosition = new Vector2(-100f, 50f);
        Field<Canvas>(Scene.Get<MenuCanvas>(), "_menuCanvas").enabled = false;
        Scene.Get<Dungeon>().Score = 7;
        Wait(0.02f);
    }

    [Fact]
    public void ExitButton_SlidesInThenClickSavesAndReturnsToMenuOnce()
    {
        // EnableExitBtn slides the button from 90 back to the position set in the constructor, and
        // the slide is done by 0.32 s.
        Assert.Equal(90f, ExitRect.anchoredPosition.x);
        DungeonExitBtn.EnableExitBtn();
        Wait(0.15f);
        Assert.InRange(ExitRect.anchoredPosition.x, -100f, 89f);
        Wait(0.17f);
        Assert.Equal((-100f, 50f), (ExitRect.anchoredPosition.x, ExitRect.anchoredPosition.y));

        // The first click saves the run and leaves for the menu. The button is then not
        // interactable, so after RUN_SCORE is removed, a second click saves nothing.
        Click<DungeonExitBtn>("_exitBtn");
        AssertExited();
        PlayerPrefs.DeleteKey("RUN_SCORE");
        Click<DungeonExitBtn>("_exitBtn");
        Assert.False(PlayerPrefs.HasKey("RUN_SCORE"));
    }

    [Fact]
    public void Escape_AsksToConfirmOnlyOnceTutorialIsDoneAndButtonIsIn()
    {
        // Escape, read on key release, opens the confirmation only when the tutorial is complete
        // and the exit button has been enabled. Each case gets one frame to react.
        Canvas confirmation = Field<Canvas>(Scene.Get<DungeonPopup>(), "_confirmationPopupCanvas");
        global::Tutorial.SetTutorialComplete(true);
        EngineLoop.ReleaseKey(KeyCode.Escape);
        Wait(1f / 60f);
        Assert.False(confirmation.enabled);

        DungeonExitBtn.EnableExitBtn();
        global::Tutorial.SetTutorialComplete(false);
        EngineLoop.ReleaseKey(KeyCode.Escape);
        Wait(1f / 60f);
        Assert.False(confirmation.enabled);

        global::Tutorial.SetTutorialComplete(true);
        EngineLoop.ReleaseKey(KeyCode.Escape);
        Wait(1f / 60f);
        Assert.True(confirmation.enabled);
        Assert.Equal("Return to the main menu?", Field<Text>(Scene.Get<DungeonPopup>(), "_confirmationPopupText").text);
        // Confirming takes the same exit as the button and closes the popup.
        Click<DungeonPopup>("_confirmationPopupRightButton");
        AssertExited();
        Assert.False(confirmation.enabled);
    }
}
