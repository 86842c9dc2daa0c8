/*
 * Runs one pooled speech bubble on a UI canvas. Init takes settings from a canvas pool, pushes
 * text, font and corner to a bubble-control component from the same GameObject, picks a render
 * camera, positions the bubble and registers it in a static queue shared by every bubble. DoIn
 * plays scale and color tweens with an entry sound. DoAudio plays the clip, or waits a time, while
 * driving a mouth. DoOut reverses the tweens and then calls DoKill, which hands the transform back
 * to the pool. OnDespawned takes the bubble out of its queue, releases the next bubble in that
 * queue and resets the settings, while Update resizes, follows the target, fires phonemes by audio
 * time and reapplies visibility each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using WelraNo.Extensions;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource)), RequireComponent(typeof(RectTransform))]
public class SpeechBubblePROBubble : MonoBehaviour, ISBProBubble
{
	/// <summary>
	/// Per-bubble data handed to Init. The negative defaults mean "unset": a duration of zero or
	/// less falls back to the pool's duration in DoAudio, and a volume below zero keeps the
	/// AudioSource's current volume.
	/// </summary>
	public class Settings
	{
		public string id;
		public string queue;
		public TextAnchor placement = TextAnchor.MiddleCenter;
		public bool show = false;
		public string text;
		public SpeechBubblePRO.CornerEnum corner = SpeechBubblePRO.CornerEnum.Center;
		public bool follow = false;
		public GameObject target;
		public float offset = 0f;
		public Vector3 offsetVector = Vector3.zero;
		public Vector3 viewportPosition = Vector3.zero;
		public float duration = -1;
		public AudioMixerGroup audioMixerGroup;
		public AudioClip audioClip;
		public float volume = -1;
		public ISBProMouth iMouth;
		public Lang.Phonemes phonemes;
		public SpeechBubblePROStyle style;
		public SpeechBubblePROAnimation animation;
		public SpeechBubblePROSound sound;
		public SpeechBubblePROStyle.FontStyle font;
	}

	public Settings settings = new Settings();
	
	/// <summary>
	/// Holds the color tweens from DoIn and DoOut so DoKill can stop them. Scale tweens run on rt
	/// and are stopped by rt.DOKill instead.
	/// </summary>
	private List<Tween> tweens = new List<Tween>();

	private Coroutine audioCoroutine;
	private Coroutine timeCoroutine;
	private Tween delayCallTween;

	/// <summary>
	/// Polls each frame. The paused check matters because a paused AudioSource reports isPlaying as
	/// false, which would otherwise end the wait early. With no AudioSource the mouth reset and the
	/// callback run at once, inside StartCoroutine.
	/// </summary>
	private IEnumerator WaitForAudioFinished(Action onFinished)
	{
		if (audioSource)
		{
			while (audioSource.isPlaying || paused)
				yield return null;
		}

		settings.iMouth?.DoMouthShutup();
		settings.iMouth?.DoMouthEmotion(Lang.EmotionEnum.Undefined);
		
		onFinished?.Invoke();
	}

	private IEnumerator WaitForTimeFinished(Action onFinished)
	{
		// Counts down from duration and holds while paused, as the audio wait does, so a paused
		// bubble keeps its time left. With duration 2 at 60 fps this takes about 121 frames.
		for (float t = settings.duration; t >= 0 || paused; t -= paused ? 0f : Time.deltaTime) 
			yield return null;
		
		settings.iMouth?.DoMouthShutup();
		settings.iMouth?.DoMouthEmotion(Lang.EmotionEnum.Undefined);
	
		onFinished?.Invoke();
	}

	public void DoAudio(Action onFinished)
	{
		// A mouth is looked up on the target only when none was supplied. It is stored in
		// settings, so Update's phoneme step drives the same mouth.
		settings.iMouth = settings.iMouth ?? settings.target.GetComponentUltimate<ISBProMouth>();
		settings.iMouth?.DoMouthSpeak();

		// There are three paths: with a clip it waits for playback, with no clip and a duration of
		// zero or less it waits pool.settings.duration, and otherwise it waits settings.duration.
		// The pool-duration path only resets the emotion and does not call DoMouthShutup.
		if (settings.audioClip)
		{
			// The mixer group is switched only when one is given and it differs from the current
			// one.
			if (settings.audioMixerGroup != null && settings.audioMixerGroup != audioSource.outputAudioMixerGroup)
			{
				audioSource.outputAudioMixerGroup = settings.audioMixerGroup;
			}
            
			// For example, a volume of -1 leaves the source volume as it is, and 0.5 sets it to
			// 0.5.
			audioSource.volume = settings.volume < 0 ? audioSource.volume : settings.volume;
			audioSource.clip = settings.audioClip;
			audioSource.Play();
            
			audioCoroutine = StartCoroutine(WaitForAudioFinished(onFinished));
		}
		else
		{
			if (settings.duration <= 0)
			{
				// The tween is stored so that DoPause, DoUnpause and DoKill can reach it.
				delayCallTween = DOVirtual.DelayedCall(pool.settings.duration, () =>
				{
					settings.iMouth?.DoMouthEmotion(Lang.EmotionEnum.Undefined);
					onFinished?.Invoke();
				});
			}
			else
			{
				timeCoroutine = StartCoroutine(WaitForTimeFinished(onFinished));
			}
		}
	}

	/// <summary>
	/// The guards run in order. An uninitialized bubble logs an error and never calls back. A
	/// bubble that is not alive calls back at once so the caller can continue. A bubble already in
	/// the In state warns and never calls back.
	/// </summary>
	public void DoIn(Action onFinished)
	{
		if (!initialized)
		{
			Debug.LogError("SBPro | Trying to DoIn on !initialized bubble!");
			return;
		}

		if (!isAlive || settings == null)
		{
			Debug.LogWarning($"SBPro | {nameof(isAlive)}:{isAlive} {nameof(settings)}:{settings}");
			onFinished?.Invoke();
			return;
		}

		if (state == State.In)
		{
			Debug.LogWarning($"SBPro | Bubble is already in state: {state}");
			return;
		}

		state = State.In;

		gameObject.SetActive(true);

		// A hidden bubble is collapsed to zero scale and reported finished with no tween or sound.
		if (visibility == Visibility.Hidden)
		{
			rt.localScale = Vector3.zero;
			onFinished?.Invoke();
			return;
		}

		// Missing assets are replaced by fresh defaults so the nested functions below can read
		// their fields.
		settings.animation = settings.animation != null ? settings.animation : ScriptableObject.CreateInstance<SpeechBubblePROAnimation>();
		settings.sound = settings.sound != null ? settings.sound : ScriptableObject.CreateInstance<SpeechBubblePROSound>();
		settings.font = settings.font ?? new SpeechBubblePROStyle.FontStyle();

		// The scale tween and both color tweens each report start and finish. These flags make the
		// entry sound play once and onFinished run once, at the first completion. For example,
		// with scale 0.3s and color 0.5s, onFinished runs after 0.3s.
		bool startCalled = false;
		void AnimationStarted()
		{
			if (startCalled) return;
			
			audioSource?.PlayOneShot(settings.sound.soundIn, settings.sound.soundInVolume);

			startCalled = true;
		}

		bool finishCalled = false;
		void AnimationFinished()
		{
			if (finishCalled) return;
			
			onFinished?.Invoke();

			finishCalled = true;
		}

		void DoScaleIn(Action started, Action finished)
		{
			if (settings.animation.doScaleIn)
			{
				// The tween ends at scaleTo times the font scaleFactor, for example (1,1,1) times
				// 1.2 gives 1.2. The branch with scaling off sets scaleTo without the factor.
				rt.localScale = settings.animation.scaleFrom;

				rt.DOScale(settings.animation.scaleTo * settings.font.scaleFactor, settings.animation.scaleEaseInTime)
					.SetEase(settings.animation.scaleInEase)
					.OnStart(() => { started?.Invoke(); })
					.OnComplete(() => { finished?.Invoke(); });
			}
			else
			{
				rt.localScale = settings.animation.scaleTo;
				started?.Invoke();
				finished?.Invoke();
			}
		}

		void DoColorIn(Action started, Action finished)
		{
			if (settings.animation.doColorIn)
			{
				Color fromColor = settings.animation.colorFrom;
				Color toColor = settings.animation.colorTo;

				iBubbleControl?.SetColor(fromColor);
				
				Tweener colorTween = DOVirtual.Color(fromColor, toColor, settings.animation.colorEaseInTime, c =>
					{
						iBubbleControl?.SetColor(c);
					})
					.SetEase(settings.animation.colorInEase)
					.OnStart(() => { started?.Invoke(); })
					.OnComplete(() => { finished?.Invoke(); });
				tweens.Add(colorTween);

				// The text fades from fontColor at alpha 0 to the full fontColor, with the same
				// time and ease as the background.
				Color textFromColor = settings.font.fontColor.A(0f);
				Color textToColor = settings.font.fontColor;
				
				Tweener textColorTween = DOVirtual.Color(textFromColor, textToColor, settings.animation.colorEaseInTime, c =>
					{
						iBubbleControl?.SetTextColor(c);
					})
					.SetEase(settings.animation.colorInEase)
					.OnStart(() => { started?.Invoke(); })
					.OnComplete(() => { finished?.Invoke(); });
				tweens.Add(textColorTween);
			}
			else
			{
				iBubbleControl.SetColor(settings.animation.colorTo);
				started?.Invoke();
				finished?.Invoke();
			}
		}

		// When an animation is turned off, its branch reports start and finish at once. With both
		// turned off, onFinished runs before DoIn returns.
		DoScaleIn(AnimationStarted, AnimationFinished);
		DoColorIn(AnimationStarted, AnimationFinished);
	}

	/// <summary>
	/// The isAlive guard, which OnDespawned clears, makes repeat calls do nothing. The method stops
	/// the scale tweens, the color tweens and the pending delayed call before despawning through
	/// the pool.
	/// </summary>
	public void DoKill()
	{
		if (!isAlive) return;

		rt.DOKill();

		foreach (Tween tween in tweens.Where(tween => tween != null))
			tween.Kill();

		delayCallTween?.Kill();

		pool.pool.Despawn(transform);
	}

	public void DoPause()
	{
		// The flag holds both wait coroutines and skips Update's phoneme and visibility steps.
		paused = true;
		
		audioSource.Pause();

		delayCallTween.Pause();
		
		settings.iMouth?.DoMouthShutup();
	}

	public void DoUnpause()
	{
		audioSource.UnPause();

		delayCallTween.Play();
		
		settings.iMouth?.DoMouthSpeak();

		// The flag is cleared last, after audio and the delayed call have resumed.
		paused = false;
	}
	
	/// <summary>
	/// Mirrors DoIn's guards, but a despawned bubble returns silently first. A hidden bubble is
	/// killed at once and then reported finished.
	/// </summary>
	public void DoOut(Action onFinished)
	{
		if (state == State.Despawned) return;
		
		if (!initialized)
		{
			Debug.LogWarning("SBPro | Trying to DoOut on !initialized bubble!");
			return;
		}

		if (!isAlive || settings == null)
		{
			onFinished?.Invoke();
			return;
		}

		if (state == State.Out)
		{
			Debug.LogWarning($"SBPro | Bubble is already in state: {state}");
			return;
		}

		state = State.Out;
		
		if (visibility == Visibility.Hidden)
		{
			DoKill();
			onFinished?.Invoke();
			return;
		}
		
		settings.animation = settings.animation != null ? settings.animation : ScriptableObject.CreateInstance<SpeechBubblePROAnimation>();
		settings.sound = settings.sound != null ? settings.sound : ScriptableObject.CreateInstance<SpeechBubblePROSound>();
		settings.font = settings.font ?? new SpeechBubblePROStyle.FontStyle();

		bool startCalled = false;
		void AnimationStarted()
		{
			if (startCalled) return;
			
			audioSource?.PlayOneShot(settings.sound.soundOut, settings.sound.soundOutVolume);

			startCalled = true;
		}

		bool finishCalled = false;
		void AnimationFinished()
		{
			if (finishCalled) return;
			
			onFinished?.Invoke();

			finishCalled = true;
		}

		void DoScaleOut(Action started, Action finished)
		{
			// The out direction reuses the doScaleIn and doColorIn flags, so a single flag turns
			// that kind of animation off both ways.
			if (settings.animation.doScaleIn)
			{
				// The tween runs from scaleTo to scaleFrom, both times scaleFactor. The branch
				// with scaling off snaps to scaleFrom without the factor.
				rt.localScale = settings.animation.scaleTo * settings.font.scaleFactor;

				rt.DOScale(settings.animation.scaleFrom * settings.font.scaleFactor, settings.animation.scaleEaseOutTime)
					.SetEase(settings.animation.scaleOutEase)
					.OnStart(() => { started?.Invoke(); })
					.OnComplete(() => { finished?.Invoke(); });
			}
			else
			{
				rt.localScale = settings.animation.scaleFrom;
				started?.Invoke();
				finished?.Invoke();
			}
		}

		void DoColorOut(Action started, Action finished)
		{
			if (settings.animation.doColorIn)
			{
				Color fromColor = settings.animation.colorTo;
				Color toColor = settings.animation.colorFrom;

				iBubbleControl?.SetColor(fromColor);

				Tweener colorTween = DOVirtual.Color(fromColor, toColor, settings.animation.colorEaseOutTime, c =>
					{
						iBubbleControl?.SetColor(c);
					})
					.SetEase(settings.animation.colorOutEase)
					.OnStart(() => { started?.Invoke(); })
					.OnComplete(() => { finished?.Invoke(); });
				tweens.Add(colorTween);

				Color textFromColor = settings.font.fontColor;
				Color textToColor = settings.font.fontColor.A(0f);

				Tweener textColorTween = DOVirtual.Color(textFromColor, textToColor, settings.animation.colorEaseOutTime, c =>
					{
						iBubbleControl?.SetTextColor(c);
					})
					.SetEase(settings.animation.colorOutEase)
					.OnStart(() => { started?.Invoke(); })
					.OnComplete(() => { finished?.Invoke(); });
				tweens.Add(textColorTween);
			}
			else
			{
				iBubbleControl.SetColor(settings.animation.colorFrom);
				started?.Invoke();
				finished?.Invoke();
			}
		}

		DoScaleOut(AnimationStarted, AnimationFinished);
		DoColorOut(AnimationStarted, AnimationFinished);

        // Despawns after the longer out time plus 0.1s, for example max(0.4, 0.25) + 0.1 = 0.5s,
        // independently of onFinished. This call is not stored in delayCallTween, so DoPause and
        // DoKill do not reach it.
        DOVirtual.DelayedCall(Mathf.Max(settings.animation.colorEaseOutTime, settings.animation.scaleEaseOutTime) + 0.1f, ()=> 
        {
	        DoKill();
        });
	}

	public void SetPosition()
	{
		if (!initialized)
		{
			Debug.LogError("SBPro | Trying to SetPoisition on !initialized bubble!");
			return;
		}

		// The check comes before the follow test, so even a viewport-placed bubble needs some
		// target. With none, its position stays unchanged.
		if (!settings.target) return;
        
		Vector3 _newPos = settings.target.transform.position;

		// Offset pushes the point away from the target along the placement direction, and
		// offsetVector is added on top. For example, UpperLeft with target (2,3,0), offset 1 and
		// offsetVector (0,0.5,0) gives (1,4.5,0). MiddleCenter and other anchors not listed get
		// neither offset, and z is never changed.
		void ApplyOffset() {
			float offset = settings.offset;
			Vector3 offsetVector = settings.offsetVector;
			
			switch (settings.placement) {
				case TextAnchor.UpperCenter:
					_newPos = new Vector3(_newPos.x + offsetVector.x, _newPos.y + offset + offsetVector.y, _newPos.z);
					break;
				case TextAnchor.UpperLeft:
					_newPos = new Vector3(_newPos.x - offset + offsetVector.x, _newPos.y + offset + offsetVector.y, _newPos.z);
					break;
				case TextAnchor.UpperRight:
					_newPos = new Vector3(_newPos.x + offset + offsetVector.x, _newPos.y + offset + offsetVector.y, _newPos.z);
					break;
				case TextAnchor.LowerCenter:
					_newPos = new Vector3(_newPos.x + offsetVector.x, _newPos.y - offset + offsetVector.y, _newPos.z);
					break;
				case TextAnchor.LowerLeft:
					_newPos = new Vector3(_newPos.x - offset + offsetVector.x, _newPos.y - offset + offsetVector.y, _newPos.z);
					break;
				case TextAnchor.LowerRight:
					_newPos = new Vector3(_newPos.x + offset + offsetVector.x, _newPos.y - offset + offsetVector.y, _newPos.z);
					break;
				case TextAnchor.MiddleRight:
					_newPos = new Vector3(_newPos.x + offset + offsetVector.x, _newPos.y + offsetVector.y, _newPos.z);
					break;
				case TextAnchor.MiddleLeft:
					_newPos = new Vector3(_newPos.x - offset + offsetVector.x, _newPos.y + offsetVector.y, _newPos.z);
					break;
			}
		}
		
		// Without follow, viewportPosition is placed through the render camera, and the target is ignored.
		if (!settings.follow || !settings.target)
		{
			_newPos = renderCamera.ViewportToWorldPoint(settings.viewportPosition);
		}
		else
		{
			ApplyOffset();
		}

		Vector2 _uiInScreenPosition;
		// The world point goes to the screen through the render camera, then to a local point in
		// the canvas rect, then back to world space through the canvas transform.
		switch (pool.canvas.renderMode)
		{
			// An overlay canvas takes a null camera for the screen-to-local step. The other modes
			// need the render camera.
			case RenderMode.ScreenSpaceOverlay:
				_uiInScreenPosition = RectTransformUtility.WorldToScreenPoint(renderCamera, _newPos);
				RectTransformUtility.ScreenPointToLocalPointInRectangle(pool.canvas.transform as RectTransform, _uiInScreenPosition, null, out _uiInScreenPosition);
				rt.position = pool.canvas.transform.TransformPoint(_uiInScreenPosition);
				break;
			case RenderMode.ScreenSpaceCamera:
			case RenderMode.WorldSpace:
				_uiInScreenPosition = RectTransformUtility.WorldToScreenPoint(renderCamera, _newPos);
				RectTransformUtility.ScreenPointToLocalPointInRectangle(pool.canvas.transform as RectTransform, _uiInScreenPosition, renderCamera, out _uiInScreenPosition);
				rt.position = pool.canvas.transform.TransformPoint(_uiInScreenPosition);
				break;
		}
	}

	private bool paused;

	RectTransform rt;

	ContentSizeFitter fitter;
	RectTransform fitterRT;

	AudioSource audioSource;

	ISBProBubbleControl iBubbleControl;

	/// <summary>
	/// The queue is static and therefore shared by every bubble, keyed by Settings.queue. Bubbles
	/// with a null or empty queue name are never recorded.
	/// </summary>
	private static BubbleQueue queue = new BubbleQueue();
	
	/// <summary>
	/// Lists keep insertion order, so FirstOrDefault is the oldest bubble still queued. Enqueue
	/// ignores duplicates. Every lookup creates an empty list for an unknown name.
	/// </summary>
	private class BubbleQueue
	{
		private Dictionary<string, List<SpeechBubblePROBubble>> queues = new Dictionary<string, List<SpeechBubblePROBubble>>();

		public void Enqueue(string queueName, SpeechBubblePROBubble bubble)
		{
			if(string.IsNullOrEmpty(queueName)) return;

			if (!queues.ContainsKey(queueName)) queues.Add(queueName, new List<SpeechBubblePROBubble>());
			if (!queues[queueName].Contains(bubble)) queues[queueName].Add(bubble);
		}

		public int Count(string queueName)
		{
			if(string.IsNullOrEmpty(queueName)) return 0;
			
			if (!queues.ContainsKey(queueName)) queues.Add(queueName, new List<SpeechBubblePROBubble>());

			return queues[queueName].Count;
		}

		public SpeechBubblePROBubble FirstOrDefault(string queueName)
		{
			if(string.IsNullOrEmpty(queueName)) return null;
			
			if (!queues.ContainsKey(queueName)) queues.Add(queueName, new List<SpeechBubblePROBubble>());

			return queues[queueName].FirstOrDefault();
		}

		public void Remove(string queueName, SpeechBubblePROBubble bubble)
		{
			if(string.IsNullOrEmpty(queueName)) return;
			
			if (!queues.ContainsKey(queueName)) queues.Add(queueName, new List<SpeechBubblePROBubble>());
			if (queues[queueName].Contains(bubble)) queues[queueName].Remove(bubble);
		}
	}

	/// <summary>
	/// Supplies the canvas, the pool-wide settings and the object pool that DoKill despawns into.
	/// </summary>
	public SpeechBubblePROCanvasPool pool;

	Camera renderCamera;

	bool initialized = false;

	/// <summary>
	/// Set by OnSpawned and cleared by OnDespawned. DoIn, DoOut and DoKill check it.
	/// </summary>
	public bool isAlive = false;
	
	/// <summary>
	/// Set by Init when another bubble already shares the queue name. It is cleared for the new
	/// head of the queue when the bubble ahead of it despawns.
	/// </summary>
	public bool onHold;

	/// <summary>
	/// Defaults to Despawned as the first enum value. Init returns early in that state, so
	/// OnSpawned must run before Init.
	/// </summary>
	State state;
	
	Visibility visibility;

	enum State  { Despawned, Spawned, In, Out }
	enum Visibility { Visible, Hidden }

	/// <summary>
	/// For example, bubble A initialized under the queue "npc" sees a count of 1 and is not on
	/// hold. Bubble B then sees 2 and is on hold. When A despawns, B becomes the head of the queue
	/// and its hold is cleared.
	/// </summary>
	public void Init(SpeechBubblePROCanvasPool pool, Settings settings)
	{
		if (state == State.Despawned) return;
		
		this.pool = pool;
		this.settings = settings;
        
		audioSource.outputAudioMixerGroup = this.settings.audioMixerGroup;

		iBubbleControl = gameObject.GetInterfaceComponent<ISBProBubbleControl>();
		iBubbleControl?.SetText(this.settings.text);
		iBubbleControl?.SetTextFont(this.settings.font);
		
		settings.animation = settings.animation != null ? settings.animation : ScriptableObject.CreateInstance<SpeechBubblePROAnimation>();
		// The bubble starts at scaleFrom, which is where DoIn's scale tween begins.
		rt.localScale = settings.animation.scaleFrom;
		
		gameObject.SetActive(false);
		// Chosen after the disable, whose OnDisable on the bubble control shows all four corners.
		iBubbleControl?.SetCorner(this.settings.corner);
		
		// Falls back to Camera.main when the canvas has no world camera.
		renderCamera = pool.canvas.worldCamera != null ? pool.canvas.worldCamera : Camera.main;

		visibility = GetVisibility();

		paused = false;
		
		// This must be set before SetPosition, which refuses bubbles that are not initialized.
		initialized = true;
		
		SetPosition();

		queue.Enqueue(this.settings.queue, this);

		onHold = queue.Count(this.settings.queue) > 1;
	}
	
	public void OnSpawned()
	{
        isAlive = true;
		onHold = false;
		
		state = State.Spawned;
	}
    
	/// <summary>
	/// The queue is read before settings is replaced below, since the fresh Settings has no queue
	/// name.
	/// </summary>
	public void OnDespawned()
	{
		state = State.Despawned;
		
		queue.Remove(settings.queue, this);
		var nextBubble = queue.FirstOrDefault(settings.queue);
        if (nextBubble != null) nextBubble.onHold = false;
			
		initialized = false;
		isAlive = false;

		audioSource.Stop();
		audioSource.clip = null;
		
		if (settings.audioClip)
		{
			settings.audioClip.UnloadAudioData();
		}
		
		// A fresh Settings and tween list leave nothing from this use behind when the bubble is
		// spawned again.
		settings = new Settings();

		iBubbleControl = null;

		tweens = new List<Tween>();

		Resources.UnloadUnusedAssets();
	}

	private void Awake()
	{
		rt = gameObject.GetComponent<RectTransform>();

		fitter = GetComponentInChildren<ContentSizeFitter>();
		fitterRT = fitter.transform as RectTransform;
        
		audioSource = gameObject.GetComponent<AudioSource>();
		audioSource.playOnAwake = false;
	}
	
	private IEnumerator Start()
	{
		yield return new WaitWhile(()=> !initialized);
	}
	
	Visibility GetVisibility()
	{
		// The bubble is hidden if the global, pool or bubble show flag is off.
		if (!SpeechBubblePRO.Settings.showBubbles || !pool.settings.show || !settings.show) return Visibility.Hidden;
		return Visibility.Visible;
	}

	/// <summary>
	/// Acts only on a change, and snaps to the end scale and color without tweens. Because Update
	/// calls it each frame, toggling a show flag mid-display takes effect at once.
	/// </summary>
	private void SetVisibility(Visibility v)
	{
		if (v == visibility) return;
		visibility = v;

		switch (visibility)
		{
     		case Visibility.Visible:
		        rt.localScale = settings.animation.scaleTo;
		        iBubbleControl?.SetColor(settings.animation.colorTo);
				break;
			case Visibility.Hidden:
				rt.localScale = Vector3.zero;
				iBubbleControl?.SetColor(settings.animation.colorFrom);
				break;
		}
	}

	private void Update()
	{
		if (!initialized) return;
		
		if (fitter)
		{
			// Copies the fitted child's size every frame, so the bubble grows and shrinks with its
			// text.
			rt.SetSize(fitterRT.GetSize());
		}

		if (settings.follow)
		{
			SetPosition();
		}

		if (paused)
			return;


		// The scan from the end finds the latest phoneme whose time has passed and always stops
		// there, so at most one fires per frame. For example, with times 0.1, 0.3 and 0.5 at audio
		// time 0.35, index 1 fires, and on later frames before 0.5 the loop breaks on index 1.
		if (settings.phonemes != null && audioSource.clip)
		{
			// check and fire phonemes from end to start
			for (int i = settings.phonemes.phonemes.Count - 1; i >= 0; i--)
			{
				// is in due time
				if (settings.phonemes.phonemes[i].time <= audioSource.time)
				{
					// is already fired
					if (settings.phonemes.phonemes[i].fired)
						break;

					// The phoneme is marked before the mouth check, so it is not retried when no
					// mouth exists.
					settings.phonemes.phonemes[i].fired = true;

					ISBProMouth mouth = settings.iMouth;

					if (mouth == null)
					{
						break;
					}

					mouth.DoMouthPhoneme(settings.phonemes.phonemes[i].phoneme);

					break;
				}
			}
		}

		SetVisibility(GetVisibility());
	}
}
