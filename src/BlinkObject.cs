/*
 * Toggles its GameObject on and off indefinitely at random intervals, starting in a random state.
 * DoONBlink waits a random off time, activates the object and calls DoOFFBlink. DoOFFBlink waits a
 * random on time, deactivates it and calls DoONBlink. The waits are DOTween delayed calls, so they
 * keep running while the object is inactive.
 */
using DG.Tweening;
using UnityEngine;


public class BlinkObject : MonoBehaviour
{
	public float timeONMIN = 1;
	public float timeONMAX = 5;
	
	public float timeOFFMIN = 1;
	public float timeOFFMAX = 5;

	#region VARIABLES

	private Tween tweenerON;
	private Tween tweenerOFF;

	#endregion VARIABLES

	#region MONO_BEHAVIOUR

	private void OnDestroy()
	{
		if(tweenerON != null) tweenerON.Kill();
		if(tweenerOFF != null) tweenerOFF.Kill();
	}

	void Start()
	{
		switch (Random.Range(0, 2))
		{
			case 0:
				gameObject.SetActive(false);
				DoONBlink();
				break;
			case 1:
				gameObject.SetActive(true);
				DoOFFBlink();
				break;
		}
	}

	#endregion MONO_BEHAVIOUR

	#region CORE

	private void DoONBlink()
	{
		tweenerON =  DOVirtual.DelayedCall(RandomOFFTime(), () =>
		{
			gameObject.SetActive(true);
			DoOFFBlink();
		});
	}

	private void DoOFFBlink()
	{
		tweenerOFF = DOVirtual.DelayedCall(RandomONTime(), () =>
		{
			gameObject.SetActive(false);
			DoONBlink();
		});
	}

	private float RandomONTime()
	{
		return Random.Range(timeONMIN, timeONMAX);
	}
	
	private float RandomOFFTime()
	{
		return Random.Range(timeOFFMIN, timeOFFMAX);
	}

	#endregion CORE
}
