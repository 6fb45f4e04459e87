/*
 * Shows a save indicator that stays opaque for one second, then fades over one second and disables
 * its canvas. Awake registers one instance; PopInSaveIcon restarts the sequence through it, and
 * Update runs the delay timer before the fade timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveIcon : MonoBehaviour
{
	static SaveIcon _instance = null;

	[SerializeField] private Canvas _saveCanvas;
	[SerializeField] private Image _saveIcon;

	const float SAVE_ICON_DELAY = 1f;
	const float SAVE_ICON_FADE_DURATION = 1f;

	float _saveIconDelayTimer;
	float _saveIconFadeTimer;

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			HideSaveIcon();
		}
		else if (_instance != this)
			Destroy(gameObject);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	void Update()
	{
		if (_saveCanvas.enabled)
		{
			if (_saveIconDelayTimer <= 0)
			{
				if (_saveIconFadeTimer <= 0)
				{
					HideSaveIcon();
					return;
				}

				// Alpha tracks remaining fade time, e.g. 0.5 s left gives alpha 0.5.
				_saveIcon.color = new Color(1, 1, 1, _saveIconFadeTimer / SAVE_ICON_FADE_DURATION);
				_saveIconFadeTimer -= Time.deltaTime;
				return;
			}

			_saveIconDelayTimer -= Time.deltaTime;
		}
	}

	void HideSaveIcon()
	{
		_saveIcon.color = new Color(1, 1, 1, 0);
		_saveCanvas.enabled = false;
	}

	void ShowSaveIcon()
	{
		_saveIcon.color = new Color(1, 1, 1, 1);
		_saveCanvas.enabled = true;
		_saveIconDelayTimer = SAVE_ICON_DELAY;
		_saveIconFadeTimer = SAVE_ICON_FADE_DURATION;
	}

	public static void PopInSaveIcon()
	{
		// Needs a SaveIcon to have awoken first, since _instance starts null.
		_instance.ShowSaveIcon();
	}
}
