/*
 * Plays a television switch-off effect over the screen, then either quits the application or shows
 * a panel with a back button. DoEffect starts three DOTween tweens together. One shrinks rct first
 * vertically and then horizontally, one plays tvClip after a delay, and one fades the overlay in
 * and, on completion, shows the panel and plays the clips. OnGUI draws from the shared rct and clr
 * values that those tweens update.
 */
using UnityEngine;
using System;
using DG.Tweening;
using WelraNo.Extensions;

[RequireComponent(typeof(AudioSource))]
public class ForieroTVOFF : MonoBehaviour {

	public float tvClipDelay = 0.3f;
	public AudioClip tvClip;
	public AudioClip cinkClip;
	public AudioClip forieroClip;
	[Range(0,1)]
	public float forieroClipVolume = 0.5f;
	AudioSource _audioSource;

	public float effectTime = 1;
	public float quitTime = 1;
	public Texture2D whiteStar;

	Color clr = new Color(1,1,1,1);

	public delegate void BackDelegate();
	public static event BackDelegate BackEvent;

	public float lineHeight = 10;
	public bool backButton = false;
	Rect rct;

	public RectTransform panelRT;
	public RectTransform backButtonRT;

	Texture2D whitePixel;
	Texture2D blackPixel;
	GUIStyle whitePixelStyle;
	GUIStyle blackPixelStyle;

	bool drawForiero = false;

	Tweener colorTween;
	Tweener sizeTween;
	Tween delayTween;

	void Awake()
	{
		_audioSource = GetComponent<AudioSource>();
		
		rct = new Rect(0, 0, Screen.width, Screen.height);
		
		// One-pixel textures serve as solid fill backgrounds for the GUI boxes; OnDestroy releases
		// them.
		blackPixel = new Texture2D(1, 1);
		blackPixel.SetPixel(0, 0, Color.black);
		blackPixel.Apply();
		blackPixelStyle = new GUIStyle();
		blackPixelStyle.normal.background = blackPixel;
		
		whitePixel = new Texture2D(1, 1);
		whitePixel.SetPixel(0, 0, Color.white);
		whitePixel.Apply();
		whitePixelStyle = new GUIStyle();
		whitePixelStyle.normal.background = whitePixel;
		
	}
	
	void Start()
	{
		DoEffect();
	}
	
	void OnDestroy()
	{
		if (colorTween != null) colorTween.Kill();
		if (delayTween != null) delayTween.Kill();
		if (sizeTween != null) sizeTween.Kill();
		Destroy(blackPixel);
		Destroy(whitePixel);
	}
	
	void QuitApp()
	{
		Application.Quit();
	}

	bool effectStarted = false;
	void DoEffect()
	{
		sizeTween = DOVirtual.Float(1, 0.0f, effectTime * 0.7f, size =>
		{
			// Keeps the strip centred while it collapses: with Screen.height 800 and size 0.5, y
			// is 200 and height is 400 plus lineHeight.
			rct.y = (Screen.height - (Screen.height*size))*0.5f;
			rct.height = Screen.height*size + lineHeight;
		}).OnComplete( () =>
		{
			sizeTween = DOVirtual.Float(1, 0.0f, effectTime * 0.3f, size =>
			{
				rct.x = (Screen.width - (Screen.width*size))*0.5f;
				rct.width = Screen.width*size;
			});
		});

		// The final argument makes the delayed call ignore the time scale.
		delayTween = DOVirtual.DelayedCall(effectTime*tvClipDelay, () => { if (tvClip) _audioSource.PlayOneShot(tvClip); }, true);

		colorTween = DOVirtual.Float(0, 1, effectTime, a =>
		{
			effectStarted = true;
			clr = clr.Alfa(a);
		}).OnComplete(() =>
		{
			drawForiero = true;
			panelRT.gameObject.SetActive(true);
			
			backButtonRT.gameObject.SetActive(backButton);
			
			if (forieroClip) _audioSource.PlayOneShot(forieroClip, forieroClipVolume);
			if (cinkClip) _audioSource.PlayOneShot(cinkClip);
			
			// With a back button no quit is scheduled; OnBackClick destroys this object, and
			// OnDestroy kills whatever tweens are still pending.
			if (!backButton) delayTween = DOVirtual.DelayedCall(quitTime, QuitApp, true);
		});
	}
	
	public void OnBackClick()
	{
		Destroy(gameObject);
	}
	
	void OnGUI()
	{
		if (!effectStarted) return;
		
		if (!drawForiero)
		{
			// A very low depth draws this GUI above other OnGUI output.
			GUI.depth = -10000;
			GUI.color = new Color(0, 0, 0, clr.a);
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "", blackPixelStyle);
			GUI.color = clr;
			// The star texture is drawn only once the collapsing rect is at most 300 pixels wide;
			// before that a white box fills it.
			if (whiteStar && rct.width <= 300)
			{
				GUI.color = new Color(1, 1, 1, clr.a+0.3f);
				GUI.DrawTexture(rct, whiteStar);
			}
			else
			{
				GUI.color = new Color(1, 1, 1, clr.a-0.3f);
				GUI.Box(rct, "", whitePixelStyle);
			}
		}
	}
}
