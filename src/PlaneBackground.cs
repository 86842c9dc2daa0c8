/*
 * Changes a background material's slideshow texture by name through a static API backed by one
 * singleton instance, which Awake must set before any call. SetTexture fills the second texture
 * slot and marks a transition as running, and calls made during a transition are queued.
 * OnTransitionComplete moves the second texture into _MainTex, resets the blend and replays the
 * next queued request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlaneBackground : MonoBehaviour
{
	public static PlaneBackground singleton;

	/// <summary>
	/// This flag is shared by all instances. It is true from a successful SetTexture until
	/// OnTransitionComplete, and only a failed lookup resets it early.
	/// </summary>
	static bool inTransition = false;
	static Queue<SetTextureItem> queue = new Queue<SetTextureItem>();

	struct SetTextureItem
	{
		public string textureName;
		public float time;
		public Texture2D texture;
	}

	public Texture2D[] textures;




    void Awake()
	{
		singleton = this;
	}

	public static void SetTexture (string textureName, float time = 1, Texture2D texture = null)
	{
		if (!inTransition)
		{
			inTransition = true;
			Texture2D t = null;

			// A texture found by name wins over the texture argument, and name matching is exact
			// and case-sensitive.
			foreach (Texture2D tex in singleton.textures)
			{
				if (tex.name.Equals (textureName))
				{
					t = tex;
					break;
				}
			}

			if (t != null)
			{
				singleton.GetComponent<Renderer> ().material.SetTexture ("_ORSlideshowTexture", t);
				return;
			}

			if (texture != null)
			{
				singleton.GetComponent<Renderer> ().material.SetTexture ("_ORSlideshowTexture", texture);
				return;
			}

            Debug.LogError("BACKGROUND TEXTURE NOT FOUND : " + textureName);
            inTransition = false;
        }
        else
		{
			SetTextureItem sti = new SetTextureItem ();
			sti.textureName = textureName;
			sti.time = time;
			sti.texture = texture;
			queue.Enqueue (sti);
		}
	}

	void OnTransitionUpdate (float t)
	{
		SetBlend (t);
	}

	void OnTransitionComplete ()
	{		
		SetMainTexture (singleton.GetComponent<Renderer> ().material.GetTexture ("_ORSlideshowTexture"));
		SetSecondTexture (null);
		SetBlend (0);
		inTransition = false;

		if (queue.Count > 0)
		{
			SetTextureItem sti = queue.Dequeue ();
			SetTexture (sti.textureName, sti.time, sti.texture);
		}
	}

	void SetBlend (float blend)
	{
		GetComponent<Renderer> ().material.SetFloat ("_ORSlideshowBlend", blend);
	}

	void SetMainTexture (Texture texture)
	{
		GetComponent<Renderer> ().material.SetTexture ("_MainTex", texture);
	}

	void SetSecondTexture (Texture texture)
	{
		GetComponent<Renderer> ().material.SetTexture ("_ORSlideshowTexture", texture);
	}
}
