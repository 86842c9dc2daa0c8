/*
 * Draws an IMGUI box around the screen-space outline of one or more renderers, and converts world
 * bounds into screen rectangles. Start gathers this object and, when includeChildren is set, every
 * child with a Renderer; OnGUI then merges their bounds and draws the box on each GUI pass. The
 * static methods do the work. They merge bounds with Encapsulate, project the eight corners
 * through Camera.main, flip the result into GUI coordinates and widen it to a minimum width.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoundingBox : MonoBehaviour {

	public string messageTo = "Foriero";
	public string messageFrom = "";
	public int minWidth = 50;
	public float charTime = 0.1f;
	public string soundName = "Click";
	public bool includeChildren = true;
	
	List<GameObject> meshes = new List<GameObject>();

	void Start()
	{
		if (gameObject.GetComponent<Renderer>() != null)
			meshes.Add(gameObject);
		
		if (includeChildren)
		{
			// GetComponentsInChildren also returns this object's own Renderer, so it can be listed
			// twice; encapsulating the same bounds again leaves the merged result unchanged.
			foreach (Renderer rndr in gameObject.GetComponentsInChildren<Renderer>())
			{
				meshes.Add(rndr.gameObject);
			}
		}	
	}

	void Awake()
	{
		GUIStart();
	}

	void OnGUI()
	{
		DrawElementBoxAround(meshes, minWidth, messageFrom);
	}
	
	static bool _guiInitialized;

	public static void GUIStart()
	{

	}
	
	public static void DrawElementBoxAround(GameObject target, int minWidth, string message)
	{
		List<GameObject> _target = new List<GameObject>();
		_target.Add(target);
		DrawElementBoxAround(_target, minWidth, message);
	}
	
	public static void DrawElementBoxAround(List<GameObject> targets, int minWidth, string message)
	{
		if (targets.Count > 0)
		{
			Bounds targetBounds = targets[0].GetComponent<Renderer>().bounds;

			if (targets.Count > 1)
			{
				for (int i = 1; i < targets.Count; i++)
				{
					targetBounds.Encapsulate(targets[i].GetComponent<Renderer>().bounds);
				}
			}
			
			Rect rect = BoundsToRect(targetBounds);
			// Screen space grows upward while GUI space grows downward, so the rectangle is
			// flipped: with Screen.height 600 and a rect at y 100 with height 50, yMax is 150 and
			// y becomes 450.
			rect.y = Screen.height - rect.yMax;
			if (rect.width < minWidth)
			{
				// Widening keeps the box centred: width 30 with minWidth 50 gives delta 20, so x
				// moves left by 10 and width becomes 50.
				float delta = minWidth - rect.width;
				rect.x -= delta * 0.5f;
				rect.width += delta;
			}
			GUI.Box(rect, message);
		}
	}
	
	public static Rect BoundsToRect(List<GameObject> targets, int minWidth)
	{
		if (targets.Count > 0)
		{
			Bounds targetBounds = new Bounds(Vector3.zero, Vector3.zero);
			// Records whether any renderer has been seen yet, so the zero-sized starting bounds at
			// the origin is replaced rather than encapsulated, which would stretch the box to
			// include the origin.
			bool boundStarted = false;

			for (int i = 0; i < targets.Count; i++)
			{
				if (targets[i].GetComponent<Renderer>())
				{
					if (!boundStarted)
					{
						targetBounds = targets[i].GetComponent<Renderer>().bounds;
						boundStarted = true;
					}
					else
						targetBounds.Encapsulate(targets[i].GetComponent<Renderer>().bounds);
				}
			}
			
			Rect rect = BoundsToRect(targetBounds);
			rect.y = Screen.height - rect.yMax;
			if (rect.width < minWidth)
			{
				float delta = minWidth - rect.width;
				rect.x -= delta * 0.5f;
				rect.width += delta;
			}
			return rect;
		}

		// An empty list yields a one-pixel rectangle.
		return new Rect(1,1,1,1);
	}
	
	public static Rect BoundsToRect(Bounds p_bounds)
	{
		// IDENTIFY THE CORNER POSITIONS OF THE BOUNDING BOX...
		var cornerPositions = new Vector3[8];
		
		Vector3 c = p_bounds.min;
		Vector3 C = p_bounds.max;
		
		cornerPositions[0] = new Vector3(c.x, c.y, c.z);
		cornerPositions[1] = new Vector3(c.x, c.y, C.z);
		cornerPositions[2] = new Vector3(c.x, C.y, c.z);
		cornerPositions[3] = new Vector3(c.x, C.y, C.z);
		cornerPositions[4] = new Vector3(C.x, c.y, c.z);
		cornerPositions[5] = new Vector3(C.x, c.y, C.z);
		cornerPositions[6] = new Vector3(C.x, C.y, c.z);
		cornerPositions[7] = new Vector3(C.x, C.y, C.z);
		
		// CONVERT WORLD SPACE TO SCREEN SPACE...
		var screenSpaceRect = new Vector2[8];
		for (int i = 0; i < cornerPositions.Length; i++)
		{
			screenSpaceRect[i] = Camera.main.WorldToScreenPoint(cornerPositions[i]);
		}
		
		// CALCULATE THE EXTREME X & Y VALUES FROM OUR 2D BOX...
		float minX = Mathf.Infinity;
		float minY = Mathf.Infinity;
		float maxX = Mathf.NegativeInfinity;
		float maxY = Mathf.NegativeInfinity;
		
		foreach (Vector2 point in screenSpaceRect)
		{
			// Infinity marks that no point has been read yet, so the first corner sets all four
			// extremes at once.
			if (minX == Mathf.Infinity)
			{
				minX = point.x;
				minY = point.y;
				maxX = point.x;
				maxY = point.y;
			}
			else
			{
				// TEST MIN MAX VALUES FOR X OR Y EXISTENCE...
				if (point.x > maxX)
					maxX = point.x;
				else if (point.x < minX)
					minX = point.x;
				
				
				if (point.y > maxY)
					maxY = point.y;
				else if (point.y < minY)
					minY = point.y;
			}
		}
		
		// CONFIGURE THE RECTANGLE FOR ALL 4 POINTS MINMAX...
		var resultRect = new Rect((int)minX, (int)minY, (int)(maxX - minX), (int)(maxY - minY));
		
		// The rectangle is truncated to whole pixels and stays in screen space with the origin at
		// the bottom left, so callers flip y themselves.
		return resultRect;
	}
}
