/*
 * Moves an object horizontally across a camera's view, from just off one side to just off the
 * other, and sweeps the audio pan to match. Start caches the camera edges, places the object
 * off-screen with SetStartPosition, and schedules StartFlyOver after a fixed or random delay.
 * StartFlyOver picks a new random height, starts the sound, a linear move tween and a pan tween.
 * When the move completes, InvokeRepetedly may flip the direction and schedule the next pass.
 */
using System;
using DG.Tweening;
using WelraNo;
using WelraNo.Extensions;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;


[RequireComponent(typeof(AudioSource))]
public class AirplaneFlyOver : MonoBehaviour
{
	public enum Direction
	{
		Right, Left
	}

	public Camera cam;
	public Renderer targetRenderer;
	public Direction planeOrientation;
	public AudioClip clipFlyOver;

	/// <summary>
	/// When false, each repeat alternates the travel direction; when true, every pass uses
	/// direction.
	/// </summary>
	public bool onlyOneDirection = false;	//  ak nehrají sa oba smery lietadla
	public Direction direction;
	/// <summary>
	/// When true, yMIN and yMAX are fractions of the camera's orthographicSize; otherwise they are
	/// world heights.
	/// </summary>
	public bool useCameraSize;
	public float yMIN = 0.5f;
	public float yMAX = 1f;
	public float flyTime = 3f;
	/// <summary>
	/// Time from the StartFlyOver call until the plane is halfway across.
	/// </summary>
	public float flyCenterTime = 7f;
	public float flyCenterTimeOffset = 0;
	public bool repeated = true;
	public bool randomTimeGap = true;
	public float repeatTimeGap = 5f;
	public float repeatTimeGapMIN = 5f;
	public float repeatTimeGapMAX = 20f;

	public float edgeOffset;

	public float volume = 1;

	public float delay = 0;
	public bool randomDelay = true;
	public float delayMIN = 5f;
	public float delayMAX = 10f;

	public UnityEvent OnCenter;
	public UnityEvent OnRight;
	public UnityEvent OnLeft;

	private Vector3 leftCameraEdge;
	private Vector3 rightCameraEdge;

	void Awake()
	{
	}

	/// <summary>
	/// Kills the pan tween and any move tween on this transform so neither keeps running after
	/// destruction.
	/// </summary>
	private void OnDestroy()
	{
		if (tweener != null)
		{
			tweener.Kill();
		}
		transform.DOKill();
	}

	// Use this for initialization
	void Start()
	{
		if (!targetRenderer)
		{
			targetRenderer = GetComponent<Renderer>();
		}

		if (!cam)
		{
			cam = Camera.main;
		}

		// The edges are read only once, so later camera moves or size changes do not alter the
		// flight path.
		leftCameraEdge = cam.EdgePosition(TextAnchor.MiddleLeft, 5);
		rightCameraEdge = cam.EdgePosition(TextAnchor.MiddleRight, 5);

		SetStartPosition();

		this.FireAction(
			randomDelay ? Random.Range(delayMIN, delayMAX) : delay,
			() => StartFlyOver());
	}

	private void SetStartPosition()
	{
		float y = 0;
		if (useCameraSize)
		{
			y = Random.Range(cam.orthographicSize * yMIN, cam.orthographicSize * yMAX);
		}
		else
		{
			y = Random.Range(yMIN, yMAX);
		}

		// direction is the travel direction: Right starts past the left edge with the pan hard
		// left. The x scale is negated when planeOrientation points the other way.
		switch (direction)
		{
			case Direction.Right:
				OnLeft.Invoke();
				transform.position = GetLeftPosition(y);
				transform.position -= new Vector3(edgeOffset, 0, 0);

				GetComponent<AudioSource>().panStereo = -1;

				switch (planeOrientation)
				{
					case Direction.Right:
						transform.localScale = new Vector3(transform.localScale.x * 1, transform.localScale.y, transform.localScale.z);
						break;

					case Direction.Left:
						transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
						break;
				}

				break;

			case Direction.Left:
				OnRight.Invoke();
				transform.position = GetRightPosition(y);
				transform.position += new Vector3(edgeOffset, 0, 0);

				GetComponent<AudioSource>().panStereo = 1;

				switch (planeOrientation)
				{
					case Direction.Right:
						transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
						break;

					case Direction.Left:
						transform.localScale = new Vector3(transform.localScale.x * 1, transform.localScale.y, transform.localScale.z);
						break;
				}

				break;
		}
	}

	private void StartFlyOver()
	{
		Vector3 end = Vector3.zero;

		float stereoEnd = 0;
		float y = 0;
		if (useCameraSize)
		{
			y = Random.Range(cam.orthographicSize * yMIN, cam.orthographicSize * yMAX);
		}
		else
		{
			y = Random.Range(yMIN, yMAX);
		}

		switch (direction)
		{
			case Direction.Right:
				OnLeft.Invoke();
				transform.position = GetLeftPosition(y);
				transform.position -= new Vector3(edgeOffset, 0, 0);
				
				end = GetRightPosition(y);
				end += new Vector3(edgeOffset, 0, 0);

				GetComponent<AudioSource>().panStereo = -1;
				stereoEnd = 1;
				break;

			case Direction.Left:
				OnRight.Invoke();
				transform.position = GetRightPosition(y);
				transform.position += new Vector3(edgeOffset, 0, 0);
				
				end = GetLeftPosition(y);
				end -= new Vector3(edgeOffset, 0, 0);

				GetComponent<AudioSource>().panStereo = 1;
				stereoEnd = -1;
				break;
		}

		GetComponent<AudioSource>().clip = clipFlyOver;
		GetComponent<AudioSource>().volume = volume;
		GetComponent<AudioSource>().Play();
		// This delay simplifies to flyCenterTime + flyCenterTimeOffset, because the move starts
		// flyTime/2 before the center time. Example: flyCenterTime 7 and flyTime 3 give a move
		// from 5.5 s to 8.5 s, passing the midpoint at 7 s.
		Invoke("CenterTimeEvent", (flyCenterTime - (flyTime / 2)) + flyTime / 2 + flyCenterTimeOffset);

		// The next pass is scheduled only after the move completes, so the repeat gap is counted
		// from arrival at the far side.
		transform.DOMove(end, flyTime).SetEase(Ease.Linear).SetDelay((flyCenterTime - (flyTime / 2))).OnComplete(
		() =>
		{
			InvokeRepetedly();
		});

		// The pan sweeps linearly with the same delay and duration as the move, so the sound
		// follows the plane.
		tweener = DOTween.To(() => GetComponent<AudioSource>().panStereo, x => GetComponent<AudioSource>().panStereo = x, stereoEnd, flyTime).SetEase(Ease.Linear).SetDelay((flyCenterTime - (flyTime / 2)));
	}

	private void InvokeRepetedly()
	{
		if (repeated)
		{
			if (!onlyOneDirection)
			{
				direction = (direction == Direction.Left) ? Direction.Right : Direction.Left;
				// Flipping the scale along with the direction keeps the sprite facing its new
				// travel direction, because StartFlyOver itself never changes scale.
				transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
			}

			Invoke("StartFlyOver", randomTimeGap ? UnityEngine.Random.Range(repeatTimeGapMIN, repeatTimeGapMAX) : repeatTimeGap);
		}
	}

	void CenterTimeEvent()
	{
		OnCenter.Invoke();
	}

	Vector3 GetLeftPosition(float y)
	{
		// Shifts the point left by the renderer's bounds extent left of its center, so the object
		// starts beyond the left camera edge rather than straddling it.
		return new Vector3(leftCameraEdge.x - Mathf.Abs(targetRenderer.bounds.center.x - targetRenderer.bounds.min.x), y, transform.position.z);
	}

	Vector3 GetRightPosition(float y)
	{
		return new Vector3(rightCameraEdge.x + Mathf.Abs(targetRenderer.bounds.max.x - targetRenderer.bounds.center.x), y, transform.position.z);
	}

	Tweener tweener;
}
