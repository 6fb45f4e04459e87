/*
 * Shows one shared text popup: the first instance to wake becomes the static target of Popup,
 * which shows its canvas with the given text, and its close button hides the canvas and plays a
 * click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class InformationPopup : MonoBehaviour {
    private static InformationPopup _instance;
    [SerializeField]
    private Canvas _informationPopupCanvas;
    [SerializeField]
    private Text _informationPopupText;
    [SerializeField]
    private Button _informationPopupCloseButton;

    private void Awake() {
        if (_instance == null) {
            _instance = this;
            _informationPopupCloseButton.onClick.AddListener(Close);
            _informationPopupCloseButton.onClick.AddListener(AudioManager.PlayBtnClick);
            // Starts hidden until Popup is called.
            Close();
        }
        else {
            // Removes only this component; its GameObject and canvas stay.
            Destroy(this);
        }
    }

    private void OnDestroy() {
        if (_instance == this) {
            _instance = null;
        }
    }

    /// <summary>
    /// Needs an awakened instance, since _instance is null otherwise.
    /// </summary>
    public static void Popup(string inText) {
        _instance._informationPopupCanvas.enabled = true;
        _instance._informationPopupText.text = inText;
    }

    private void Close() {
        _informationPopupCanvas.enabled = false;
    }
}
