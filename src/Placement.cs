/*
 * Places the object once, at Start, a set distance in front of the main camera at a chosen screen
 * anchor, then adds the pixel and world offsets.
 */
using UnityEngine;

public class Placement : MonoBehaviour
{
	public enum PlacementEnum
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	};

	public PlacementEnum placement = PlacementEnum.Middle_Center;
	public Vector2 pixelOffset = Vector2.zero;
	public Vector3 worldOffset = Vector3.zero;
	public float distance = 10;

	void Start ()
	{
		Vector2 p = Vector2.zero;

		// These points count y from the top, so the Lower cases use Screen.height and the Upper
		// cases use 0.
		switch (placement)
		{
		case PlacementEnum.Lower_Center:
			p = new Vector2 (Screen.width / 2f, Screen.height);
			break;

		case PlacementEnum.Lower_Left:
			p = new Vector2 (0, Screen.height);
			break;

		case PlacementEnum.Lower_Right:
			p = new Vector2 (Screen.width, Screen.height);
			break;

		case PlacementEnum.Middle_Center:
			p = new Vector2 (Screen.width / 2f, Screen.height / 2f);
			break;

		case PlacementEnum.Middle_Left:
			p = new Vector2 (0, Screen.height / 2f);
			break;

		case PlacementEnum.Middle_Right:
			p = new Vector2 (Screen.width, Screen.height / 2);
			break;

		case PlacementEnum.Upper_Center:
			p = new Vector2 (Screen.width / 2f, 0);
			break;

		case PlacementEnum.Upper_Left:
			p = new Vector2 (0, 0);
			break;

		case PlacementEnum.Upper_Right:
			p = new Vector2 (Screen.width, 0);
			break;
		}

		// The y value is flipped back to bottom-up and pixelOffset is added after the flip, so a
		// positive y offset moves up the screen. Middle_Center on 1920x1080 sends (960, 540,
		// distance).
		Vector3 v = Camera.main.ScreenToWorldPoint (new Vector3 (p.x + pixelOffset.x, Screen.height - p.y + pixelOffset.y, distance));
		transform.position = v + worldOffset;
	}
}
