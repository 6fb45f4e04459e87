/*
 * Keeps one live instance whose image can be turned on or off as a pointer hit area, and passes
 * pointer down and up positions from an EventTrigger on through static events. The static enable
 * and disable calls act on that instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FastForwardArea : MonoBehaviour
{
	public delegate void PointerDown(Vector2 inPointerPos);
	public delegate void PointerUp(Vector2 inPointerPos);
	public static event PointerDown OnPointerDown;
	public static event PointerUp OnPointerUp;

	static FastForwardArea _instance = null;
	[SerializeField]
	Image	_targetImage;

	void	Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			// The area starts ignoring touches until EnableFastForward is called.
			DisableFastForward();
		}
		else if (_instance != this)
		{
			Destroy(gameObject);
		}
	}

	void	OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

    //------------------------------------------
    // MonoBehaviour public function
    //------------------------------------------

    public void	EventTriggerOnPointerDown(BaseEventData data)
	{
		if (OnPointerDown != null)
		{
			// The cast expects the trigger to pass PointerEventData.
			OnPointerDown(((PointerEventData)data).position);
		}
	}

    public void EventTriggerOnPointerUp(BaseEventData data)
	{
		if (OnPointerUp != null)
		{
			OnPointerUp(((PointerEventData)data).position);
		}
	}

    //------------------------------------------
    // public entry function
    //------------------------------------------

    public static void	EnableFastForward()
	{
		// With raycastTarget off, pointer events pass through this image.
		_instance._targetImage.raycastTarget = true;
	}

	public static void DisableFastForward()
	{
		_instance._targetImage.raycastTarget = false;
	}
}
