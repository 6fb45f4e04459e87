// Stand-in for the game's gem shop, which is not in this code: opening it shows its canvas and banner.
using UnityEngine;

public class GemShop : MonoBehaviour
{
    [SerializeField] private Canvas _gemShopCanvas;

    /// <summary>
    /// The shop's own use of the flag is not in this code.
    /// </summary>
    public void OpenGemShop(bool inFromGameOver)
    {
        _gemShopCanvas.enabled = true;
        GoogleAdsManager.SetGemShopBannerVisible(true);
    }
}
