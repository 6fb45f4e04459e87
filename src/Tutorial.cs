/*
 * Runs a scripted first-play walkthrough over a fixed starting board and stores its completion in
 * PlayerPrefs. One scene instance drives it. StartTutorial launches TutorialCoroutine, which
 * places a tap image, hand and blinking effect over each target and frames that target with four
 * raycast blockers. The coroutine then waits for a card highlight or a tap signal. Outside code
 * sends tap signals through ProgressIndex, which Update turns into _tapAreaTapped, so steps must
 * be reported strictly in order. Completion stops the walkthrough and saves a flag that
 * IsTutorialComplete reads back.
 */
using TelrivanTools;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key that holds 1 once the tutorial is finished and 0 when it is reset; a missing
    /// key counts as not complete.
    /// </summary>
    private const string TUTORIAL_KEY = "TUTORIAL";

    private static Tutorial _instance = null;
    /// <summary>
    /// Fixed board returned by GetTutorialRunData. Each capture target position, read as [first,
    /// second] into inTileStates, lands on an Enemy cell, and inSwapLastMorphyPos (2, 0) lands on
    /// the Morphy cell. The three capture arrays are parallel, with one entry per target.
    /// </summary>
    private static RunData _tutorialRunData = new RunData
    (
        inChapterFloorNum: 1, //default chapter and floor
        inLevel: 0, //starting level
        inChapterNum: 1,
        inFloorNum: 1,
        inHasWon: false,
        inIsBossFloor: false,
        inShopKeyTiles: 1,
        inPlayerMorphyTilePos: new Vector2Int(5, 5),
        inCameraTilePos: new Vector2Int(4, 4),
        inStairLockType: Floor.eStairLockType.Unlocked,
        inMovesBeforeDiminish: 0,
        inShopMoveCountdown: 0,
        inTileStates: new Floor.eTileState[5, 5]
        {
            {
                Floor.eTileState.Empty,
                Floor.eTileState.Empty,
                Floor.eTileState.Empty,
                Floor.eTileState.Enemy,
                Floor.eTileState.Empty,
            },
            {
                Floor.eTileState.Empty,
                Floor.eTileState.Blocked,
                Floor.eTileState.Blocked,
                Floor.eTileState.Empty,
                Floor.eTileState.Empty,
            },
            {
                Floor.eTileState.Morphy,
                Floor.eTileState.Empty,
                Floor.eTileState.Enemy,
                Floor.eTileState.Blocked,
                Floor.eTileState.Empty,
            },
            {
                Floor.eTileState.Empty,
                Floor.eTileState.Empty,
                Floor.eTileState.Empty,
                Floor.eTileState.Empty,
                Floor.eTileState.Empty,
            },
            {
                Floor.eTileState.Empty,
                Floor.eTileState.Empty,
                Floor.eTileState.Enemy,
                Floor.eTileState.Empty,
                Floor.eTileState.Stairs,
            },
        },
        inItemBeingUsed: Dungeon.eShopItem.NIL,
        inSwapLastMorphyPos: new Vector2Int(2, 0),
        inCaptureTargetPos: new Vector2Int[3]
        {
            new Vector2Int(2, 2),
            new Vector2Int(0, 3),
            new Vector2Int(4, 2),
        },
        inCaptureTargetNextMoveTypes: new eMoveType[3]
        {
            eMoveType.Pawn,
            eMoveType.Rook,
            eMoveType.Knight,
        },
        inCaptureTargetNextUnits: new Enemy.eEnemyUnit[3],
        inEnemyDropIndex: -1,
        inEnemyDropCard: -1,
        inUsedSwitcher: true,
        inUsedPromoter: true,
        inCardArray: new CardData[0],
        inChapterPromoterFillProgress: 0,
        inChapterSwitchFillProgress: 0,
        inChapterCardsUsed: 0,
        inTryGetGodCardReward: false
    );
    /// <summary>
    /// Last step reported through ProgressIndex. It is static, so it outlives the instance;
    /// TutorialCoroutine resets it to 0 at the start of each run.
    /// </summary>
    private static int _currentIndex = -1;

    [SerializeField]
    private Canvas _tutorialCanvas;
    [SerializeField]
    private RectTransform _tutorialCanvasRect;
    [SerializeField]
    private Image _tapIndicatorEffect;
    [SerializeField]
    private Image _tapIndicatorHand;
    [SerializeField]
    private Image _tapIndicatorTapImg;
    [SerializeField]
    private Image _cardDrawerTapImg;

    [Space()]
    [SerializeField]
    private TileManager _tileManager;
    [SerializeField]
    private RectTransform _firstCardPreviewRect;
    [SerializeField]
    private RectTransform _thirdCardPreviewRect;
    [SerializeField]
    private RectTransform _endTurnBtnRect;

    [Space()]
    [SerializeField]
    private RectTransform _leftBlocker;
    [SerializeField]
    private RectTransform _topBlocker;
    [SerializeField]
    private RectTransform _rightBlocker;
    [SerializeField]
    private RectTransform _downBlocker;
    [SerializeField]
    private RectTransform _middleBlocker;

    /// <summary>
    /// Stops StartTutorial from launching a second coroutine and gates Update; SetTutorialComplete
    /// clears it.
    /// </summary>
    private bool _tutorialStarted = false;
    /// <summary>
    /// Set by TappedArea and consumed by the coroutine's wait loops, which reset it after each
    /// step.
    /// </summary>
    private bool _tapAreaTapped = false;
    /// <summary>
    /// True while the tap indicator is shown; Update then keeps restarting BlinkAnim.
    /// </summary>
    private bool _isBlinkingAnim = false;
    /// <summary>
    /// False while a blink sequence is running, so only one runs at a time.
    /// </summary>
    private bool _isReadyToBlink = true;
    /// <summary>
    /// Next step the coroutine expects. Once _currentIndex reaches it, Update registers a tap and
    /// moves it one step further.
    /// </summary>
    private int _targetIndex = 0;

    private void Awake()
    {
        // Only the first instance registers itself; later ones remove just this component and
        // leave their GameObject in place.
        if (_instance == null)
        {
            _instance = this;
            _tutorialCanvas.enabled = false;
            ShowTapIndicator(false);

            // The hand pulses forever: it grows to 1.2x over 0.5 s, shrinks back over 0.3 s, then
            // rests 1 s, giving a 1.8 s cycle. The pulse also runs while the hand is hidden.
            var scaleUp = new ScaleToAction(_tapIndicatorHand.rectTransform, new Vector3(1.2f, 1.2f, 1f), 0.5f, Utils.CurveInverseExponential);
            var scaleDown = new ScaleToAction(_tapIndicatorHand.rectTransform, Vector3.one, 0.3f, Utils.CurveSmoothStep);
            var delay = new DelayAction(1f);
            var sequence = new ActionSequence(scaleUp, scaleDown, delay);
            var repeat = new ActionRepeatForever(sequence);
            ActionHandler.RunAction(repeat);
        }
        else
        {
            Destroy(this);
        }
    }

    private void OnDestroy()
    {
        // Clears the static reference only if it points at this component, so a destroyed
        // duplicate cannot unregister the live one.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void Update()
    {
        if (_tutorialStarted)
        {
            // Example: with _currentIndex 0 and _targetIndex 1, ProgressIndex(1) makes them equal.
            // On the next frame the tap registers and _targetIndex rises to 2, so this fires once
            // per step.
            if (_currentIndex == _targetIndex)
            {
                TappedArea();
            }
            
            // The hand's enabled check keeps blinks from starting while the indicator is hidden.
            if (_isBlinkingAnim && _isReadyToBlink && _tapIndicatorHand.enabled)
            {
                BlinkAnim();
            }
        }
    }

    /// <summary>
    /// Start's the tutorial if not already begun.
    /// </summary>
    public static void StartTutorial()
    {
        // Requires Awake to have registered an instance, because _instance is dereferenced.
        // Repeated calls during a run do nothing.
        if (!_instance._tutorialStarted)
        {
            _instance._tutorialStarted = true;
            _instance.StartCoroutine(_instance.TutorialCoroutine());
        }
    }

    /// <summary>
    /// Progress's the tutorial, and blocks progress with UI things by restricting time when to proceed.
    /// </summary>
    public static void ProgressIndex(int inIndex)
    {
        // Accepts only the step directly after the current one. For example, at 1,
        // ProgressIndex(2) advances, while a repeat ProgressIndex(1) or an early ProgressIndex(3)
        // is ignored.
        if ((inIndex - 1) == _currentIndex)
        {
            _currentIndex = inIndex;
        }
    }

    private IEnumerator TutorialCoroutine()
    {
        //Get UI going
        _instance._tutorialCanvas.enabled = true;
        // Aligns both counters so that the first report expected is ProgressIndex(1).
        _currentIndex = 0;
        _targetIndex = 1;
        // Scrolling stays off until the end of the coroutine, and the tap image is placed from the
        // camera view once per step.
        BoardScroller.SetScrollable(false);
        ShowTapIndicator(true);

        //Block massive Boardscroll
        _tapIndicatorTapImg.rectTransform.position = _thirdCardPreviewRect.position;
        _cardDrawerTapImg.rectTransform.position = _thirdCardPreviewRect.position;
        // Frames the card drawer target, so only the uncovered area around it can receive input.
        RaycastBlockerSurround(_cardDrawerTapImg.rectTransform);

        //Wait for a card to be highlighted from the 3rd slot
        while (!Card.IsAnyCardHighlighted)
        {
            yield return null;
        }
        // Card steps wait on Card.IsAnyCardHighlighted rather than on a tap, so any tap flag
        // raised meanwhile is cleared here before the next wait.
        _tapAreaTapped = false;
        ShowTapIndicator(false);
        _cardDrawerTapImg.enabled = false;
        // Between steps the blockers frame _middleBlocker instead of the next target until the
        // delay ends.
        RaycastBlockerSurround(_middleBlocker);

        //Wait, then highlight the tap action on the tile
        yield return new WaitForSeconds(0.3f);
        ShowTapIndicator(true);
        Vector3 targetTilePos = _tileManager.GetTileTransformPosition(2, 1);
        Vector2 ViewportPosition = DungeonCamera.ActiveCamera.WorldToViewportPoint(targetTilePos);
        // Converts the tile to a position relative to the canvas centre: viewport (0..1) times
        // canvas size, minus half the size. With a 1080x1920 canvas and viewport (0.75, 0.5) this
        // gives (270, 0). It matches anchoredPosition when the image's anchors sit at the canvas
        // centre.
        Vector2 WorldObject_ScreenPosition = new Vector2((ViewportPosition.x * _tutorialCanvasRect.sizeDelta.x) - (_tutorialCanvasRect.sizeDelta.x * 0.5f), (ViewportPosition.y * _tutorialCanvasRect.sizeDelta.y) - (_tutorialCanvasRect.sizeDelta.y * 0.5f)); //Now you have target canvas position
        _tapIndicatorTapImg.rectTransform.anchoredPosition = WorldObject_ScreenPosition;
        RaycastBlockerSurround(_tapIndicatorTapImg.rectTransform);
        // Ends only when Update sees the matching ProgressIndex report.
        while (!_tapAreaTapped)
        {
            yield return null;
        }
        _tapAreaTapped = false;
        ShowTapIndicator(false);

        //Wait, then allow card drawer for 1st time
        yield return new WaitForSeconds(1.5f);
        ShowTapIndicator(true);
        _cardDrawerTapImg.enabled = true;
        _tapIndicatorTapImg.rectTransform.position = _firstCardPreviewRect.position;
        _cardDrawerTapImg.rectTransform.position = _firstCardPreviewRect.position;
        RaycastBlockerSurround(_cardDrawerTapImg.rectTransform);
        while (!Card.IsAnyCardHighlighted)
        {
            yield return null;
        }
        _tapAreaTapped = false;
        ShowTapIndicator(false);
        _cardDrawerTapImg.enabled = false;
        RaycastBlockerSurround(_middleBlocker);

        //Wait, then highlight the tap action on the tile
        yield return new WaitForSeconds(0.3f);
        ShowTapIndicator(true);
        targetTilePos = _tileManager.GetTileTransformPosition(2, 2);
        ViewportPosition = DungeonCamera.ActiveCamera.WorldToViewportPoint(targetTilePos);
        WorldObject_ScreenPosition = new Vector2((ViewportPosition.x * _tutorialCanvasRect.sizeDelta.x) - (_tutorialCanvasRect.sizeDelta.x * 0.5f), (ViewportPosition.y * _tutorialCanvasRect.sizeDelta.y) - (_tutorialCanvasRect.sizeDelta.y * 0.5f)); //Now you have target canvas position
        _tapIndicatorTapImg.rectTransform.anchoredPosition = WorldObject_ScreenPosition;
        RaycastBlockerSurround(_tapIndicatorTapImg.rectTransform);
        while (!_tapAreaTapped)
        {
            yield return null;
        }
        _tapAreaTapped = false;
        ShowTapIndicator(false);

        //Wait, then highlight the end turn button
        yield return new WaitForSeconds(2f);
        ShowTapIndicator(true);
        _tapIndicatorTapImg.rectTransform.position = _endTurnBtnRect.position;
        // The tap image takes the end turn button's size for this step and gets its original size
        // back once the button is tapped, so later tile steps use the original size.
        Vector2 origSize = _tapIndicatorTapImg.rectTransform.sizeDelta;
        _tapIndicatorTapImg.rectTransform.sizeDelta = _endTurnBtnRect.sizeDelta;
        RaycastBlockerSurround(_tapIndicatorTapImg.rectTransform);
        while (!_tapAreaTapped)
        {
            yield return null;
        }
        _tapIndicatorTapImg.rectTransform.sizeDelta = origSize;
        _tapAreaTapped = false;
        ShowTapIndicator(false);

        //Wait for enemy to take turn and have new cards
        yield return new WaitForSeconds(7.6f);

        //Wait, then allow card drawer for 2nd time
        ShowTapIndicator(true);
        // This step follows a fixed 7.6 s wait rather than any event before the card drawer target
        // is shown again.
        _cardDrawerTapImg.enabled = true;
        _tapIndicatorTapImg.rectTransform.position = _firstCardPreviewRect.position;
        _cardDrawerTapImg.rectTransform.position = _firstCardPreviewRect.position;
        RaycastBlockerSurround(_cardDrawerTapImg.rectTransform);
        while (!Card.IsAnyCardHighlighted)
        {
            yield return null;
        }
        _tapAreaTapped = false;
        ShowTapIndicator(false);
        _cardDrawerTapImg.enabled = false;
        RaycastBlockerSurround(_middleBlocker);

        //Wait, then highlight the second card's tap action on the tile
        //And finish tutorial
        yield return new WaitForSeconds(0.45f);
        ShowTapIndicator(true);
        // Last tile step; its tap ends the tutorial.
        targetTilePos = _tileManager.GetTileTransformPosition(4, 4);
        ViewportPosition = DungeonCamera.ActiveCamera.WorldToViewportPoint(targetTilePos);
        WorldObject_ScreenPosition = new Vector2((ViewportPosition.x * _tutorialCanvasRect.sizeDelta.x) - (_tutorialCanvasRect.sizeDelta.x * 0.5f), (ViewportPosition.y * _tutorialCanvasRect.sizeDelta.y) - (_tutorialCanvasRect.sizeDelta.y * 0.5f)); //Now you have target canvas position
        _tapIndicatorTapImg.rectTransform.anchoredPosition = WorldObject_ScreenPosition;
        RaycastBlockerSurround(_tapIndicatorTapImg.rectTransform);
        while (!_tapAreaTapped)
        {
            yield return null;
        }
        _tapAreaTapped = false;
        ShowTapIndicator(false);
        _tapIndicatorTapImg.enabled = false;
        yield return new WaitForSeconds(1f);
        // Restores scrolling, hides the overlay and saves completion, which also clears
        // _tutorialStarted so Update stops reacting.
        BoardScroller.SetScrollable(true);
        _tutorialCanvas.enabled = false;
        SetTutorialComplete(true);
    }

    private void RaycastBlockerSurround(RectTransform inTarget)
    {
        // Half-sizes of the target and of the blockers. The left blocker's width serves both side
        // blockers, and the top blocker's height serves both vertical ones.
        float targetWidth = inTarget.rect.width * 0.5f;
        float targetHeight = inTarget.rect.height * 0.5f;
        float blockerWidth = _leftBlocker.rect.width * 0.5f;
        float blockerHeight = _topBlocker.rect.height * 0.5f;

        // Each blocker is first centred on the target, then shifted by half the target plus half
        // its own size, so its inner edge meets the target's edge. For example, a 200-wide target
        // and 1000-wide blockers give a shift of 600 to the left and right.
        _leftBlocker.position = inTarget.position;
        _leftBlocker.anchoredPosition -= new Vector2(targetWidth + blockerWidth, 0f);

        _topBlocker.position = inTarget.position;
        _topBlocker.anchoredPosition += new Vector2(0f, targetHeight + blockerHeight);

        _rightBlocker.position = inTarget.position;
        _rightBlocker.anchoredPosition += new Vector2(targetWidth + blockerWidth, 0f);

        _downBlocker.position = inTarget.position;
        _downBlocker.anchoredPosition -= new Vector2(0f, targetHeight + blockerHeight);
    }

    private void ShowTapIndicator(bool inShow)
    {
        // Toggles the hand, blink effect and tap image together; the coroutine handles
        // _cardDrawerTapImg itself.
        if (inShow)
        {
            _tapIndicatorHand.enabled = true;
            _tapIndicatorEffect.enabled = true;
            _tapIndicatorTapImg.enabled = true;
            ToggleTapEffectBlinkAnim(true);
        }
        else
        {
            _tapIndicatorHand.enabled = false;
            _tapIndicatorEffect.enabled = false;
            _tapIndicatorTapImg.enabled = false;
            ToggleTapEffectBlinkAnim(false);
        }
    }

    private void ToggleTapEffectBlinkAnim(bool inToggle)
    {
        if (inToggle)
        {
            _isBlinkingAnim = true;
        }
        else if (!inToggle)
        {
            _isBlinkingAnim = false;
            // Restores full alpha so that a blink stopped midway does not leave the effect faded
            // when it is next shown.
            Color origColor = _tapIndicatorEffect.color;
            origColor.a = 1;
            _tapIndicatorEffect.color = origColor;
        }
    }

    private void BlinkAnim()
    {
        // Each blink drops the effect's alpha to 0 almost at once and holds 0.6 s, then restores
        // it and holds another 0.6 s. It then re-arms _isReadyToBlink so Update can start the next
        // blink, about 1.22 s per cycle.
        if (_isReadyToBlink)
        {
            _isReadyToBlink = false;
            ImageAlphaToAction downFade = new ImageAlphaToAction(_tapIndicatorEffect, 0, 0.01f);
            DelayAction downDelay = new DelayAction(0.6f);
            ImageAlphaToAction upFade = new ImageAlphaToAction(_tapIndicatorEffect, 1, 0.01f);
            DelayAction upDelay = new DelayAction(0.6f);
            ActionSequence blink = new ActionSequence(downFade, downDelay, upFade, upDelay);
            blink.OnActionFinish += () =>
            {
                _isReadyToBlink = true;
            };
            ActionHandler.RunAction(blink);
        }
    }

    private void TappedArea()
    {
        // Called from Update once per reported step; raising _targetIndex stops it from firing
        // again until the next ProgressIndex.
        _tapAreaTapped = true;
        ShowTapIndicator(false);
        _targetIndex++;
    }

    /// <summary>
    /// Sets whether the tutorial is complete or not.
    /// </summary>
    public static void SetTutorialComplete(bool inComplete)
    {
        if (inComplete)
        {
            PlayerPrefs.SetInt(TUTORIAL_KEY, 1);
        }
        else
        {
            PlayerPrefs.SetInt(TUTORIAL_KEY, 0);
        }
        // Also clears the running flag, so StartTutorial can begin a new run; this requires a
        // registered instance.
        _instance._tutorialStarted = false;
    }

    /// <summary>
    /// Returns whether the tutorial is complete or not.
    /// </summary>
    public static bool IsTutorialComplete()
    {
        // Any nonzero stored value counts as complete.
        if (!PlayerPrefs.HasKey(TUTORIAL_KEY) || PlayerPrefs.GetInt(TUTORIAL_KEY) == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Gets the tutorial's run data.
    /// </summary>
    public static RunData GetTutorialRunData()
    {
        // Returns the static field _tutorialRunData, which is set once at class initialisation.
        return _tutorialRunData;
    }
}
