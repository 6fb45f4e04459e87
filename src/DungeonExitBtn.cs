/*
 * Slides a dungeon exit button in from the right while leaving is allowed and out again when it is
 * not, then saves the game and returns to the main menu when used. A static instance lets other
 * code call the Enable and Disable methods, which only set flags and interactivity. Update turns
 * those flags into a timed slide and also handles the Escape key.
 */
using UnityEngine;
using UnityEngine.UI;

using TelrivanTools;

public class DungeonExitBtn : MonoBehaviour
{
    [SerializeField] private Button _exitBtn;
    [SerializeField] private RectTransform _rectTrans;

    [Header("Other Refs")]
    [SerializeField] private Dungeon _dungeon;
    [SerializeField] private MenuCanvas _menuCanvas;

    [SerializeField] private AnimationCurve _bobberCurve = Utils.CurveBobber;

    private bool _canExit = false;

    private const float ANIM_DURATION = 0.3f;
    private float _animTimer = 0f;

    private const float DELTA_ANCHOR_X = 190f;

    private Vector2 _onscreenAnchor;
    private Vector2 _offscreenAnchor;

    private static DungeonExitBtn _instance = null;

    private void Awake()
    {
        // The first instance registers the click handlers, and any later copy destroys itself, so
        // the static methods always act on one button.
        if (_instance == null)
        {
            _instance = this;

            _exitBtn.onClick.AddListener(OnExit);
            _exitBtn.onClick.AddListener(AudioManager.PlayBtnClick);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (_instance == this) _instance = null;
    }

    private void Start()
    {
        _onscreenAnchor = _rectTrans.anchoredPosition;

        _offscreenAnchor = _onscreenAnchor;
        // The hidden position is 190 units to the right of where the button was placed in the
        // layout.
        _offscreenAnchor.x += DELTA_ANCHOR_X;

        _rectTrans.anchoredPosition = _offscreenAnchor;

        DisableExitBtn();
    }

    private void Update()
    {
        // The timer climbs toward 0.3 seconds while exit is allowed and falls toward 0 otherwise,
        // so a reversal mid-slide continues from the current point.
        if (_canExit && _animTimer < ANIM_DURATION)
        {
            _animTimer += Time.deltaTime;

            if (_animTimer > ANIM_DURATION)
            {
                _animTimer = ANIM_DURATION;
            }
        }
        else if (!_canExit && _animTimer > 0f)
        {
            _animTimer -= Time.deltaTime;

            if (_animTimer < 0f)
            {
                _animTimer = 0f;
            }
        }

        float t = _animTimer / ANIM_DURATION;

        // LerpUnclamped lets curve values above 1 overshoot past the on-screen anchor to give a
        // bob. For example, 0.15 seconds gives t = 0.5.
        _rectTrans.anchoredPosition = Vector2.LerpUnclamped(_offscreenAnchor, _onscreenAnchor, _bobberCurve.Evaluate(t));

        if (Input.GetKeyUp(KeyCode.Escape) && _canExit && _exitBtn.interactable && Tutorial.IsTutorialComplete())
        {
            AudioManager.PlayBtnClick();

            DungeonPopup.OpenConfirmationPopup("Return to the main menu?", "Close", "Confirm",
                                               null,
                                               OnExit);
        }
    }

    private void OnExit()
    {
        // Disabling first stops repeat clicks while the game saves, and it starts the slide out.
        DisableExitBtn();

        _dungeon.SaveGame();

        DungeonDisplay.HideHealthBar();
        DungeonDisplay.HideExtraDrawIcon();

        _menuCanvas.ReturnToMainMenu();
    }

    public static void EnableExitBtn()
    {
        _instance._canExit = true;

        _instance._exitBtn.interactable = true;
    }

    public static void DisableExitBtn()
    {
        _instance._canExit = false;

        _instance._exitBtn.interactable = false;
    }

    public static void DisableExitBtnImmediate()
    {
        _instance._canExit = false;

        _instance._exitBtn.interactable = false;

        _instance._rectTrans.anchoredPosition = _instance._offscreenAnchor;
    }
}
