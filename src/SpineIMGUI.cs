/*
 * Holds inspector settings only, namely a render camera, speed and threshold values, and on/off
 * switches with colours for events and animations.
 */
using WelraNo;
using WelraNo.Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SpineIMGUI : MonoBehaviour
{
	[Tooltip("Render camera")]
	public Camera c;
	public float pixelSpeed = 50f;
	public float destroyTreshold = 150f;
	public bool events = true;
	public Color eventsColor = Color.red;
	public bool animations = true;
	public Color animationsColor = Color.blue;
}
