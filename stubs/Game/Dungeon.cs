// Stand-in for the dungeon's turn-by-turn play, which is not in this code: it keeps the current run's
// figures, which that play would change, so the host's set and the tests give them instead.
using UnityEngine;

public class Dungeon : MonoBehaviour
{
    public enum eShopItem
    {
        NIL,
        ExtraDraw
    }

    public int FloorNum;
    public int Score;
    public int MaxCombo;
    public int GemMultiplier;
    public bool IsEndlessMode;
    public bool CanRevive;
    public Floor CurrentFloor;

    private void Awake()
    {
        NewRun(false);
    }

    /// <summary>
    /// The figures of a run that has just begun.
    /// </summary>
    public void NewRun(bool inIsEndlessMode)
    {
        FloorNum = 1;
        Score = 0;
        MaxCombo = 0;
        GemMultiplier = 1;
        IsEndlessMode = inIsEndlessMode;
        CanRevive = true;
        RunData tutorialRunData = Tutorial.GetTutorialRunData();
        CurrentFloor = new Floor(tutorialRunData.TileStates, tutorialRunData.IsBossFloor);
    }

    /// <summary>
    /// A run has one revive.
    /// </summary>
    public void Revive()
    {
        CanRevive = false;
    }

    public void SaveGame()
    {
        GameData.SavePreviousRunData(this);
    }
}
