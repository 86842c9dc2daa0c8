/*
 * Relays EasyTouch tap, down and up gestures to a target object while enabled. The tap, down and
 * up flags choose which gestures count, and Call then runs SM.PlayFX and sends methodCall to
 * target with this GameObject as the argument.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class ForieroEasyTouch : MonoBehaviour
{
	public string methodCall = "";
	public bool pickUp = true;
	public string soundName = "Bubble";
	public float volume = 0.3f;
	public GameObject target;
	public bool tap = false;
	public bool down = false;
	public bool up = false;
	
	void OnEnable()
	{
		SubscribeTouchEvents();
	}

	void OnDisable()
	{
		UnsubscribeTouchEvents();
	}

	void OnDestroy()
	{
		// Removing a handler that is no longer attached has no effect, so unsubscribing in both
		// OnDisable and OnDestroy is harmless.
		UnsubscribeTouchEvents();
	}

	void SubscribeTouchEvents()
	{
		EasyTouch.On_SimpleTap += OnTap;
		EasyTouch.On_TouchDown += OnDown;
		EasyTouch.On_TouchUp += OnUp;
	}

	void UnsubscribeTouchEvents()
	{
		EasyTouch.On_SimpleTap -= OnTap;
		EasyTouch.On_TouchDown -= OnDown;
		EasyTouch.On_TouchUp -= OnUp;
	}
	
	void OnTap(Gesture gesture)
	{
		if (tap) Call(gesture);
	}

	void OnDown(Gesture gesture)
	{
		if (down) Call(gesture);
	}

	void OnUp(Gesture gesture)
	{
		if (up) Call(gesture);
	}

	void Call(Gesture gesture)
	{
		if (pickUp)
		{
			// With pickUp set, only gestures whose picked object is this GameObject count;
			// otherwise every enabled gesture does.
			if (gesture.pickedObject == gameObject)
			{
				SM.PlayFX(soundName, volume);
				if (target)
					target.SendMessage(methodCall, gameObject);
			}
		}
		else
		{
			SM.PlayFX(soundName, volume);
			if (target)
				target.SendMessage(methodCall, gameObject);
		}
	}
}
