/*
 * Lets a user pick, drag and nudge scene objects with the mouse and keyboard under an orthographic
 * main camera, and shows the picked object's pixel positions in a small window. State lives in
 * static fields, so all instances share one picked object and one set of key flags. Each OnGUI
 * call first updates the held-arrow flags and applies Alt+arrow nudges. It then handles mouse
 * press and release, drags on any other event, and finally draws the window.
 */
using System;

using UnityEngine;

using WelraNo.Extensions;

[ExecuteInEditMode()]
public class ForieroEditorHelper : MonoBehaviour
{
	public static Vector2 snapPosition = Vector2.zero;
	public static Transform pickedObject = null;
	public static Space space = Space.World;
	public static bool mouseDown = false;
	public static bool controlDown = false;
	public static bool keyUp = false;
	public static bool keyDown = false;
	public static Vector2 mouseOffset = Vector3.zero;
	public static Event e;
	Rect rctWindow = new Rect(0, 0, 500, 50);
	
	void Awake()
	{
		// Removes only this component, not its GameObject.
		Destroy(this);
	}

	void OnGUI()
	{
		if (!Camera.main) return;
		if (!Camera.main.orthographic) return;

		e = Event.current;
		
		if (e.isKey)
		{
			if (e.type == EventType.KeyDown && e.keyCode == KeyCode.UpArrow) keyUp = true;
			if (e.type == EventType.KeyUp && e.keyCode == KeyCode.UpArrow) keyUp = false;
			if (e.type == EventType.KeyDown && e.keyCode == KeyCode.DownArrow) keyDown = true;
			if (e.type == EventType.KeyUp && e.keyCode == KeyCode.DownArrow) keyDown = false;
		}
		
		// Alt with an arrow shifts the picked object by one unit in its world pixel position per
		// key press, then CorrectPixelPosition is applied.
		if (e.alt && e.isKey && pickedObject && e.type == EventType.KeyDown)
		{
			Vector3 pp = Vector3.zero;

			switch(e.keyCode)
			{
			case KeyCode.LeftArrow:
				pp = pickedObject.GetPixelPosition(Space.World);
				pp += Vector3.left;
				pickedObject.SetPixelPosition(pp.ToVector2(), pp.z, Space.World);
				break;
			case KeyCode.RightArrow:
				pp = pickedObject.GetPixelPosition(Space.World);
				pp += Vector3.right;
				pickedObject.SetPixelPosition(pp.ToVector2(), pp.z, Space.World);
				break;
			case KeyCode.UpArrow:
				pp = pickedObject.GetPixelPosition(Space.World);
				pp += Vector3.up;
				pickedObject.SetPixelPosition(pp.ToVector2(), pp.z, Space.World);
				break;
			case KeyCode.DownArrow:
				pp = pickedObject.GetPixelPosition(Space.World);
				pp += Vector3.down;
				pickedObject.SetPixelPosition(pp.ToVector2(), pp.z, Space.World);
				break;
			}

			pickedObject.CorrectPixelPosition();
		}
			
		if (e.isMouse)
		{
			if (e.type == EventType.MouseDown)
			{
				mouseDown = true;
				RaycastHit hit;
				// GUI mouse coordinates start at the top, so y is flipped into screen space before
				// casting a ray of up to 100 units.
				if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector2(e.mousePosition.x, Screen.height - e.mousePosition.y)), out hit, 100))
				{
					pickedObject = hit.transform;
					Vector3 objectScreenPos = Camera.main.WorldToScreenPoint(pickedObject.position);
					// The offset keeps the grab point fixed during a drag: clicking at 210,300 on
					// an object whose screen position is 200,290 stores 10,10, so the object does
					// not jump to the cursor.
					mouseOffset = new Vector2(e.mousePosition.x, Screen.height - e.mousePosition.y) - new Vector2(objectScreenPos.x, objectScreenPos.y);
				}
				else
				{
					pickedObject = null;
				}
				
				// Holding Up or Down while clicking steps the picked object one unit along z, and
				// the drag below is skipped while either key is held.
				if (keyUp && pickedObject) pickedObject.position += Vector3.forward;
				if (keyDown && pickedObject) pickedObject.position += Vector3.back;
				return;
			}
			
			if (e.type == EventType.MouseUp)
			{
				mouseDown = false;
				return;
			}
		}

		if (mouseDown && pickedObject && !keyUp && !keyDown)
		{
			float originalZ = pickedObject.position.z;
			Vector3 localPixelPos = Vector3.zero;
			snapPosition = new Vector2(Mathf.RoundToInt(e.mousePosition.x - mouseOffset.x), Mathf.RoundToInt(Screen.height - e.mousePosition.y - mouseOffset.y));
			
			// Without Control the target is rounded with SnapCalculate to a 10 by 10 step; Control
			// gives free placement.
			if (!e.control)
				snapPosition = snapPosition.SnapCalculate(new Vector2(10, 10));

			if (e.alt || e.control)
			{
				// Only Alt or Control moves the object; the depth passed is the camera-to-object
				// distance, and the original z is restored below so dragging never changes the
				// layer.
				pickedObject.position = Camera.main.ScreenToWorldPoint(new Vector3(snapPosition.x, snapPosition.y, Vector3.Distance(Camera.main.transform.position, pickedObject.position)));
				localPixelPos = pickedObject.transform.GetPixelPosition(Space.Self);
			}

			if (!e.control)
			{
				// Alt alone in local space with a parent also snaps the local pixel position to
				// the same 10 by 10 step.
				if (e.alt && space == Space.Self && pickedObject.transform.parent)
				{
					localPixelPos = ((Vector2)localPixelPos).SnapCalculate(new Vector2(10, 10));
					pickedObject.transform.SetPixelPosition(localPixelPos.ToVector2(), localPixelPos.z, Space.Self);
				}
			}

			if (e.alt || e.control)
			{
				pickedObject.position = new Vector3(pickedObject.position.x, pickedObject.position.y, originalZ);
			}

			pickedObject.CorrectPixelPosition();
		}

		rctWindow = GUI.Window(0, rctWindow, DragableWindow, "Selected Object");
	}
		
	void DragableWindow(int id)
	{
		if (pickedObject)
		{
			Vector3 pp = pickedObject.transform.GetPixelPosition(Space.World);
			Vector3 lp = pickedObject.transform.GetPixelPosition(Space.Self);
			
			GUILayout.BeginHorizontal();
			GUILayout.Box("Name : " + pickedObject.name);
			GUILayout.Box("World : " + pp.x.ToInt().ToString() + "x" + pp.y.ToInt().ToString());
			GUILayout.Box("Self : " + lp.x.ToInt().ToString() + "x" + lp.y.ToInt().ToString());
			GUILayout.Box("Layer : " + pickedObject.position.z.ToString());
			GUILayout.EndHorizontal();
		}

		GUI.DragWindow(new Rect(0, 0, Screen.width, Screen.height));
	}
}
