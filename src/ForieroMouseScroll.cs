/*
 * Turns mouse-wheel input into a smoothed value between min and max and reports each change to
 * target through an OnScroll message.
 */
using UnityEngine;

public class ForieroMouseScroll : MonoBehaviour {

	public float sensitivityDistance = -7.5f;
	public float distance = 0;
	public float damping = 2.5f;
	public float min = 0;
	public float max = 1.0f;
	public float currentPos = 0;
	public float dampingPos = 0;
	float lastCurrentPos = 0;

	public GameObject target;

	void Update()
	{
		// The default sensitivity is negative, so scrolling up raises the value: an axis of 0.1
		// adds 0.75 before clamping.
		dampingPos -= Input.GetAxis("Mouse ScrollWheel") * sensitivityDistance;
		dampingPos = Mathf.Clamp(dampingPos, min, max);
		// currentPos moves toward dampingPos by damping times frame time of the way each frame.
		currentPos = Mathf.Lerp(currentPos, dampingPos, Time.deltaTime * damping);
		currentPos = Mathf.Clamp(currentPos, min, max);

		if (target && lastCurrentPos != currentPos)
		{
			target.SendMessage("OnScroll", currentPos);
		}
		
		lastCurrentPos = currentPos;
	}
}
