using UnityEngine;

public class VideoItem : MonoBehaviour
{
    private MeshRenderer _ren;
    private const float SPIN_SPEED = 100f;
    /// <summary>
    /// This reward is used if Consume runs before SetVideoRewardAndShow.
    /// </summary>
    private Dungeon.eShopItem _videoReward = Dungeon.eShopItem.ExtraDraw;

    private void Awake()
    {
        // Requires a MeshRenderer on the same GameObject. Show, Hide and Consume use it.
        _ren = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        // Spins 100 degrees per second around its local up axis, one turn per 3.6 s. It keeps
        // spinning while hidden.
        transform.Rotate(Vector3.up, SPIN_SPEED * Time.deltaTime);
    }

    /// <summary>
    /// Toggles the video gem's visual representation, and sets the resulting reward.
    /// </summary>
    public void SetVideoRewardAndShow(Dungeon.eShopItem inShopItem, Vector3 inPos)
    {
        _videoReward = inShopItem;
        transform.position = inPos;
        _ren.enabled = true;
    }

    /// <summary>
    /// Toggles the video gem's visual representation to hide.
    /// </summary>
    public void Hide()
    {
        _ren.enabled = false;
    }

    /// <summary>
    /// Consumes the video gem's visual representation, hides the gem, and displays the correct reward popup.
    /// </summary>
    public void Consume()
    {
        // Hides the gem before showing the popup, so it does not stay on screen behind the popup.
        Hide();
        Debug.Log("Video Reward: " + _videoReward.ToString());
        VideoItemCanvas.ShowVideoItemCanvas(_videoReward);
    }
}
