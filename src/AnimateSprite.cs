using System;
using UnityEngine;

/// <summary>
/// Shows frames one after another on the SpriteRenderer, framesPerSecond of them a second, once
/// through; tells listeners when it plays, pauses, stops and completes.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class AnimateSprite : MonoBehaviour
{
	public enum AnimateState
	{
		Play,
		Pause,
		Stop,
		Complete
	}

	public Sprite[] frames;
	public float framesPerSecond = 12;

	public event Action<AnimateState> OnStateChanged;

	bool playing;
	float time;

	public void Play()
	{
		playing = true;
		Changed(AnimateState.Play);
	}

	public void Pause()
	{
		playing = false;
		Changed(AnimateState.Pause);
	}

	/// <summary>
	/// Back to the first frame.
	/// </summary>
	public void Stop()
	{
		playing = false;
		time = 0;
		Show(0);
		Changed(AnimateState.Stop);
	}

	void Update()
	{
		if (!playing) return;

		time += Time.deltaTime;
		int frame = (int)(time * framesPerSecond);
		if (frame < frames.Length)
		{
			Show(frame);
			return;
		}

		// The last frame stays; a later Play starts over.
		Show(frames.Length - 1);
		playing = false;
		time = 0;
		Changed(AnimateState.Complete);
	}

	void Show(int frame)
	{
		if (frame < frames.Length) GetComponent<SpriteRenderer>().sprite = frames[frame];
	}

	void Changed(AnimateState state)
	{
		if (OnStateChanged != null) OnStateChanged(state);
	}
}
