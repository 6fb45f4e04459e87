/*
 * Runs a two-button confirmation dialog through a static singleton. OpenConfirmationPopup fills
 * the texts and stores one optional callback per button. It wires each button to run its callback
 * and then CloseConfirmationPopup. Closing hides the canvas, plays the click sound and removes
 * every listener and callback, so nothing from an earlier dialog fires later.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPopup : MonoBehaviour
{
    // Singleton
    static MenuPopup _instance;

    // Main popup panel
    [SerializeField] Canvas     _menuPopupCanvas; 

    // Confirmation popup
    [Space]
    [Header("Confirmation Popup Panel")]
    [SerializeField] Canvas     _confirmationPopupCanvas;
    [SerializeField] Text       _confirmationPopupText;
    [SerializeField] Button     _confirmationPopupLeftButton;
    [SerializeField] Text       _confirmationPopupLeftButtonText;
    [SerializeField] Button     _confirmationPopupRightButton;
    [SerializeField] Text       _confirmationPopupRightButtonText;

    /// <summary>
    /// Callbacks for the current dialog; null means that button only closes it.
    /// </summary>
    TelrivanTools.Utils.GenericVoidDelegate _confirmationPopupLeftButtonFunc;
    TelrivanTools.Utils.GenericVoidDelegate _confirmationPopupRightButtonFunc;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;

            _confirmationPopupCanvas.enabled = false;

            _confirmationPopupLeftButton.onClick.AddListener(CloseConfirmationPopup);
            _confirmationPopupRightButton.onClick.AddListener(CloseConfirmationPopup);

            _confirmationPopupCanvas.enabled = false;
            _confirmationPopupLeftButton.onClick.RemoveAllListeners();
            _confirmationPopupRightButton.onClick.RemoveAllListeners();
            // Leaves the dialog hidden with no stored callbacks until OpenConfirmationPopup is
            // called.
            ResetConfirmationPopupLeftButton();
            ResetConfirmationPopupRightButton();
        }
        else if (_instance != this)
        {
            // A second copy destroys its whole GameObject, so the first stays the static target.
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

    /// <summary>
    /// Clearing first means a call while a dialog is open replaces it rather than stacking
    /// listeners, so one click never runs two callbacks. Listener order matters: the callback runs
    /// before CloseConfirmationPopup, which then nulls the delegates and removes the listeners.
    /// Needs a registered instance, or _instance is null and this throws.
    /// </summary>
    public static void OpenConfirmationPopup(string inText = "", string inLeftButtonText = "",  string inRightButtonText = "", TelrivanTools.Utils.GenericVoidDelegate inLeftButtonFunc = null, TelrivanTools.Utils.GenericVoidDelegate inRightButtonFunc = null)
    {
        _instance.ResetConfirmationPopupLeftButton();
        _instance.ResetConfirmationPopupRightButton();
        _instance._confirmationPopupLeftButton.onClick.RemoveAllListeners();
        _instance._confirmationPopupRightButton.onClick.RemoveAllListeners();
        _instance._confirmationPopupCanvas.enabled = true;
        _instance._confirmationPopupText.text = inText;
        _instance._confirmationPopupLeftButtonText.text = inLeftButtonText;
        _instance._confirmationPopupRightButtonText.text = inRightButtonText;
        _instance._confirmationPopupLeftButtonFunc = inLeftButtonFunc;
        _instance._confirmationPopupRightButtonFunc = inRightButtonFunc;
        _instance._confirmationPopupLeftButton.onClick.AddListener(_instance.ConfirmationPopupLeftButtonFunction);
        _instance._confirmationPopupLeftButton.onClick.AddListener(_instance.CloseConfirmationPopup);
        _instance._confirmationPopupRightButton.onClick.AddListener(_instance.ConfirmationPopupRightButtonFunction);
        _instance._confirmationPopupRightButton.onClick.AddListener(_instance.CloseConfirmationPopup);
    }

    /// <summary>
    /// The null check lets a button have no callback and still just close the dialog.
    /// </summary>
    void ConfirmationPopupLeftButtonFunction()
    {
        if (_confirmationPopupLeftButtonFunc != null)
        {
            _confirmationPopupLeftButtonFunc();
        }
    }

    void ConfirmationPopupRightButtonFunction()
    {
        if (_confirmationPopupRightButtonFunc != null)
        {
            _confirmationPopupRightButtonFunc();
        }
    }

    void ResetConfirmationPopupLeftButton()
    {
        _confirmationPopupLeftButtonFunc = null;
    }

    void ResetConfirmationPopupRightButton()
    {
        _confirmationPopupRightButtonFunc = null;
    }

    /// <summary>
    /// Both buttons reach this, so every click on either button plays the click sound here.
    /// </summary>
    void CloseConfirmationPopup()
    {
        AudioManager.PlayBtnClick();
        _confirmationPopupCanvas.enabled = false;
        _confirmationPopupLeftButton.onClick.RemoveAllListeners();
        _confirmationPopupRightButton.onClick.RemoveAllListeners();
        ResetConfirmationPopupLeftButton();
        ResetConfirmationPopupRightButton();
    }
}
