/*
 * Shows one shared information message. The first instance becomes the static target for Popup,
 * which enables the canvas and sets the text. Its close button hides the canvas and plays the
 * click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuInformationPopup : MonoBehaviour
{
    // Singleton
    static MenuInformationPopup _instance;

    [SerializeField] Canvas     _informationPopupCanvas;
    [SerializeField] Text       _informationPopupText;
    [SerializeField] Button     _informationPopupCloseButton;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;

            _informationPopupCloseButton.onClick.AddListener(Close);
            _informationPopupCloseButton.onClick.AddListener(AudioManager.PlayBtnClick);

            // Starts hidden until Popup is called.
            Close();
        }
        else
        {
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Requires a registered instance; before Awake or after its destruction, _instance is null and
    /// this throws.
    /// </summary>
    public static void Popup(string inText)
    {
        _instance._informationPopupCanvas.enabled = true;
        _instance._informationPopupText.text      = inText;
    }

    void Close()
    {
        _informationPopupCanvas.enabled = false;
    }
}
