// Stand-in for the game's camera fitter, which is not in this code: it keeps the screen size it
// fitted its camera to.
using UnityEngine;

public class ViewportHandler : MonoBehaviour
{
    private Vector2 _fittedScreenSize;

    public void ComputeResolution()
    {
        _fittedScreenSize = new Vector2(Screen.width, Screen.height);
    }
}
