/*
 * Drives the end-of-run screens as a chain of sliding, fading panels: an optional revive offer, a
 * stats summary, a score-to-gem count-up, an optional queen soul purification step, and a final
 * panel with gem shop, restart and menu buttons. A single live instance is kept in a static field,
 * so the static entry points PresentGameOver and HideGameOverPanel only work after Awake has run
 * on it. Each step builds move and fade actions, runs them through ActionHandler, and uses their
 * finish callbacks or coroutines to start the next step. Rewarded video ads feed back through
 * GoogleAdsManager events, which set flags that the revive and purify-doubling coroutines poll
 * each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TelrivanTools;

/// <summary>
/// Every panel enters from the right at INCOMING_ANCHORED_POS, settles at zero, and leaves to the
/// left at OUTGOING_ANCHORED_POS. Each panel is made interactable only when its fade-in finishes,
/// so buttons cannot be pressed mid-animation.
/// </summary>
public class GameOverCanvas : MonoBehaviour
{
	// ============================================================
	//	Singleton
	// ============================================================
	#region Singleton Logic
	
	private static GameOverCanvas _instance = null;

	#endregion

	// ============================================================
	//	Prefab Fields
	// ============================================================
	#region Prefab Fields

	[SerializeField] Dungeon _dungeon = null;
	/// <summary>
	/// Used only by Restart and ExitToMainMenu on the final panel.
	/// </summary>
	[SerializeField] MenuCanvas _menu = null;
	[SerializeField] GemShop _gemShop = null;

	/// <summary>
	/// Full-screen backdrop whose alpha is reset to 0 by HideGameOverPanel and faded to 1 by
	/// PresentGameOver.
	/// </summary>
	[Header("UI Components")]
	[SerializeField] Image _blackBG = null;

	/// <summary>
	/// One Canvas per step. Enabling one makes it render, and HideGameOverPanel disables all five
	/// of them.
	/// </summary>
	[Space]
	[SerializeField] Canvas _gameOverCanvas = null;
	[SerializeField] Canvas _revivePanel = null;
	[SerializeField] Canvas _statsPanel = null;
	[SerializeField] Canvas _gemConversionPanel = null;
	[SerializeField] Canvas _queenSoulPanel = null;
	[SerializeField] Canvas _actionPanel = null;

	/// <summary>
	/// The three queen soul sub-groups (purify, proceed, endless) live inside the queen soul panel
	/// and are swapped by alpha, interactable and blocksRaycasts instead of by their own Canvas.
	/// </summary>
	[Space]
	[SerializeField] CanvasGroup _reviveCanvasGrp = null;
	[SerializeField] CanvasGroup _statsCanvasGrp = null;
	[SerializeField] GameObject _statsHighscorePanel = null;
	[SerializeField] CanvasGroup _gemConversionCanvasGrp = null;
	[SerializeField] CanvasGroup _queenSoulCanvasGrp = null;
	[SerializeField] CanvasGroup _queenSoulPurifyCanvasGrp = null;
	[SerializeField] CanvasGroup _queenSoulProceedCanvasGrp = null;
	[SerializeField] CanvasGroup _queenSoulEndlessCanvasGrp = null;
	[SerializeField] CanvasGroup _actionCanvasGrp = null;

	/// <summary>
	/// Anchored positions animated between the incoming, zero and outgoing constants.
	/// </summary>
	[Space]
	[SerializeField] RectTransform _reviveRectTransform = null;
	[SerializeField] RectTransform _statsRectTransform = null;
	[SerializeField] RectTransform _gemConversionRectTransform = null;
	[SerializeField] RectTransform _queenSoulRectTransform = null;
	[SerializeField] RectTransform _queenSoulPurifyRectTransform = null;
	[SerializeField] RectTransform _queenSoulProceedRectTransform = null;
	[SerializeField] RectTransform _queenSoulEndlessRectTransform = null;
	[SerializeField] RectTransform _actionRectTransform = null;
	/// <summary>
	/// Wobbled around its starting position during the gem count-up and then put back.
	/// </summary>
	[SerializeField] RectTransform _gemConversionArrowRectTransform = null;

	/// <summary>
	/// Filled in by TransitionToStatsPanel, AnimateGemConversion and SetPurifyingPower.
	/// </summary>
	[Space]
	[SerializeField] Text _headerText = null;
	[SerializeField] Text _floorText = null;
	[SerializeField] Text _maxComboText = null;
	[SerializeField] Text _scoreText = null;
	[SerializeField] Text _highscoreFloorText = null;
	[SerializeField] Text _gemConversionScoreText = null;
	[SerializeField] Text _gemConversionMultiplierText = null;
	[SerializeField] Text _gemConversionGemText = null;
	[SerializeField] Text _purifyingPowerText = null;

	/// <summary>
	/// The Image fields beside some buttons are dimmed to half alpha whenever those buttons are
	/// disabled for lack of a loaded ad.
	/// </summary>
	[Space]
	[SerializeField] Button _reviveNoBtn = null;
	[SerializeField] Button _reviveYesBtn = null;
	[SerializeField] Image _reviveYesBtnImage = null;
	[SerializeField] Button _statsNextBtn = null;
	[SerializeField] Button _queenSoulMultiplyBtn = null;
	[SerializeField] Image _queenSoulMultiplyBtnImage = null;
	[SerializeField] Button _queenSoulPurifyBtn = null;
	[SerializeField] Button _queenSoulNextBtn = null;
	[SerializeField] Button _queenSoulEndlessDimissBtn = null;
	[SerializeField] Button _gemShopBtn = null;
	[SerializeField] Button _restartBtn = null;
	[SerializeField] Button _exitToMenuBtn = null;

	/// <summary>
	/// SetPurifyingFill writes 1 minus the fill into this mask, so the mask covers the part of the
	/// bar that is not yet filled.
	/// </summary>
	[Space]
	[SerializeField] Image _purificationBarFillMask = null;
	[SerializeField] RawImage _queenSoulRawImage = null;
	/// <summary>
	/// Disabled in Awake and only enabled while the queen soul panel is shown, rendering into a
	/// RenderTexture displayed by the RawImage above.
	/// </summary>
	[SerializeField] Camera _queenSoulCamera = null;
	[SerializeField] Queen _queenSoulQueen = null;
	[SerializeField] EvilPurpleOrb _queenSoulEvilPurpleOrb = null;

	/// <summary>
	/// Sampled with the normalized time t from 0 to 1 of the count-up: Y scales a vertical offset
	/// of up to 20 units, and X scales a random horizontal jitter of up to plus or minus 10.
	/// </summary>
	[Space]
	[SerializeField] AnimationCurve _gemConversionArrowAnimCurveY = null;
	[SerializeField] AnimationCurve _gemConversionArrowAnimCurveX = null;

	#endregion

	// ============================================================
	//	Constant Values
	// ============================================================
	#region Constant Values

	private static readonly Vector2 INCOMING_ANCHORED_POS = new Vector2( 400.0f, 0.0f );
	/// <summary>
	/// A 400-unit horizontal offset on both sides of the centred resting position.
	/// </summary>
	private static readonly Vector2 OUTGOING_ANCHORED_POS = new Vector2( -400.0f, 0.0f );
	/// <summary>
	/// Adds 150 units of vertical lift to every queen soul panel position, so it slides along a
	/// raised line and rests at (0, 150) instead of the origin.
	/// </summary>
	private static readonly Vector2 QUEEN_SOUL_Y_OFFSET = new Vector2( 0.0f, 150.0f );

	#endregion

	// ============================================================
	//	Private Values
	// ============================================================
	#region Private Values

	private RenderTexture _queenSoulRenTex = null;

	/// <summary>
	/// Set by any rewarded-ad close event. The revive and doubling coroutines poll these flags, so
	/// each waits for the ad to close before acting on the reward.
	/// </summary>
	private bool _reviveVideoAdClosed = false;
	private bool _multiPurifyVideoAdClosed = false;

	/// <summary>
	/// Lets the doubling button stay disabled after it has been used once, even when a newly loaded
	/// ad would otherwise re-enable it through CheckMultiPurifyBtnInteractability.
	/// </summary>
	private bool _queenSoulMultiplyBtnShouldBeInteractable = true;

	/// <summary>
	/// Holds -1 until SetPurifyingPower runs at the start of the queen soul step. It is then the
	/// max combo, or twice that after a rewarded ad.
	/// </summary>
	private int _purifyingPower = -1;

	#endregion

	// ============================================================
	//	Unity Callbacks
	// ============================================================
	#region Unity Callbacks

	void Awake()
	{
		// Only the first instance registers listeners and ad events, and later duplicates are
		// destroyed.
		if( _instance == null )
		{
			_instance = this;
			// The root canvas is kept enabled, and HideGameOverPanel below makes it invisible by
			// disabling every sub-panel and zeroing the backdrop alpha.
			_instance._gameOverCanvas.enabled = true;
			_reviveNoBtn.onClick.AddListener( TransitionToStatsPanel );
			_reviveYesBtn.onClick.AddListener( TryRevive );
			_statsNextBtn.onClick.AddListener( TransitionToGemConversion );
			_queenSoulMultiplyBtn.onClick.AddListener( TryMultiplyPurifyingPower );
			_queenSoulPurifyBtn.onClick.AddListener( PurifyQueenSoul );
			_queenSoulNextBtn.onClick.AddListener( TransitionToActionPanel );
			// GemShop here is this class's private method of the same name, not the _gemShop
			// field.
			_gemShopBtn.onClick.AddListener( GemShop );
			_restartBtn.onClick.AddListener( Restart );
			_exitToMenuBtn.onClick.AddListener( ExitToMainMenu );

			// The queen soul camera stays off until a render texture exists for it in
			// AnimateGemConversion.
			_queenSoulCamera.enabled = false;

			HideGameOverPanel();

			// Both button-check methods listen to the same loaded event, and both close handlers
			// listen to the same closed event, so any ad close sets both wait flags. Which
			// coroutine acts depends on which reward event fires.
			GoogleAdsManager.OnRewardBasedVideoLoaded += CheckReviveBtnInteractability;
			GoogleAdsManager.OnRewardedRevive += Revive;
			GoogleAdsManager.OnRewardBasedVideoClosed += OnReviveVideoAdClosed;

			GoogleAdsManager.OnRewardBasedVideoLoaded += CheckMultiPurifyBtnInteractability;
			GoogleAdsManager.OnRewardedMultiPurify += MultiplyPurifyingPower;
			GoogleAdsManager.OnRewardBasedVideoClosed += OnMultiPurifyVideoAdClosed;

			// Sets the initial enabled state and dimming of both ad buttons from whether an ad is
			// already loaded.
			CheckReviveBtnInteractability();
			CheckMultiPurifyBtnInteractability();

			// The click sound listeners are added after the action listeners, so on each press the
			// action is invoked before the sound.
			_reviveNoBtn.onClick.AddListener( AudioManager.PlayBtnClick );
			_reviveYesBtn.onClick.AddListener( AudioManager.PlayBtnClick );
			_statsNextBtn.onClick.AddListener( AudioManager.PlayBtnClick );
			_gemShopBtn.onClick.AddListener( AudioManager.PlayBtnClick );
			_restartBtn.onClick.AddListener( AudioManager.PlayBtnClick );
			_exitToMenuBtn.onClick.AddListener( AudioManager.PlayBtnClick );
			_queenSoulMultiplyBtn.onClick.AddListener( AudioManager.PlayBtnClick );
			_queenSoulPurifyBtn.onClick.AddListener( AudioManager.PlayBtnClick );
			_queenSoulNextBtn.onClick.AddListener( AudioManager.PlayBtnClick );
		}
		else if( _instance != this )
		{
			// Any later copy removes itself, leaving the static _instance pointing at the first
			// one.
			Destroy( gameObject );
		}
	}

	void Start()
	{
		// Started once here. Tier changes later only scale and move this orb, so its effect keeps
		// running between visits.
		_queenSoulEvilPurpleOrb.SetVisible( true );
		_queenSoulEvilPurpleOrb.StartParticleEffect();
	}

	/// <summary>
	/// Clears the static reference only when the registered instance goes away, so destroying a
	/// rejected duplicate leaves the live one in place.
	/// </summary>
	void OnDestroy()
	{
		if( _instance == this )
		{
			_instance = null;
		}
	}

	#endregion

	// ============================================================
	//	Interface Methods
	// ============================================================
	#region Interface Methods

	public static void HideGameOverPanel()
	{
		// Color is a struct, so it is copied, changed and written back.
		Color blackBGcol = _instance._blackBG.color;
		blackBGcol.a = 0.0f;
		_instance._blackBG.color = blackBGcol;

		// Disabling each Canvas stops it rendering, and the zero alpha and non-interactable groups
		// make sure a later enable starts hidden until its fade-in runs.
		_instance._revivePanel.enabled = false;
		_instance._statsPanel.enabled = false;
		_instance._gemConversionPanel.enabled = false;
		_instance._queenSoulPanel.enabled = false;
		_instance._actionPanel.enabled = false;

		_instance._reviveCanvasGrp.alpha = 0.0f;
		_instance._reviveCanvasGrp.interactable = false;

		_instance._statsCanvasGrp.alpha = 0.0f;
		_instance._statsCanvasGrp.interactable = false;

		_instance._gemConversionCanvasGrp.alpha = 0.0f;
		_instance._gemConversionCanvasGrp.interactable = false;

		_instance._queenSoulCanvasGrp.alpha = 0.0f;
		_instance._queenSoulCanvasGrp.interactable = false;

		_instance._actionCanvasGrp.alpha = 0.0f;
		_instance._actionCanvasGrp.interactable = false;

		// Pairs with PresentGameOver, which shows the banner again.
		GoogleAdsManager.SetGameOverBannerVisible( false );
	}

	/// <summary>
	/// Entry point when a run ends. The black backdrop fades in over 1 second, and then either the
	/// revive offer or the stats panel appears.
	/// </summary>
	public static void PresentGameOver()
	{
		GoogleAdsManager.SetGameOverBannerVisible( true );

		// Refreshed here because an ad may have loaded or been used since the last loaded event.
		_instance.CheckReviveBtnInteractability();

		ImageAlphaToAction blackBGFadeIn = new ImageAlphaToAction( _instance._blackBG, 1.0f, 1.0f );

		AudioManager.StopMusic();

		// The chime depends on the current floor: a win sound if its boss is beaten, otherwise a
		// death sound. It is played once the backdrop or the revive panel has faded in.
		Utils.GenericVoidDelegate playGameOverChime = () =>
		{
			if( _instance._dungeon.CurrentFloor.CheckBossDefeated )
			{
				AudioManager.PlayGameOverWin();
			}
			else
			{
				AudioManager.PlayGameOverDeath();
			}
		};

		// A revive is offered only when the dungeon allows it and the boss is still alive. A run
		// that ends with the boss beaten always goes straight to the stats panel.
		if( _instance._dungeon.CanRevive && !_instance._dungeon.CurrentFloor.CheckBossDefeated )
		{
			// Placed off to the right and transparent before enabling, so the first rendered frame
			// does not flash it at its resting position.
			_instance._reviveRectTransform.anchoredPosition = INCOMING_ANCHORED_POS;
			_instance._reviveCanvasGrp.alpha = 0.0f;
			_instance._reviveCanvasGrp.interactable = false;
			_instance._revivePanel.enabled = true;

			MoveToAnchoredPosAction reviveMoveIn = new MoveToAnchoredPosAction( _instance._reviveRectTransform, Vector2.zero, 1.0f, Utils.CurveSmoothStep );
			CanvasGroupAlphaToAction reviveFadeIn = new CanvasGroupAlphaToAction( _instance._reviveCanvasGrp, 1.0f, 1.0f );
			reviveFadeIn.OnActionFinish += () =>
			{
				_instance._reviveCanvasGrp.interactable = true;
				playGameOverChime();
			};

			// The backdrop fade and the revive slide and fade are handed to ActionHandler
			// together, each lasting 1 second.
			ActionHandler.RunAction( blackBGFadeIn, reviveMoveIn, reviveFadeIn );
		}
		else
		{
			// This branch waits 1 second before the backdrop fade. When that fade starts, it also
			// starts the stats transition, and the chime plays when the fade finishes.
			ActionAfterDelay blackBGDo = new ActionAfterDelay( blackBGFadeIn, 1.0f );
			// At this point the revive panel is still disabled, so TransitionToStatsPanel picks
			// its slower 1-second timing.
			blackBGFadeIn.OnActionStart += _instance.TransitionToStatsPanel;
			blackBGFadeIn.OnActionFinish += playGameOverChime;
			ActionHandler.RunAction( blackBGDo );
		}
	}
	
	#endregion

	// ============================================================
	//	Revive Panel Methods
	// ============================================================
	#region Revive Panel Methods

	void CheckReviveBtnInteractability()
	{
		// Used at startup, on every ad-loaded event, at game over and after a failed TryRevive. A
		// missing ad disables the Yes button and halves its image alpha, and a loaded ad restores
		// both.
		if( GoogleAdsManager.IsRewardedVidLoaded )
		{
			_reviveYesBtn.interactable = true;
			Color btnColor = _reviveYesBtnImage.color;
			btnColor.a = 1.0f;
			_reviveYesBtnImage.color = btnColor;
		}
		else
		{
			_reviveYesBtn.interactable = false;
			Color btnColor = _reviveYesBtnImage.color;
			btnColor.a = 0.5f;
			_reviveYesBtnImage.color = btnColor;
		}
	}

	void TryRevive()
	{
		// The loaded flag is checked again because it may have changed since the button was last
		// refreshed.
		if( GoogleAdsManager.IsRewardedVidLoaded )
		{
			GoogleAdsManager.ShowRewardedVideoAd( GoogleAdsManager.eVidRewardType.Revive );
		}
		else
		{
			CheckReviveBtnInteractability();
			Debug.LogWarning( "TRYING TO SHOW REWARDED VIDEO AD BEFORE LOADED!" );
		}
	}

	/// <summary>
	/// Subscribed to every rewarded-ad close, so this also fires after the purify-doubling ad.
	/// </summary>
	void OnReviveVideoAdClosed()
	{
		_reviveVideoAdClosed = true;
	}

	/// <summary>
	/// Runs on the revive reward event. The flag is reset here so the coroutine waits for the close
	/// event that follows this reward.
	/// </summary>
	void Revive()
	{
		_reviveVideoAdClosed = false;
		StartCoroutine( ReviveCoroutine() );
	}

	/// <summary>
	/// Resumes play only after the ad is closed, then hides every game-over panel and the banner.
	/// </summary>
	System.Collections.IEnumerator ReviveCoroutine()
	{
		while( !_reviveVideoAdClosed )
		{
			yield return null;
		}

		_dungeon.Revive();
		HideGameOverPanel();
	}

	/// <summary>
	/// Reached from the revive No button, or from the backdrop fade start when no revive was
	/// offered. The revive panel is animated out in both cases; when it was never shown, that fade
	/// and slide are not visible.
	/// </summary>
	void TransitionToStatsPanel()
	{
		bool hadQuickTransition = _revivePanel.enabled;
		// If the revive panel is showing, the player is already looking at the game-over screen,
		// so the swap takes 0.4 seconds. From the backdrop path the panel slides in over the same
		// 1 second as the backdrop fade.
		float transitionTime = hadQuickTransition ? 0.4f : 1.0f;

		_reviveCanvasGrp.interactable = false;
		MoveToAnchoredPosAction reviveMoveOut = new MoveToAnchoredPosAction( _reviveRectTransform, OUTGOING_ANCHORED_POS, transitionTime, Utils.CurveSmoothStep );
		CanvasGroupAlphaToAction reviveFadeOut = new CanvasGroupAlphaToAction( _reviveCanvasGrp, 0.0f, transitionTime );

		// The cleared header is used only for a beaten boss outside endless mode. Endless runs
		// always read GAME OVER.
		if( _dungeon.CurrentFloor.CheckBossDefeated && !_dungeon.IsEndlessMode )
		{
			_headerText.text = "CHESSGEON\nCLEARED";
		}
		else
		{
			_headerText.text =  "GAME\nOVER";
		}
		_floorText.text = "FLOOR: " + _dungeon.FloorNum;
		_maxComboText.text = "MAX COMBO: " + _dungeon.MaxCombo;
		_scoreText.text = ChessgeonUtils.FormatScoreString( _dungeon.Score );
		// The high-score row is shown only in endless mode, but its text is filled either way.
		_statsHighscorePanel.SetActive( _dungeon.IsEndlessMode );
		// Unity returns 0 for a missing key, so the text reads 0 before any high score has been
		// stored.
		_highscoreFloorText.text = PlayerPrefs.GetInt( "HIGHSCORE_FLOOR" ).ToString();
		
		_statsRectTransform.anchoredPosition = INCOMING_ANCHORED_POS;
		_statsCanvasGrp.alpha = 0.0f;
		_statsCanvasGrp.interactable = false;
		_statsPanel.enabled = true;

		MoveToAnchoredPosAction statsMoveIn = new MoveToAnchoredPosAction( _statsRectTransform, Vector2.zero, transitionTime, Utils.CurveSmoothStep );
		CanvasGroupAlphaToAction statsFadeIn = new CanvasGroupAlphaToAction( _statsCanvasGrp, 1.0f, transitionTime );
		statsFadeIn.OnActionFinish += () =>
		{
			_statsCanvasGrp.interactable = true;
			// The in-game health bar is hidden only once the stats are fully visible, and it stays
			// on screen behind the fade.
			DungeonDisplay.HideHealthBar();
		};

		// The four moves and fades run at the same time inside a single-step sequence.
		ActionHandler.RunAction(
			new ActionSequence
			(
				new ActionParallel
				(
					reviveMoveOut, reviveFadeOut, statsMoveIn, statsFadeIn
				)
			)
		);
	}

	/// <summary>
	/// Bound to the stats Next button. It swaps the stats panel for the gem panel in 0.4 seconds
	/// and then starts the count-up coroutine.
	/// </summary>
	void TransitionToGemConversion()
	{
		_statsCanvasGrp.interactable = false;
		MoveToAnchoredPosAction statsMoveOut = new MoveToAnchoredPosAction( _statsRectTransform, OUTGOING_ANCHORED_POS, 0.4f, Utils.CurveSmoothStep );
		CanvasGroupAlphaToAction statsFadeOut = new CanvasGroupAlphaToAction( _statsCanvasGrp, 0.0f, 0.4f );

		_gemConversionRectTransform.anchoredPosition = INCOMING_ANCHORED_POS;
		// Until the count-up begins, the panel shows the full score and zero gems.
		_gemConversionScoreText.text = ChessgeonUtils.FormatScoreString( _dungeon.Score );
		_gemConversionGemText.text = ChessgeonUtils.FormatGemString( 0 );
		_gemConversionCanvasGrp.alpha = 0.0f;
		_gemConversionPanel.enabled = true;

		MoveToAnchoredPosAction gemConversionMoveIn = new MoveToAnchoredPosAction( _gemConversionRectTransform, Vector2.zero, 0.4f, Utils.CurveSmoothStep );
		CanvasGroupAlphaToAction gemConversionFadeIn = new CanvasGroupAlphaToAction( _gemConversionCanvasGrp, 1.0f, 0.4f );

		// Cleared so the multiplier from an earlier run does not show while the panel slides in.
		_gemConversionMultiplierText.text = string.Empty;
		ActionParallel animateGemConversionPanel = new ActionParallel( statsMoveOut, statsFadeOut, gemConversionMoveIn, gemConversionFadeIn );
		animateGemConversionPanel.OnActionFinish += () =>
		{
			StartCoroutine( AnimateGemConversion() );
		};

		ActionHandler.RunAction( animateGemConversionPanel );
	}

	/// <summary>
	/// Counts the score down to zero while the gem count rises to the gems earned, over 2 seconds,
	/// then moves to the queen soul or final panel. For example, a score of 1000 and 50 gems earned
	/// show 500 and 25 at t = 0.5, since both are linear and truncated to int.
	/// </summary>
	System.Collections.IEnumerator AnimateGemConversion()
	{
		float timer = 0.0f;
		Vector2 arrowOriginAnchor = _gemConversionArrowRectTransform.anchoredPosition;
		// Called once, before anything is shown. Its return value is the gem count that the
		// animation counts up to.
		int gemsEarned = GameData.SavedPlayerData.AwardGems( _dungeon.Score, _dungeon.GemMultiplier );

		int startingScore = _dungeon.Score;
		int startingGem = 0;
		int targetScore = 0;
		int targetGem = gemsEarned;
		int curScore = startingScore;
		int curGem = startingGem;
		float t = 0.0f;

		_gemConversionScoreText.text = ChessgeonUtils.FormatScoreString( curScore );
		// The multiplier is shown only above 1, as text like "x2".
		if( _dungeon.GemMultiplier > 1 )
		{
			_gemConversionMultiplierText.text = "x" + _dungeon.GemMultiplier;
		}
		else
		{
			_gemConversionMultiplierText.text = string.Empty;
		}
		_gemConversionGemText.text = ChessgeonUtils.FormatGemString( curGem );

		// A score of 0 skips the 2-second count-up, but the 1.5-second pause and the following
		// transitions still run.
		if( targetScore != startingScore )
		{
			//Start Animation Delay
			yield return new WaitForSeconds( 0.5f );

			//Animate Score to Gem Conversion
			Vector2 newArrowAnchor = arrowOriginAnchor;
			float sfxTimer = 0.0f;
			while( timer < 2.0f )
			{
				// With a 60 fps frame time of about 0.0167 s, the loop runs about 120 frames. t is
				// computed before the timer is advanced, so the last frame's t is below 1.
				t = timer / 2.0f;
				curScore = (int) Mathf.Lerp( startingScore, targetScore, t );
				curGem = (int) Mathf.Lerp( startingGem, targetGem, t );

				_gemConversionScoreText.text = ChessgeonUtils.FormatScoreString( curScore );
				_gemConversionGemText.text = ChessgeonUtils.FormatGemString( curGem );

				newArrowAnchor.y = arrowOriginAnchor.y + (_gemConversionArrowAnimCurveY.Evaluate( t ) * 20.0f);
				newArrowAnchor.x = arrowOriginAnchor.x + (Random.Range( -10.0f, 10.0f ) * _gemConversionArrowAnimCurveX.Evaluate( t ));
				_gemConversionArrowRectTransform.anchoredPosition = newArrowAnchor;

				timer += Time.deltaTime;
				// The convert sound plays when sfxTimer reaches zero, then the timer is pushed
				// forward 0.038 s. This spaces the sound at about 26 plays per second, and at most
				// once per frame.
				if( sfxTimer <= 0.0f )
				{
					AudioManager.PlayGemConvert();
					sfxTimer += 0.038f;
				}
				sfxTimer -= Time.deltaTime; 

				yield return null;
			}

			//Ensure Values & Anchor
			_gemConversionScoreText.text = ChessgeonUtils.FormatScoreString( targetScore );
			// The loop exits with t below 1, so the exact final values are written here and the
			// arrow is put back at its origin.
			_gemConversionGemText.text = ChessgeonUtils.FormatGemString( targetGem );
			_gemConversionArrowRectTransform.anchoredPosition = arrowOriginAnchor;
		}
		
		//End Animation Delay
		yield return new WaitForSeconds( 1.5f );

		//Transition to Next Screen
		MoveToAnchoredPosAction moveOutGemConversionPanel = new MoveToAnchoredPosAction( _gemConversionRectTransform, OUTGOING_ANCHORED_POS, 0.4f, Utils.CurveSmoothStep );
		CanvasGroupAlphaToAction fadeOutGemConversionPanel = new CanvasGroupAlphaToAction( _gemConversionCanvasGrp, 0.0f, 0.4f );
		// The gem panel is animated out without waiting, and the next panel is animated in at the
		// same time below.
		ActionHandler.RunAction( moveOutGemConversionPanel, fadeOutGemConversionPanel );

		// The purification step runs only when the boss is beaten and the saved tier is still
		// below the maximum. Otherwise the flow jumps straight to the final panel.
		if( _dungeon.CurrentFloor.CheckBossDefeated && GameData.SavedPlayerData.PurificationTier < PlayerData.MAX_PURIFICATION_TIER )
		{
			CheckMultiPurifyBtnInteractability();

			// The proceed and endless sub-groups start hidden, off to the right and not
			// raycast-blocking. Only the purify sub-group starts centred and usable.
			_queenSoulProceedCanvasGrp.alpha = 0.0f;
			_queenSoulProceedCanvasGrp.interactable = false;
			_queenSoulProceedCanvasGrp.blocksRaycasts = false;
			_queenSoulProceedRectTransform.anchoredPosition = INCOMING_ANCHORED_POS;

			_queenSoulPurifyCanvasGrp.alpha = 1.0f;
			_queenSoulPurifyCanvasGrp.interactable = true;
			_queenSoulPurifyCanvasGrp.blocksRaycasts = true;
			_queenSoulPurifyRectTransform.anchoredPosition = Vector2.zero;
			// Re-arms the doubling button for this visit, subject to an ad being loaded.
			TrySetMultiPurifyBtnInteractable( true );
			_queenSoulPurifyBtn.interactable = true;

			_queenSoulEndlessCanvasGrp.alpha = 0.0f;
			_queenSoulEndlessCanvasGrp.interactable = false;
			_queenSoulEndlessCanvasGrp.blocksRaycasts = false;
			_queenSoulEndlessRectTransform.anchoredPosition = INCOMING_ANCHORED_POS;
			// Clears any dismiss listener added by an earlier visit, so the endless panel handler
			// is not stacked across visits.
			_queenSoulEndlessDimissBtn.onClick.RemoveAllListeners();

			// A new render texture matching the raw image's size is made for each visit. It is
			// released and destroyed after the panel fades out in TransitionToActionPanel.
			_queenSoulRenTex = new RenderTexture(
				(int) _queenSoulRawImage.rectTransform.sizeDelta.x,
				(int) _queenSoulRawImage.rectTransform.sizeDelta.y,
				16,
				RenderTextureFormat.ARGB32 );
			// Two-sample antialiasing on a 16-bit depth ARGB32 target, sized from the raw image's
			// sizeDelta in UI units.
			_queenSoulRenTex.antiAliasing = 2;
			_queenSoulRenTex.name = "RENTEX_QUEEN_SOUL";
			_queenSoulRenTex.Create();

			_queenSoulCamera.enabled = true;
			_queenSoulCamera.targetTexture = _queenSoulRenTex;
			_queenSoulRawImage.texture = _queenSoulRenTex;

			// The orb, bar and power text show the saved progress before any purification is
			// applied.
			SetQueenSoulPurificationTier( GameData.SavedPlayerData.PurificationTier );
			SetPurifyingFill( GameData.SavedPlayerData.PurificationFill );
			SetPurifyingPower( _dungeon.MaxCombo );

			_queenSoulRectTransform.anchoredPosition = INCOMING_ANCHORED_POS + QUEEN_SOUL_Y_OFFSET;
			_queenSoulCanvasGrp.alpha = 0.0f;
			_queenSoulCanvasGrp.interactable = false;
			_queenSoulPanel.enabled = true;

			// Slides from (400, 150) to (0, 150) in 0.4 seconds.
			MoveToAnchoredPosAction moveInQueenSoulPanel = new MoveToAnchoredPosAction( _instance._queenSoulRectTransform, Vector2.zero + QUEEN_SOUL_Y_OFFSET, 0.4f, Utils.CurveSmoothStep );
			CanvasGroupAlphaToAction fadeInQueenSoulPanel = new CanvasGroupAlphaToAction( _queenSoulCanvasGrp, 1.0f, 0.4f );
			fadeInQueenSoulPanel.OnActionFinish += () =>
			{
				_queenSoulCanvasGrp.interactable = true;
			};
			ActionHandler.RunAction( moveInQueenSoulPanel, fadeInQueenSoulPanel );
			// Called after the camera is enabled and targeted at the new texture.
			_queenSoulCamera.GetComponent<ViewportHandler>().ComputeResolution();
		}
		else
		{
			// Without the purification step, the final panel is shown directly. Its queen soul
			// slide-out then moves a panel that is already disabled.
			TransitionToActionPanel();
		}
	}

	#endregion

	// ============================================================
	//	Queen Soul Panel Methods
	// ============================================================
	#region Queen Soul Panel Methods

	void SetPurifyingPower( int inPurifyingPower )
	{
		// Caches the value that PurifyQueenSoul and the doubling step read. The label always
		// credits max combo, even after doubling.
		_purifyingPower = inPurifyingPower;
		_purifyingPowerText.text = "PURIFYING POWER: x" + inPurifyingPower + "\n(MAX COMBO)";
	}

	void SetPurifyingFill( float inFill )
	{
		// Fill is inverted for the mask: a saved fill of 0.3 gives a mask fillAmount of 0.7.
		_purificationBarFillMask.fillAmount = 1.0f - inFill;
	}

	/// <summary>
	/// Tier 1 shows the orb at full size, tiers 2 and 3 shrink it to 0.6 and 0.4 scale, and tier 4
	/// scales it to zero. Any other tier only logs and leaves the transform as it was.
	/// </summary>
	void SetQueenSoulPurificationTier( int inTier )
	{
		switch( inTier )
		{
		case 1:
			_queenSoulEvilPurpleOrb.transform.localScale = Vector3.one;
			_queenSoulEvilPurpleOrb.transform.localPosition = new Vector3( 0.0f, -0.64f, 2.5f );
			break;
		case 2:
			_queenSoulEvilPurpleOrb.transform.localScale = Vector3.one * 0.6f;
			_queenSoulEvilPurpleOrb.transform.localPosition = new Vector3( 0.0f, -0.32f, 2.5f );
			break;
		case 3:
			_queenSoulEvilPurpleOrb.transform.localScale = Vector3.one * 0.4f;
			_queenSoulEvilPurpleOrb.transform.localPosition = new Vector3( 0.0f, -0.32f, 2.5f );
			break;
		case 4:
			_queenSoulEvilPurpleOrb.transform.localScale = Vector3.zero;
			_queenSoulEvilPurpleOrb.transform.localPosition = new Vector3( 0.0f, 0.0f, 2.5f );
			break;
		default:
			Debug.Log( inTier + " has not been handled." );
			break;
		}
	}

	/// <summary>
	/// Same guard as TryRevive, but requests the MultiPurify reward type so the reward event routes
	/// to MultiplyPurifyingPower.
	/// </summary>
	void TryMultiplyPurifyingPower()
	{
		if( GoogleAdsManager.IsRewardedVidLoaded )
		{
			GoogleAdsManager.ShowRewardedVideoAd( GoogleAdsManager.eVidRewardType.MultiPurify );
		}
		else
		{
			CheckMultiPurifyBtnInteractability();
			Debug.LogWarning( "TRYING TO SHOW REWARDED VIDEO AD BEFORE LOADED!" );
		}
	}

	void OnMultiPurifyVideoAdClosed()
	{
		_multiPurifyVideoAdClosed = true;
	}

	/// <summary>
	/// Disables the doubling button before the wait, so one ad can double the power only once per
	/// visit.
	/// </summary>
	void MultiplyPurifyingPower()
	{
		_multiPurifyVideoAdClosed = false;

		TrySetMultiPurifyBtnInteractable( false );
		StartCoroutine( MultiplyPurifyingPowerCoroutine() );
	}

	/// <summary>
	/// Waits for the ad to close, then doubles the cached power. For example, a max combo of 12
	/// shows x24.
	/// </summary>
	System.Collections.IEnumerator MultiplyPurifyingPowerCoroutine()
	{
		while( !_multiPurifyVideoAdClosed )
		{
			yield return null;
		}

		// Reads the cached power when the ad closes, so a purification already started with the
		// old value is not affected.
		SetPurifyingPower( _purifyingPower * 2 );
	}

	void TrySetMultiPurifyBtnInteractable( bool inInteractable )
	{
		_queenSoulMultiplyBtnShouldBeInteractable = inInteractable;
		CheckMultiPurifyBtnInteractability();
	}

	/// <summary>
	/// The button is usable only when an ad is loaded and the flag allows it. Ad-loaded events call
	/// this too, so the flag is what keeps the button off after doubling.
	/// </summary>
	void CheckMultiPurifyBtnInteractability()
	{
		if( GoogleAdsManager.IsRewardedVidLoaded && _queenSoulMultiplyBtnShouldBeInteractable )
		{
			_queenSoulMultiplyBtn.interactable = true;
			Color btnColor = _queenSoulMultiplyBtnImage.color;
			btnColor.a = 1.0f;
			_queenSoulMultiplyBtnImage.color = btnColor;
		}
		else
		{
			_queenSoulMultiplyBtn.interactable = false;
			Color btnColor = _queenSoulMultiplyBtnImage.color;
			btnColor.a = 0.5f;
			_queenSoulMultiplyBtnImage.color = btnColor;
		}
	}

	void PurifyQueenSoul()
	{
		// Disabled right away so only one purification coroutine runs per visit.
		_queenSoulPurifyBtn.interactable = false;
		StartCoroutine( AnimateQueenSoulPurification() );
	}

	/// <summary>
	/// Applies the cached power to the saved purification, animates the bar over 2 seconds, shows
	/// the endless unlock when the maximum tier is reached, and then swaps the purify controls for
	/// the proceed button.
	/// </summary>
	System.Collections.IEnumerator AnimateQueenSoulPurification()
	{
		float startFillValue = GameData.SavedPlayerData.PurificationFill;
		int startFillTier = GameData.SavedPlayerData.PurificationTier;
		// The save data is changed before the animation, so the start values are read first and
		// the targets after.
		GameData.SavedPlayerData.IncreasePurification( _purifyingPower );
		float targetFillValue = GameData.SavedPlayerData.PurificationFill;
		int targetFillTier = GameData.SavedPlayerData.PurificationTier;
		bool didChangeTier = false;

		float timer = 0.0f;
		AnimationCurve fillAnimCurve = Utils.CurveInverseExponential;
		while( timer < 2.0f )
		{
			timer += Time.deltaTime;
			float t = timer / 2.0f;

			// Same tier, or landing on the maximum tier: one eased sweep from start to target. A
			// tier change below the maximum fills to full in the first second, swaps the orb tier,
			// then eases up from empty to the target in the second second.
			if( startFillTier == targetFillTier || targetFillTier == PlayerData.MAX_PURIFICATION_TIER )
			{
				SetPurifyingFill( Mathf.Lerp( startFillValue, targetFillValue, fillAnimCurve.Evaluate( t ) ) );
			}
			else if( timer < 1.0f )
			{
				SetPurifyingFill( Mathf.Lerp( startFillValue, 1.0f, fillAnimCurve.Evaluate( t * 2.0f ) ) );
			}
			else
			{
				if( !didChangeTier )
				{
					didChangeTier = true;
					SetQueenSoulPurificationTier( targetFillTier );
				}
				// For t from 0.5 to 1, (t - 0.5) * 2 maps the second half of the animation back
				// onto 0 to 1 for the curve.
				SetPurifyingFill( Mathf.Lerp( 0.0f, targetFillValue, fillAnimCurve.Evaluate( (t - 0.5f) * 2.0f ) ) );
			}

			yield return null;
		}
		// Writes the exact target, because the last loop frame may stop short of it.
		SetPurifyingFill( targetFillValue );

		bool canProceedPastEndlessUnlock = false;
		if( targetFillTier == PlayerData.MAX_PURIFICATION_TIER )
		{
			// The maximum tier is shown here rather than in the loop, because that branch never
			// calls SetQueenSoulPurificationTier.
			SetQueenSoulPurificationTier( targetFillTier );

			_queenSoulEndlessCanvasGrp.blocksRaycasts = true;
			CanvasGroupAlphaToAction fadeInEndlessPanel = new CanvasGroupAlphaToAction( _queenSoulEndlessCanvasGrp, 1.0f, 0.4f );
			fadeInEndlessPanel.OnActionFinish += () =>
			{
				_queenSoulEndlessCanvasGrp.interactable = true;
			};

			MoveToAnchoredPosAction moveInEndlessPanel = new MoveToAnchoredPosAction( _queenSoulEndlessRectTransform, Vector2.zero, 0.4f, Utils.CurveSmoothStep );
			ActionHandler.RunAction( fadeInEndlessPanel, moveInEndlessPanel );

			// The dismiss listener writes to the coroutine's local flag through the closure. The
			// coroutine resumes once the endless panel has slid out.
			_queenSoulEndlessDimissBtn.onClick.AddListener( () =>
			{
				_queenSoulEndlessCanvasGrp.interactable = false;
				_queenSoulEndlessCanvasGrp.blocksRaycasts = false;
				CanvasGroupAlphaToAction fadeOutEndlessPanel = new CanvasGroupAlphaToAction( _queenSoulEndlessCanvasGrp, 0.0f, 0.4f );

				MoveToAnchoredPosAction moveOutEndlessPanel = new MoveToAnchoredPosAction( _queenSoulEndlessRectTransform, OUTGOING_ANCHORED_POS, 0.4f, Utils.CurveSmoothStep );
				moveOutEndlessPanel.OnActionFinish += () =>
				{
					canProceedPastEndlessUnlock = true;
				};
				ActionHandler.RunAction( fadeOutEndlessPanel, moveOutEndlessPanel );
			} );
		}
		else
		{
			canProceedPastEndlessUnlock = true;
		}

		// Polls each frame. Without the maximum tier, the flag is already true and this passes at
		// once.
		while( !canProceedPastEndlessUnlock )
		{
			yield return null;
		}

		_queenSoulPurifyCanvasGrp.interactable = false;
		_queenSoulPurifyCanvasGrp.blocksRaycasts = false;
		CanvasGroupAlphaToAction fadeOutPurification = new CanvasGroupAlphaToAction( _queenSoulPurifyCanvasGrp, 0.0f, 0.4f );
		MoveToAnchoredPosAction moveOutPurification = new MoveToAnchoredPosAction( _queenSoulPurifyRectTransform, OUTGOING_ANCHORED_POS, 0.4f, Utils.CurveSmoothStep );

		CanvasGroupAlphaToAction fadeInProceed = new CanvasGroupAlphaToAction( _queenSoulProceedCanvasGrp, 1.0f, 0.4f );
		MoveToAnchoredPosAction moveInProceed = new MoveToAnchoredPosAction( _queenSoulProceedRectTransform, Vector2.zero, 0.4f, Utils.CurveSmoothStep );
		// The proceed button becomes usable only after its slide-in ends, and the purify controls
		// stop blocking input as soon as they start leaving.
		moveInProceed.OnActionFinish += () =>
		{
			_queenSoulProceedCanvasGrp.interactable = true;
			_queenSoulProceedCanvasGrp.blocksRaycasts = true;
		};

		ActionHandler.RunAction( fadeOutPurification, moveOutPurification, fadeInProceed, moveInProceed );
	}

	#endregion

	// ============================================================
	//	Action Panel Methods
	// ============================================================
	#region Action Panel Methods

	void TransitionToActionPanel()
	{
		// Player data is saved and the previous run's data deleted before the final buttons
		// appear, so restart, shop or menu all see the updated saves.
		GameData.SavePlayerData();
		GameData.DeletePreviousRunData();

		_queenSoulCanvasGrp.interactable = false;
		MoveToAnchoredPosAction queenSoulMoveOut = new MoveToAnchoredPosAction( _queenSoulRectTransform, OUTGOING_ANCHORED_POS + QUEEN_SOUL_Y_OFFSET, 0.4f, Utils.CurveSmoothStep );
		CanvasGroupAlphaToAction queenSoulFadeOut = new CanvasGroupAlphaToAction( _queenSoulCanvasGrp, 0.0f, 0.4f );
		// The texture is released and destroyed only after the fade, so the panel is not blank
		// while fading. It is checked again inside because the callback runs later. It is null
		// when the purification screen was skipped.
		if( _queenSoulRenTex != null && _queenSoulRenTex.IsCreated() )
		{
			// The camera is stopped and the raw image cleared before the texture is freed. A
			// destroyed Unity object compares equal to null, so a later visit without a new
			// texture skips this.
			queenSoulFadeOut.OnActionFinish += () =>
			{
				_queenSoulCamera.enabled = false;
				_queenSoulRawImage.texture = null;
				if( _queenSoulRenTex != null && _queenSoulRenTex.IsCreated() )
				{
					_queenSoulRenTex.Release();
					Destroy( _queenSoulRenTex );
				}
			};
		}

		// Same entry pattern as the other panels: off to the right, transparent, enabled, then
		// slid and faded in over 0.4 seconds.
		_actionRectTransform.anchoredPosition = INCOMING_ANCHORED_POS;
		_actionCanvasGrp.alpha = 0.0f;
		_actionCanvasGrp.interactable = false;
		_actionPanel.enabled = true;

		MoveToAnchoredPosAction actionMoveIn = new MoveToAnchoredPosAction( _actionRectTransform, Vector2.zero, 0.4f, Utils.CurveSmoothStep );
		CanvasGroupAlphaToAction actionFadeIn = new CanvasGroupAlphaToAction( _actionCanvasGrp, 1.0f, 0.4f );
		actionFadeIn.OnActionFinish += () =>
		{
			_actionCanvasGrp.interactable = true;
		};

		ActionHandler.RunAction( queenSoulMoveOut, queenSoulFadeOut, actionMoveIn, actionFadeIn );
	}

	void GemShop()
	{
		// The game-over panels are left as they are while the shop opens over them, and the menu
		// music starts here.
		_gemShop.OpenGemShop( true );
		AudioManager.PlayMenuMusic();
	}

	void Restart()
	{
		// Both exits hide every panel and the banner first, then hand control to the menu canvas.
		// Restart passes whether endless mode is unlocked.
		HideGameOverPanel();
		_menu.QuickRestart( GameData.SavedPlayerData.IsEndlessModeUnlocked );
	}

	void ExitToMainMenu()
	{
		HideGameOverPanel();
		_menu.ReturnToMainMenu();
	}

	#endregion
}
