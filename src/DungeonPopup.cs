/*
 * Drives three popups on one scene instance that static methods reach through a shared reference.
 * A middle message fades in while dropping with a bounce, stays for a while and then fades out. A
 * two-button confirmation panel gets its button callbacks wired again each time it opens, and an
 * objective banner slides sideways and runs a callback when it finishes. The static calls only set
 * fields, and Update moves every active timer forward each frame and applies the alpha and
 * position. Awake must have run on the surviving instance before any static call, because each
 * static method dereferences _instance.
 */
using UnityEngine;
using UnityEngine.UI;
using static TelrivanTools.Utils;

public class DungeonPopup : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake and cleared in OnDestroy only while it still points to that object.
	/// Any later copy destroys its own GameObject.
	/// </summary>
	private static DungeonPopup _instance;

	// MIDDLE POPUP _____________________________________________________

	[Header("Middle Popup Panel")]
    [SerializeField] private CanvasGroup _middlePopupCanvasGrp;
    [SerializeField] private RectTransform _middlePopupRectTransform;
    [SerializeField] private Text _middlePopupText;

    /// <summary>
    /// Counts down only while the popup is fully shown and not persistent. Dropping below zero
    /// starts the fade-out.
    /// </summary>
    private float _middlePopupPersistentDuration;
    private const float MIDDLE_POPUP_FADE_SPEED = 1.5f;
    private bool _middlePopupIsFadingIn;
    private bool _middlePopupIsFadingOut;
    private bool _middlePopupIsDroppingDown;
    private bool _middlePopupIsPersistent;
    private float _middlePopupFadeInDuration;
    private float _middlePopupFadeInTimer;
    private float _middlePopupFadeOutDuration;
    private float _middlePopupFadeOutTimer;
    /// <summary>
    /// Alpha captured when closing, so the fade-out starts from the opacity actually reached, for
    /// example 0.4 if the popup was closed partway through its fade-in.
    /// </summary>
    private float _middlePopupFadeFromValue;
    private float _middlePopupDropdownDuration;
    private float _middlePopupDropdownTimer;

    private AnimationCurve _middlePopupFadeInCurveType = CurveInverseExponential;
    private AnimationCurve _middlePopupFadeOutCurveType = CurveInverseExponential;

	/// <summary>
	/// Keys above 1 overshoot the target. From y 0 to a target of 650, the panel reaches 682.5 at
	/// 60% of the drop, 617.5 at 80%, then settles at 650.
	/// </summary>
	private AnimationCurve _middlePopupCurveBobber = new AnimationCurve(
		new Keyframe(0.0f, 0.0f, 0.0f, 0.0f),
		new Keyframe(0.6f, 1.05f, 0.0f, 0.0f),
		new Keyframe(0.8f, 0.95f, 0.0f, 0.0f),
		new Keyframe(1.0f, 1.0f, 0.0f, 0.0f)
	);

	/// <summary>
	/// Taken from the panel's layout position in Awake. The drop always starts here and returns
	/// here on reset.
	/// </summary>
	private Vector3 _middlePopupInitialPos = Vector3.zero;
    private Vector3 _middlePopupDropdownDesiredPos = Vector3.zero;

	// CONFIRMATION POPUP _____________________________________________________

	[Header("Confirmation Popup Panel")]
	[SerializeField] private Canvas _confirmationPopupCanvas;
	[SerializeField] private Text _confirmationPopupText;
	[SerializeField] private Button _confirmationPopupLeftButton;
	[SerializeField] private Text _confirmationPopupLeftButtonText;
	[SerializeField] private Button _confirmationPopupRightButton;
	[SerializeField] private Text _confirmationPopupRightButtonText;

	private GenericVoidDelegate _confirmationPopupLeftButtonFunc;
	private GenericVoidDelegate _confirmationPopupRightButtonFunc;

	// OBJECTIVE POPUP __________________________________________________________

	[Header("Objective Popup Panel")]
	[SerializeField] private CanvasGroup _objectivePopupCanvasGrp;
	[SerializeField] private RectTransform _objectivePopupRectTransform;
	[SerializeField] private Text _objectivePopupText;

	private bool _objectivePopupIsAnimating;
	private float _objectivePopupAnimationTimer;

	private Vector3 _objectivePopupInitialPos = Vector3.zero;

	/// <summary>
	/// Assigned in the inspector. Its output blends x from the start position to its mirror.
	/// </summary>
	[SerializeField] private AnimationCurve _objectivePopupAnimCurve;

	public const float OBJECTIVE_POPUP_ANIM_DURATION = 2.25f;

	private GenericVoidDelegate _objectivePopupEndFunc;

	/// <summary>
	/// Starts true so no delayed sound plays before the first objective pop. PopObjectivePopup sets
	/// it to false.
	/// </summary>
	private static bool _objectivePopupSoundPlayed = true;

	// DUNGEON POPUP FUNCTIONS ==================================================

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;

			// initialise variables
			_middlePopupCanvasGrp.alpha = 0;
			_confirmationPopupCanvas.enabled = false;
			_objectivePopupCanvasGrp.alpha = 0;

			// initialise variables
			_middlePopupInitialPos = _middlePopupRectTransform.transform.localPosition;
			_middlePopupCanvasGrp.interactable = false;
			_middlePopupCanvasGrp.blocksRaycasts = false;
			// The panel is still at alpha 0 and not dropping, so this only starts a fade-out from
			// 0. That fade-out ends on the first frame because its duration is still 0.
			CloseMiddlePopup();

			_confirmationPopupLeftButton.onClick.AddListener(CloseConfirmationPopup);
			_confirmationPopupRightButton.onClick.AddListener(CloseConfirmationPopup);
			_confirmationPopupCanvas.enabled = false;
			// Leaves both buttons with no listeners. OpenConfirmationPopup adds them on each
			// opening.
			_confirmationPopupLeftButton.onClick.RemoveAllListeners();
			_confirmationPopupRightButton.onClick.RemoveAllListeners();
			ResetConfirmationPopupLeftButton();
			ResetConfirmationPopupRightButton();

			_objectivePopupCanvasGrp.interactable = false;
			_objectivePopupCanvasGrp.blocksRaycasts = false;
			// The slide runs from this x to its negative.
			_objectivePopupInitialPos = _objectivePopupRectTransform.transform.localPosition;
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

	private void Update()
	{
		// Fade-in and fade-out are exclusive because of the else-if, and fade-in takes priority.
		// The drop below runs alongside either one.
		if (_middlePopupIsFadingIn)
		{
			// fading in timer and alpha manipulation
			_middlePopupFadeInTimer += Time.deltaTime;

			// Timer over duration gives 0 to 1 progress into the curve. Mathf.Lerp clamps the
			// result into 0 to 1 alpha.
			var mappedAlpha = _middlePopupFadeInCurveType.Evaluate(_middlePopupFadeInTimer / _middlePopupFadeInDuration);

			_middlePopupCanvasGrp.alpha = Mathf.Lerp(0, 1, mappedAlpha);

			if (_middlePopupFadeInTimer >= _middlePopupFadeInDuration)
			{
				_middlePopupIsFadingIn = false;
				_middlePopupFadeInTimer = 0;
			}
		}
		else if (_middlePopupIsFadingOut)
		{
			// fading out timer and alpha manipulation
			_middlePopupFadeOutTimer += Time.deltaTime;

			var mappedAlpha = _middlePopupFadeOutCurveType.Evaluate(_middlePopupFadeOutTimer / _middlePopupFadeOutDuration);

			_middlePopupCanvasGrp.alpha = Mathf.Lerp(_middlePopupFadeFromValue, 0, mappedAlpha);

			if (_middlePopupFadeOutTimer >= _middlePopupFadeOutDuration)
			{
				_middlePopupIsFadingOut = false;
				_middlePopupFadeOutTimer = 0;
			}
		}

		if (_middlePopupIsDroppingDown)
		{
			_middlePopupDropdownTimer += Time.deltaTime;
			// LerpUnclamped keeps the bobber curve's overshoot above 1 instead of clipping it at
			// the target.
			var mappedYPos = Mathf.LerpUnclamped(_middlePopupInitialPos.y, _middlePopupDropdownDesiredPos.y, _middlePopupCurveBobber.Evaluate(_middlePopupDropdownTimer / _middlePopupDropdownDuration));
			_middlePopupRectTransform.transform.localPosition = new Vector3(_middlePopupInitialPos.x, mappedYPos, _middlePopupInitialPos.z);

			if (_middlePopupDropdownTimer >= _middlePopupDropdownDuration)
			{
				_middlePopupIsDroppingDown = false;
				_middlePopupDropdownTimer = 0;
			}
		}

		// The countdown starts only once fade-in and drop have both ended with alpha exactly 1.
		if (IsPopupFullyPopped() && !_middlePopupIsPersistent)
		{
			_middlePopupPersistentDuration -= Time.deltaTime;

			if (_middlePopupPersistentDuration < 0)
			{
				CloseMiddlePopup();
			}
		}

		if(_objectivePopupIsAnimating)
		{
			_objectivePopupAnimationTimer += Time.deltaTime;

			// For example, a start x of 800 moves toward -800, mirrored about the parent's center,
			// at the rate the inspector curve gives.
			var animatedXPos = Mathf.Lerp(_objectivePopupInitialPos.x, -_objectivePopupInitialPos.x, _objectivePopupAnimCurve.Evaluate(_objectivePopupAnimationTimer / OBJECTIVE_POPUP_ANIM_DURATION));

			_objectivePopupRectTransform.transform.localPosition = new Vector3(animatedXPos, _objectivePopupInitialPos.y, _objectivePopupInitialPos.z);

			// Once the time is reached the banner is hidden and the optional end callback runs
			// once.
			if (_objectivePopupAnimationTimer >= OBJECTIVE_POPUP_ANIM_DURATION)
			{
				_objectivePopupIsAnimating = false;
				_objectivePopupAnimationTimer = 0;
				_objectivePopupCanvasGrp.alpha = 0;

				if (_objectivePopupEndFunc != null)
				{
					_objectivePopupEndFunc();
				}
			}
			else if (!_objectivePopupSoundPlayed && _objectivePopupAnimationTimer >= 1.9f)
			{
				AudioManager.PlayDungeonPopup();
				_objectivePopupSoundPlayed = true;
			}
		}
	}

	private bool IsPopupFullyPopped()
	{
		if(!_middlePopupIsFadingIn && !_middlePopupIsFadingOut && !_middlePopupIsDroppingDown && _middlePopupCanvasGrp.alpha == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Snaps the panel back to its start position and makes it invisible.
	/// </summary>
	private void ResetMiddlePopup()
	{
		_middlePopupRectTransform.transform.localPosition = _middlePopupInitialPos;
		_instance._middlePopupCanvasGrp.alpha = 0;
	}

	// BASIC POPUP FUNCTIONS ___________________________________________________________________________________

	public static void PopMiddlePopup(string inMsg,
									 bool inPersistent = false,
									 float inFadeInDuration = 1,
									 float inPersistentDuration = 1,
									 float inFadeOutDuration = 1,
									 float inDropdownFinalYPos = 650,
									 float inDropdownDuration = 0.4f)
	{
		// Sets up a fresh cycle. Fade-in and drop start together, then the popup stays for
		// inPersistentDuration unless persistent, then fades out. Only the y of the drop target
		// comes from the argument; x and z stay at the start values. With the defaults: 1 s
		// fade-in, 0.4 s drop to y 650, 1 s stay, 1 s fade-out.
		_instance._middlePopupText.text = inMsg;

		_instance._middlePopupIsFadingIn = true;
		_instance._middlePopupFadeInTimer = 0;
		_instance._middlePopupFadeInDuration = inFadeInDuration;

		_instance._middlePopupIsFadingOut = false;
		_instance._middlePopupFadeOutTimer = 0;
		_instance._middlePopupFadeOutDuration = inFadeOutDuration;

		_instance._middlePopupIsDroppingDown = true;
		_instance._middlePopupDropdownTimer = 0;
		_instance._middlePopupDropdownDuration = inDropdownDuration;

		_instance._middlePopupDropdownDesiredPos = new Vector3(_instance._middlePopupInitialPos.x, inDropdownFinalYPos, _instance._middlePopupInitialPos.z);
		_instance._middlePopupIsPersistent = inPersistent;
		_instance._middlePopupPersistentDuration = inPersistentDuration;

		// Called last so each pop restarts the drop from the top at alpha 0, even if a previous
		// message is still showing.
		_instance.ResetMiddlePopup();
	}

	public static void CloseMiddlePopup(bool inContinueDropping = true)
	{
		// Read before the flags below change, because IsPopupFullyPopped depends on them.
		bool isPopped = _instance.IsPopupFullyPopped();
		bool continueDropping = inContinueDropping;
		
		_instance._middlePopupIsFadingIn = false;

		// A drop already in progress carries on only if not already fading out and not fully
		// shown, and passing false stops it where it is. Otherwise the drop flag is left
		// unchanged.
		if (_instance._middlePopupIsFadingOut || isPopped || !_instance._middlePopupIsDroppingDown)
		{
			continueDropping = false;
		}
		else
		{
			_instance._middlePopupIsDroppingDown = continueDropping;
		}

		_instance._middlePopupIsFadingOut = true;

		// Lets Update blend from the current opacity down to 0.
		_instance._middlePopupFadeFromValue = _instance._middlePopupCanvasGrp.alpha;
	}

	// CONFIRMATION POPUP FUNCTIONS ____________________________________________

	public static void OpenConfirmationPopup(string inText = "",
											 string inLeftButtonText = "",
											 string inRightButtonText = "",
											 GenericVoidDelegate inLeftButtonFunc = null,
											 GenericVoidDelegate inRightButtonFunc = null)
	{
		// Clears callbacks left over from earlier before new ones are stored.
		_instance.ResetConfirmationPopupLeftButton();
		_instance.ResetConfirmationPopupRightButton();

		_instance._confirmationPopupCanvas.enabled = true;
		_instance._confirmationPopupText.text = inText;
		_instance._confirmationPopupLeftButtonText.text = inLeftButtonText;
		_instance._confirmationPopupRightButtonText.text = inRightButtonText;
		_instance._confirmationPopupLeftButtonFunc = inLeftButtonFunc;
		_instance._confirmationPopupRightButtonFunc = inRightButtonFunc;

		// Each button runs its stored callback first and then CloseConfirmationPopup. That order
		// matters because closing sets the callbacks to null.
		_instance._confirmationPopupLeftButton.onClick.AddListener(_instance.ConfirmationPopupLeftButtonFunction);
		_instance._confirmationPopupLeftButton.onClick.AddListener(_instance.CloseConfirmationPopup);
		_instance._confirmationPopupRightButton.onClick.AddListener(_instance.ConfirmationPopupRightButtonFunction);
		_instance._confirmationPopupRightButton.onClick.AddListener(_instance.CloseConfirmationPopup);
	}

	private void ConfirmationPopupLeftButtonFunction()
	{
		// Callbacks are optional, so a button with none just closes the panel.
		if(_confirmationPopupLeftButtonFunc != null)
		{
			_confirmationPopupLeftButtonFunc();
		}
	}

	private void ConfirmationPopupRightButtonFunction()
	{
		if (_confirmationPopupRightButtonFunc != null)
		{
			_confirmationPopupRightButtonFunc();
		}
	}

	private void ResetConfirmationPopupLeftButton()
	{
		_confirmationPopupLeftButtonFunc = null;
	}

	private void ResetConfirmationPopupRightButton()
	{
		_confirmationPopupRightButtonFunc = null;
	}

	/// <summary>
	/// Plays the click sound and hides the panel. It removes every listener, so the next opening
	/// starts with none.
	/// </summary>
	private void CloseConfirmationPopup()
	{
		AudioManager.PlayBtnClick();
		_confirmationPopupCanvas.enabled = false;
		_confirmationPopupLeftButton.onClick.RemoveAllListeners();
		_confirmationPopupRightButton.onClick.RemoveAllListeners();
		ResetConfirmationPopupLeftButton();
		ResetConfirmationPopupRightButton();
	}

	private void LeftButtonTest()
	{
		Debug.Log("This is a test to test whether confirmation left button function is assigned");
	}

	// OBJECTIVE POPUP FUNCTIONS __________________________________________

	public static void PopObjectivePopup(string inMsg, GenericVoidDelegate inFuncAfterPopupEnd = null)
	{
		// Puts the banner back at its start position, fully opaque, and plays the opening sound.
		// Update handles the slide, the 1.9 s cue and the end callback.
		_instance._objectivePopupText.text = inMsg;
		_instance._objectivePopupIsAnimating = true;
		_instance._objectivePopupRectTransform.transform.localPosition = _instance._objectivePopupInitialPos;
		_instance._objectivePopupCanvasGrp.alpha = 1;
		_instance._objectivePopupEndFunc = inFuncAfterPopupEnd;
		_objectivePopupSoundPlayed = false;
		AudioManager.PlayDungeonPopup();
	}
}
