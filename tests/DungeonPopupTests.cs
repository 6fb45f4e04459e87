/*
 * Drives the dungeon's middle, confirmation and objective popups through their static entry
 * points, advances the scene clock with Wait, and reads the popup's private canvas groups, rect
 * transforms and texts by field name to check fades, slides, button actions and sounds. Each test
 * starts from a freshly built scene with cleared PlayerPrefs, so every timing is measured from the
 * moment the popup is opened.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DungeonPopupTests : SceneTest
{
    private static DungeonPopup Popup
    {
        get { return Scene.Get<DungeonPopup>(); }
    }

    private static float MiddleAlpha
    {
        get { return Field<CanvasGroup>(Popup, "_middlePopupCanvasGrp").alpha; }
    }

    /// <summary>
    /// The popup rests at y 650, and the drop overshoots above that before settling.
    /// </summary>
    private static float MiddleY
    {
        get { return Field<RectTransform>(Popup, "_middlePopupRectTransform").localPosition.y; }
    }

    [Fact]
    public void MiddlePopup_FadesInWhileDroppingWithOvershoot_StaysThenFadesOut()
    {
        DungeonPopup.PopMiddlePopup("Floor 2");
        // Keeps the peak over the first 0.4 s (24 frames of 1/60 s), so the overshoot is caught on
        // whichever frame it lands.
        float highest = 0f;
        for (int frame = 0; frame < 24; frame++)
        {
            Wait(1f / 60f);
            highest = System.Math.Max(highest, MiddleY);
        }
        Assert.True(highest > 660f);
        Assert.InRange(MiddleAlpha, 0.3f, 0.9f);
        Assert.Equal("Floor 2", Field<Text>(Popup, "_middlePopupText").text);

        // By 1.1 s after the pop, both the fade-in and the drop are done.
        Wait(0.7f);
        Assert.Equal((1f, 650f), (MiddleAlpha, MiddleY));
        // The popup is still fully shown at 2.0 s, is fading at 2.3 s and is gone by 3.3 s.
        Wait(0.9f);
        Assert.Equal(1f, MiddleAlpha);
        Wait(0.3f);
        Assert.True(MiddleAlpha < 1f);
        Wait(1f);
        Assert.Equal(0f, MiddleAlpha);
    }

    [Fact]
    public void MiddlePopup_PersistentStaysUntilClosed_AndCloseMidFadeStartsFromCurrentAlpha()
    {
        DungeonPopup.PopMiddlePopup("Boss", inPersistent: true);
        Wait(4f);
        Assert.Equal(1f, MiddleAlpha);
        DungeonPopup.CloseMiddlePopup();
        Wait(1.1f);
        Assert.Equal(0f, MiddleAlpha);

        DungeonPopup.PopMiddlePopup("Again");
        Wait(0.2f);
        // Read at 0.2 s, in the middle of the fade-in. The close must fade down from this value,
        // so one frame later the alpha is lower rather than jumping back up toward 1.
        float alphaAtClose = MiddleAlpha;
        Assert.InRange(alphaAtClose, 0.1f, 0.9f);
        DungeonPopup.CloseMiddlePopup();
        Wait(1f / 60f);
        Assert.True(MiddleAlpha < alphaAtClose);
        Wait(1.1f);
        Assert.Equal(0f, MiddleAlpha);
    }

    [Fact]
    public void ConfirmationPopup_ButtonsRunActionThenCloseWithClick()
    {
        List<string> ran = new List<string>();
        DungeonPopup.OpenConfirmationPopup("Return?", "Close", "Confirm", () => ran.Add("left"), () => ran.Add("right"));
        Assert.True(Field<Canvas>(Popup, "_confirmationPopupCanvas").enabled);
        Assert.Equal("Confirm", Field<Text>(Popup, "_confirmationPopupRightButtonText").text);
        Click<DungeonPopup>("_confirmationPopupLeftButton");
        Assert.Equal(new[] { "left" }, ran);
        Assert.False(Field<Canvas>(Popup, "_confirmationPopupCanvas").enabled);
        Assert.Equal(1, SoundsPlaying("btnClick"));

        // With a null left action, the left click only closes the popup. The right click that
        // follows hits a closed popup and must not run the right action.
        DungeonPopup.OpenConfirmationPopup("Return?", "Close", "Confirm", null, () => ran.Add("right"));
        Click<DungeonPopup>("_confirmationPopupLeftButton");
        Click<DungeonPopup>("_confirmationPopupRightButton");
        Assert.Equal(new[] { "left" }, ran);
        Assert.False(Field<Canvas>(Popup, "_confirmationPopupCanvas").enabled);
    }

    [Fact]
    public void ObjectivePopup_SlidesToMirroredX_SoundsTwice_HidesThenRunsEndAction()
    {
        // Fixes the start at x 800, so the banner is expected to end mirrored at x -800 with y
        // kept at 100.
        Scene.FindField(typeof(DungeonPopup), "_objectivePopupInitialPos").SetValue(Popup, new Vector3(800f, 100f, 0f));
        RectTransform banner = Field<RectTransform>(Popup, "_objectivePopupRectTransform");
        CanvasGroup group = Field<CanvasGroup>(Popup, "_objectivePopupCanvasGrp");
        bool ended = false;

        // Records whether the banner is already invisible at the moment the end action runs.
        DungeonPopup.PopObjectivePopup("Clear the floor", () => ended = (group.alpha == 0f));
        Assert.Equal((1f, 800f), (group.alpha, banner.localPosition.x));
        Assert.Equal(1, SoundsPlaying("dungeonPopup"));
        Wait(1.125f);
        Assert.InRange(banner.localPosition.x, -10f, 10f);
        Assert.Equal(0, SoundsPlaying("dungeonPopup"));
        Wait(0.9f);
        Assert.Equal(1, SoundsPlaying("dungeonPopup"));
        Assert.False(ended);
        Wait(0.3f);
        Assert.True(ended);
        Assert.Equal((-800f, 100f), (banner.localPosition.x, banner.localPosition.y));
    }
}
