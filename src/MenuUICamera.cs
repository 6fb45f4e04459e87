/*
 * Sets up the single menu UI camera so it renders only the UI layer. It sizes its orthographic
 * view from the design height and exposes it through the static Camera property.
 */
using UnityEngine;

public class MenuUICamera : MonoBehaviour
{
    static MenuUICamera _instance = null;
    Camera _menuUICamera;

    public static Camera Camera { get { return _instance._menuUICamera; } }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;

            _menuUICamera = GetComponent<Camera>();
            _menuUICamera.cullingMask = 1 << LayerMask.NameToLayer("UI");

            float designHeight = TelrivanTools.Utils.GetDesignHeightFromDesignWidth(1080f);
            // Orthographic size is half the view height, so dividing by 200 maps 100 design pixels
            // to one world unit; a design height of 1920 gives 9.6.
            _menuUICamera.orthographicSize = designHeight / 200f;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
