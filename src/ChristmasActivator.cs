/*
 * Shows the holiday objects and hides the normal ones when today falls inside a December window of
 * the current year, or when isChristmas is set, and does the reverse otherwise. christmasEvent is
 * raised only in the holiday case.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


public class ChristmasActivator : MonoBehaviour
{
	[Range(1, 31)]
	public int christmasDayBegin = 14;
	[Range(1, 31)]
	public int christmasDayEnd = 31;
	public Transform[] christmasObjects;
	public Transform[] normalObjects;

	public bool isChristmas;

	public UnityEngine.Events.UnityEvent christmasEvent;

	void Start()
	{
		int currentYear = DateTime.Today.Year;
		DateTime christmasBegin = new DateTime(currentYear, 12, christmasDayBegin);
		DateTime christmasEnd = new DateTime(currentYear, 12, christmasDayEnd);

		// Both comparisons are strict, so the begin and end days themselves fall outside the
		// window.
		if ((DateTime.Today > christmasBegin && DateTime.Today < christmasEnd) || isChristmas)
		{
			foreach (Transform objects in christmasObjects)
			{
				objects.gameObject.SetActive(true);
			}

			foreach (Transform objects in normalObjects)
			{
				objects.gameObject.SetActive(false);
			}

			christmasEvent.Invoke();
		}
		else
		{
			foreach (Transform objects in christmasObjects)
			{
				objects.gameObject.SetActive(false);
			}

			foreach (Transform objects in normalObjects)
			{
				objects.gameObject.SetActive(true);
			}
		}
	}
}
