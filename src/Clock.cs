/*
 * Turns two sprite hands to angles proportional to the given minutes and seconds.
 */
using UnityEngine;

public class Clock : MonoBehaviour
{
	public SpriteRenderer smallHand;
	public SpriteRenderer bigHand;

	public int secondDivisions = 60;
	public int minuteDivisions = 6;

	public bool reverse = false;

	public void SetTime(float minutes, float seconds)
	{
		float secondRot = seconds / secondDivisions * 360;
		float minuteRot = minutes / minuteDivisions * 360;
		
		// Positive z rotation turns counterclockwise, so subtracting from 360 makes the hands turn
		// clockwise. For example, 15 of 60 seconds gives 90°, which is stored as 270.
		if (!reverse)
		{
			secondRot = 360 - secondRot;
			minuteRot = 360 - minuteRot;
		}

		smallHand.transform.localEulerAngles = new Vector3(0, 0, minuteRot);
		bigHand.transform.localEulerAngles = new Vector3(0, 0, secondRot);
	}
}
