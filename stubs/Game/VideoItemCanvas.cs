// Stand-in for the video gem's reward popup, which is not in this code: it shows its canvas and keeps
// the reward it shows.
using UnityEngine;

public class VideoItemCanvas : MonoBehaviour
{
    private static VideoItemCanvas _instance = null;

    [SerializeField] private Canvas _videoItemCanvas;

    private Dungeon.eShopItem _shownReward = Dungeon.eShopItem.NIL;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            _videoItemCanvas.enabled = false;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static void ShowVideoItemCanvas(Dungeon.eShopItem inShopItem)
    {
        _instance._shownReward = inShopItem;
        _instance._videoItemCanvas.enabled = true;
    }
}
