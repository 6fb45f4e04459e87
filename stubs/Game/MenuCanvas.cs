// Stand-in for the game's main menu, which is not in this code: it shows or hides its canvas, starts
// a new run and plays the music that goes with each.
using UnityEngine;

public class MenuCanvas : MonoBehaviour
{
    [SerializeField] private Canvas _menuCanvas;
    [SerializeField] private Dungeon _dungeon;

    public void ReturnToMainMenu()
    {
        _menuCanvas.enabled = true;
        AudioManager.PlayMenuMusic();
    }

    public void QuickRestart(bool inIsEndless)
    {
        _menuCanvas.enabled = false;
        _dungeon.NewRun(inIsEndless);
        AudioManager.PlayDungeonMusic();
    }
}
