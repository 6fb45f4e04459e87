/*
 * Covers the audio manager and the small menu widgets. AudioTests plays music and effects through
 * AudioManager's static calls and reads the music source and the pool of effect sources by field.
 * It checks crossfade and fade-out timing, what happens when every effect source is busy, and the
 * volumes saved to PlayerPrefs. MenuTests checks the information and confirmation popups, the save
 * icon's fade and restart, the menu UI camera's setup and the fast-forward area's pointer events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AudioTests : SceneTest
{
    [Fact]
    public void MenuMusic_PlaysAtSavedVolume_AndCrossfadesToDungeon()
    {
        AudioManager.MusicVolume = 0.5f;
        AudioManager.PlayMenuMusic();
        Assert.Equal(("menuMusic", 0.5f, true), (Music.clip.name, Music.volume, Music.isPlaying));

        // Switching tracks fades the current clip down first. At 0.1 s the menu clip is still
        // playing, only quieter; by 0.4 s the dungeon clip has replaced it; by 0.9 s it is back at
        // about the saved 0.5.
        AudioManager.PlayDungeonMusic();
        Wait(0.1f);
        Assert.Equal("menuMusic", Music.clip.name);
        Assert.True(Music.volume < 0.5f);
        Wait(0.3f);
        Assert.Equal("dungeonMusic", Music.clip.name);
        Wait(0.5f);
        Assert.True(Music.isPlaying);
        Assert.InRange(Music.volume, 0.5f, 0.54f);
    }

    [Fact]
    public void StopMusic_FadesToSilenceAndStops()
    {
        AudioManager.PlayBossMusic();
        // Boss music starts at the default volume of 1. Halfway through, at 0.25 s, it is near 0.5
        // and still playing; by 0.55 s it is silent and stopped.
        AudioManager.StopMusic();
        Wait(0.25f);
        Assert.InRange(Music.volume, 0.4f, 0.6f);
        Assert.True(Music.isPlaying);
        Wait(0.3f);
        Assert.Equal(0f, Music.volume);
        Assert.False(Music.isPlaying);
    }

    [Fact]
    public void SoundEffects_PoolOfFiveDropsTheSixth()
    {
        // Four hits and one smash take all five effect sources. The move sound then finds none
        // free and is not played, rather than cutting off another sound.
        AudioManager.PlayHit();
        AudioManager.PlayHit();
        AudioManager.PlayHit();
        AudioManager.PlayHit();
        AudioManager.PlaySmash();
        AudioManager.PlayMove();
        Assert.Equal(4, SoundsPlaying("hit"));
        Assert.Equal(1, SoundsPlaying("smash"));
        Assert.Equal(0, SoundsPlaying("move"));
        // A clip of 0.5 s frees its source once played out.
        Wait(0.6f);
        AudioManager.PlayMove();
        Assert.Equal(1, SoundsPlaying("move"));
    }

    [Fact]
    public void Volumes_DefaultToOneAndAreSavedForANewManager()
    {
        Assert.Equal(1f, AudioManager.MusicVolume);
        Assert.Equal(1f, AudioManager.SFXVolume);
        AudioManager.MusicVolume = 0.3f;
        AudioManager.SFXVolume = 0.7f;
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("MUSIC_VOLUME"));

        // A rebuilt scene reads both volumes back from PlayerPrefs and applies them to the music
        // source and to every effect source.
        Scene.Build();
        Wait(0.02f);
        AudioManager.PlayMenuMusic();
        Assert.Equal(0.3f, Music.volume);
        Assert.All(Field<AudioSource[]>(Scene.Get<AudioManager>(), "_soundFXSources"), s => Assert.Equal(0.7f, s.volume));
    }
}

public class MenuTests : SceneTest
{
    [Fact]
    public void InformationPopups_ShowTextAndCloseWithClick()
    {
        InformationPopup.Popup("Dungeon info");
        MenuInformationPopup.Popup("Menu info");
        foreach (Component popup in new Component[] { Scene.Get<InformationPopup>(), Scene.Get<MenuInformationPopup>() })
        {
            Assert.True(Field<Canvas>(popup, "_informationPopupCanvas").enabled);
            // Invoked directly rather than through Click, so the close runs whatever the button's
            // interactable state. Each close plays one click sound, two in total.
            Field<Button>(popup, "_informationPopupCloseButton").onClick.Invoke();
            Assert.False(Field<Canvas>(popup, "_informationPopupCanvas").enabled);
        }
        // The texts are checked after closing, which shows that closing leaves the shown text in
        // place.
        Assert.Equal("Dungeon info", Field<Text>(Scene.Get<InformationPopup>(), "_informationPopupText").text);
        Assert.Equal("Menu info", Field<Text>(Scene.Get<MenuInformationPopup>(), "_informationPopupText").text);
        Assert.Equal(2, SoundsPlaying("btnClick"));
    }

    [Fact]
    public void MenuPopup_ButtonsRunLatestActionThenCloseWithClick()
    {
        MenuPopup popup = Scene.Get<MenuPopup>();
        string ran = "";
        MenuPopup.OpenConfirmationPopup("First?", "A", "B", () => ran += "old-left", () => ran += "old-right");
        // The second open replaces the first one's actions, so only the newer right action runs.
        MenuPopup.OpenConfirmationPopup("Quit?", "No", "Yes", () => ran += "left", () => ran += "right");
        Assert.Equal("Quit?", Field<Text>(popup, "_confirmationPopupText").text);
        Assert.Equal("Yes", Field<Text>(popup, "_confirmationPopupRightButtonText").text);

        Click<MenuPopup>("_confirmationPopupRightButton");
        Assert.Equal("right", ran);
        Assert.False(Field<Canvas>(popup, "_confirmationPopupCanvas").enabled);
        Assert.Equal(1, SoundsPlaying("btnClick"));

        // With the right action left out, clicking right only closes the popup.
        MenuPopup.OpenConfirmationPopup("Sure?", "No", "Yes", () => ran += "left");
        Click<MenuPopup>("_confirmationPopupRightButton");
        Assert.Equal("right", ran);
        Assert.False(Field<Canvas>(popup, "_confirmationPopupCanvas").enabled);
        // A closed popup's buttons do nothing.
        Click<MenuPopup>("_confirmationPopupLeftButton");
        Assert.Equal("right", ran);
    }

    [Fact]
    public void SaveIcon_ShowsThenFadesThenHides_AndRestartsOnPop()
    {
        SaveIcon icon = Scene.Get<SaveIcon>();
        SaveIcon.PopInSaveIcon();
        Assert.Equal(1f, Field<Image>(icon, "_saveIcon").color.a);
        Wait(1.5f);
        Assert.InRange(Field<Image>(icon, "_saveIcon").color.a, 0.45f, 0.55f);
        // Popping again at 1.5 s restarts the cycle. The canvas is still on 1.5 s later, when the
        // first cycle would have reached 3.0 s, and it is hidden with alpha 0 by 2.1 s.
        SaveIcon.PopInSaveIcon();
        Wait(1.5f);
        Assert.True(Field<Canvas>(icon, "_saveCanvas").enabled);
        Wait(0.6f);
        Assert.False(Field<Canvas>(icon, "_saveCanvas").enabled);
        Assert.Equal(0f, Field<Image>(icon, "_saveIcon").color.a);
    }

    [Fact]
    public void MenuUICamera_SeesOnlyUIAtDesignSize()
    {
        // 1 << 5 selects layer 5 alone, which is Unity's built-in UI layer.
        Assert.Equal(1 << 5, MenuUICamera.Camera.cullingMask);
        Assert.Equal(9.6f, MenuUICamera.Camera.orthographicSize, 3);
    }

    [Fact]
    public void FastForwardArea_PassesPositionOnlyWhileEnabled()
    {
        Image image = Field<Image>(Scene.Get<FastForwardArea>(), "_targetImage");
        Assert.False(image.raycastTarget);
        FastForwardArea.EnableFastForward();
        Assert.True(image.raycastTarget);

        Vector2 down = default, up = default;
        FastForwardArea.PointerDown onDown = p => down = p;
        FastForwardArea.PointerUp onUp = p => up = p;
        // The events are static, so the test's handlers are removed again right after use instead
        // of staying subscribed beyond this test.
        FastForwardArea.OnPointerDown += onDown;
        FastForwardArea.OnPointerUp += onUp;
        // Calls the event-trigger methods directly with made-up pointer data; the positions arrive
        // unchanged in the handlers.
        Scene.Get<FastForwardArea>().EventTriggerOnPointerDown(new PointerEventData { position = new Vector2(10, 20) });
        Scene.Get<FastForwardArea>().EventTriggerOnPointerUp(new PointerEventData { position = new Vector2(30, 40) });
        FastForwardArea.OnPointerDown -= onDown;
        FastForwardArea.OnPointerUp -= onUp;
        Assert.Equal((10f, 20f, 30f, 40f), (down.x, down.y, up.x, up.y));

        FastForwardArea.DisableFastForward();
        Assert.False(image.raycastTarget);
    }
}
