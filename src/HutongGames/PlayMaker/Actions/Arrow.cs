/*
 * Spawns an arrow prefab from Resources that points at a target and hands its ArrowScript the
 * offset, scale, move distance, timings, eases and color. The target is either the chosen game
 * object or a new empty "Point" placed from a screen position. OnEnter reads the delay and, when
 * it is zero, builds the arrow at once; otherwise OnUpdate counts the delay down by frame time and
 * builds it once the delay is used up. Screen-space options convert pixel or normalized input
 * through Camera.main, counting from the screen origin that GetScreenVector picks. OnExit can
 * start the arrow's out effect and remove the created point.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using static UnityExtensions;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Foriero")]
	[Tooltip("Turns a Game Object on/off in a regular repeating pattern.")]
	public class Arrow : FsmStateAction
	{
	
		[RequiredField]
		public FsmOwnerDefault  gameObject;
		public FsmString layer;
		public bool isOrthoGraphic; 
		public FsmVector3 offset;
		public Space offsetSpace;
		public FsmFloat delay;
  		
		public FsmFloat moveInTime;
		public EaseType easeMoveIn;
		public FsmFloat moveOutTime;
		public EaseType easeMoveOut;
		public FsmFloat move;
		public FsmColor color;
		
		public FsmVector3 scale; 
		
		[ActionSection("Screen")]
		public bool pointScreenPixel; 
		public bool normalized; // combine
		public bool pixelOffset; // automatic - part 1 screen space
		public bool pixelMove;   // automatic - part 2 screen space
		public bool pixelScale;  // automatic - part 3 screen space
		[Tooltip("")]
		public AxesZero axesZero; // combine part 1
		[Tooltip("x, y for screen point and z for depth or better for distance from camera.")]
		public FsmVector3 screenPoint; // x, y pointScreenPixel else x, y, z

		/// <summary>
		/// Chooses the screen origin that GetScreenVector returns; Unity screen coordinates grow up
		/// from the bottom, so UpperLeft on a 1920x1080 screen is (0,1080,0).
		/// </summary>
		public enum AxesZero {BottomCenter, BottomRight, BottomLeft, UpperCenter, UpperRight, UpperLeft, RightCenter, LeftCenter, Center }
			
		[ActionSection("Effects")]
		public bool effectIn;
		public float effectInTime;
		public EaseType easeEffectIn;
		public bool effectOut;
		public float effectOutTime;
		public EaseType easeEffectOut;
		
		[ActionSection("General")]
		public bool parented;
		public bool destroyOnExit; 
		
		/// <summary>
		/// Static, so the clip and volume are shared by every Arrow action; when a clip is set,
		/// each created arrow plays it once through its AudioSource.
		/// </summary>
		public static AudioClip _defaultAudioClip = null; 
		public static float _defaultAudioVolume = 1;

		private GameObject go;
		private GameObject arrow;
		private ArrowScript arrowScript;
		/// <summary>
		/// Loaded from Resources on first use and reused by every instance; Unity's null test makes
		/// a destroyed reference load again.
		/// </summary>
		private static GameObject cachedArrow = null;

		/// <summary>
		/// Most inputs start as UseVariable, so they read as IsNone until assigned, and DoArrow
		/// then falls back to zero offset, unit scale, zero move, one-second moves and white.
		/// </summary>
		public override void Reset()
		{
			gameObject = null; 
			layer = new FsmString{UseVariable=true};
			isOrthoGraphic = false; 
			go = null;
			scale = new FsmVector3{UseVariable=true};
			pixelOffset = false;
			pixelMove = false;
			pixelScale = false;
			delay = new FsmFloat{UseVariable=true};
			axesZero = AxesZero.UpperLeft; 
			offset = new FsmVector3{UseVariable=true};
			moveInTime = new FsmFloat{UseVariable=true};
			easeMoveIn = EaseType.easeInOutSine;
			moveOutTime = new FsmFloat{UseVariable=true};
			easeMoveOut = EaseType.easeInOutSine;
			move = new FsmFloat{UseVariable=true};
			color = new FsmColor{UseVariable=true};
			pointScreenPixel = false; 
			normalized = false;
			screenPoint = new FsmVector3{UseVariable=true};
			parented = true;
			effectIn = true;
			effectInTime = 0.3f;
			easeEffectIn = EaseType.easeOutBack;
			effectOut = true;
			effectOutTime = 0.3f;
			easeEffectOut = EaseType.easeInBack;
			destroyOnExit = false;
		}

		/// <summary>
		/// Reads Screen.width and Screen.height on every call, so a resolution change is picked up;
		/// Center on 800x600 gives (400,300,0).
		/// </summary>
		private Vector3 GetScreenVector()
		{
			// zero point
			Vector3 axesVec = Vector3.zero; 
				switch(axesZero)
				{
					case AxesZero.UpperLeft:
						axesVec = new Vector3(0,Screen.height,0);
						break; 
					case AxesZero.UpperRight:
						axesVec = new Vector3(Screen.width,Screen.height,0);
						break; 
					case AxesZero.UpperCenter:
						axesVec = new Vector3(Screen.width/2f,Screen.height,0);
						break; 
					case AxesZero.LeftCenter:
						axesVec = new Vector3(0,Screen.height/2f,0);
						break;
					case AxesZero.RightCenter:
						axesVec = new Vector3(Screen.width,Screen.height/2f,0);
						break; 
					case AxesZero.BottomLeft:
						axesVec = new Vector3(0,0,0);
						break; 
					case AxesZero.BottomRight:
						axesVec = new Vector3(Screen.width,0,0);
						break; 
					case AxesZero.BottomCenter:
						axesVec = new Vector3(Screen.width/2f,0,0);
						break; 
					case AxesZero.Center:
						axesVec = new Vector3(Screen.width/2f,Screen.height/2f,0);
						break; 
				}
			return axesVec; 
		}

		/// <summary>
		/// Builds one arrow per call: it resolves the target, instantiates the cached prefab,
		/// converts every screen-space input into world values on arrowScript, positions and turns
		/// the arrow, then starts its effect.
		/// </summary>
		private void DoArrow()
		{
			go = null;

			Vector3 axesVec = GetScreenVector();

			if(pointScreenPixel)
			{
				Vector3 pointer = screenPoint.IsNone  ? Vector3.zero : screenPoint.Value;
				
				if(normalized)
				{
					// x and y are fractions of the screen measured from the origin, and z passes
					// through as the depth for ScreenToWorldPoint; with UpperLeft on 800x600,
					// (0.25,-0.5,10) becomes (200,300,10).
					pointer = axesVec+new Vector3(pointer.x*Screen.width,pointer.y*Screen.height,pointer.z);
					pointer = Camera.main.ScreenToWorldPoint(pointer);
				}
				else
				{
					// In pixel mode screenPoint is added to the origin as raw pixels, and z is
					// still the depth.
					pointer = Camera.main.ScreenToWorldPoint(axesVec+pointer); 
				}

			
				// This empty object becomes the target; OnExit destroys it only when destroyOnExit
				// is set.
				go = new GameObject("Point");
				go.transform.position = pointer;
			}
			else
			{
				go = gameObject.OwnerOption == OwnerDefaultOption.UseOwner ? Owner : gameObject.GameObject.Value;
			}
			
			// With no target the action finishes and no arrow is created.
			if(go == null)
			{
				Finish();
				return;
			}
		
			if(!cachedArrow)
			{
				cachedArrow = Resources.Load("Arrow/arrow", typeof(GameObject)) as GameObject;
			}
			
			arrow = GameObject.Instantiate(cachedArrow);
		
			arrowScript = arrow.GetComponent (typeof(ArrowScript)) as ArrowScript;

			if(!layer.IsNone)
			{
				arrow.layer = LayerMask.NameToLayer(layer.Value);
			}
				
			// In pixel mode the offset is given in screen units and stored on arrowScript as a
			// world-space difference from the target.
			if(pixelOffset)
			{
				if(offset.IsNone)
				{
					arrowScript.offset = Vector3.zero;
				}
				else
				{
					if(pointScreenPixel)
					{
						Vector3 pointer = screenPoint.IsNone  ? Vector3.zero : screenPoint.Value;
					
						if(normalized)
						{
							pointer = axesVec+new Vector3(pointer.x*Screen.width,pointer.y*Screen.height,pointer.z);
							// In the normalized case the offset is scaled by the screen size and
							// subtracted, and the result is stored as a difference from go.
							pointer -= new Vector3(offset.Value.x*Screen.width,offset.Value.y*Screen.height,offset.Value.z);
							pointer = Camera.main.ScreenToWorldPoint(pointer);
							arrowScript.offset = pointer-go.transform.position;
						}
						else
						{
							// The offset pixels are added before conversion, and go sits at the
							// same screen point converted without them, so the difference is the
							// world size of the offset at that depth.
							pointer += offset.Value;
							pointer = Camera.main.ScreenToWorldPoint(axesVec+new Vector3(pointer.x,pointer.y,pointer.z)); 
							arrowScript.offset = pointer-go.transform.position;
						}
					}
					else
					{
						// The offset is added in screen pixels to the target's screen position.
						// The result is converted back at the target's depth and stored as a world delta.
						Vector3 oldPoint = Camera.main.WorldToScreenPoint(go.transform.position);
						oldPoint += offset.Value;
						Vector3 newPoint = Camera.main.ScreenToWorldPoint(oldPoint);
						// The target's own z is kept, so this offset moves the arrow only in x and
						// y.
						arrowScript.offset = new Vector3(newPoint.x,newPoint.y,go.transform.position.z)-go.transform.position;

					}
				}
			}
		else
		{
			// Otherwise the offset is used as given, in world units.
			arrowScript.offset = offset.IsNone ? Vector3.zero : offset.Value;
		}
			
		if(pixelScale)
			{
				// An orthographic camera has a constant world size per pixel, so measuring from
				// screen point zero at depth 0 is enough; if one pixel spans 0.01 units and
				// scale.x is 34.1, x becomes 0.341/0.341 = 1.
				if(Camera.main.orthographic)
				{
					Vector3 scaler = scale.IsNone  ? Vector3.one : scale.Value;
					
					float unitOffsetX = Vector3.Distance(Camera.main.ScreenToWorldPoint(Vector3.zero),Camera.main.ScreenToWorldPoint(new Vector3(scaler.x,0,0)));
					float unitOffsetY = Vector3.Distance(Camera.main.ScreenToWorldPoint(Vector3.zero),Camera.main.ScreenToWorldPoint(new Vector3(scaler.y,0,0)));
					float unitOffsetZ = Vector3.Distance(Camera.main.ScreenToWorldPoint(Vector3.zero),Camera.main.ScreenToWorldPoint(new Vector3(scaler.z,0,0)));
					
					arrowScript.scale = new Vector3(unitOffsetX/0.341f, unitOffsetY/0.341f, unitOffsetZ/0.87f);
				}
				else
				{
					Vector3 scaler = scale.IsNone ? Vector3.one : scale.Value;
					
					Camera cam = Camera.main;
					// The target's distance from the camera plane is the depth at which one pixel
					// is measured, so the arrow keeps its pixel size wherever the target stands.
					Plane plane = new Plane(cam.transform.forward,cam.transform.position);
					float distance = plane.GetDistanceToPoint(go.transform.position);
					
					float worldPerPixel = Vector3.Distance(cam.ScreenToWorldPoint(new Vector3(1,0,distance)),cam.ScreenToWorldPoint(new Vector3(0,0,distance)));
					
					Vector3 worldSize = new Vector3(scaler.x*worldPerPixel,scaler.y*worldPerPixel,scaler.z*worldPerPixel);
					
					// calibrated with base prefab
					float calibrationX = 0.341f;
					float calibrationY = 0.341f;
					float calibrationZ = 0.87f;
					
					arrowScript.scale = new Vector3(worldSize.x/calibrationX, worldSize.y/calibrationY, worldSize.z/calibrationZ);
				}
			}
		else
		{
			arrowScript.scale = scale.IsNone ? Vector3.one : scale.Value;
		}
		
		if(pixelMove)
			{
				// The move length in pixels is measured as a world distance at screenPoint.z, or
				// at depth 0 when screenPoint is unset.
				arrowScript.move = Vector3.Distance(Camera.main.ScreenToWorldPoint(new Vector3(0,0,screenPoint.IsNone  ? 0 : screenPoint.Value.z)),Camera.main.ScreenToWorldPoint(new Vector3(move.IsNone ? 0 : move.Value,0,screenPoint.IsNone  ? 0 : screenPoint.Value.z)));
			}
			else
			{
				arrowScript.move = move.IsNone ? 0 : move.Value;
			}
		
		 	
			arrowScript.moveInTime = moveInTime.IsNone ? 1 : moveInTime.Value;
			arrowScript.easeMoveIn = easeMoveIn;
			
			arrowScript.moveOutTime = moveOutTime.IsNone ? 1 : moveOutTime.Value;
			arrowScript.easeMoveOut = easeMoveOut;
				
			arrowScript.effectInTime = effectInTime;
			arrowScript.easeEffectIn = easeEffectIn;
			
			arrowScript.effectOutTime = effectOutTime;
			arrowScript.easeEffectOut = easeEffectOut;	
	
			// Zero or negative durations are replaced with the defaults, so the arrow's tweens
			// always get a positive time.
			if(arrowScript.moveInTime <= 0)
			{
				arrowScript.moveInTime = 1;
			}
			
			if(arrowScript.moveOutTime <= 0)
			{
				arrowScript.moveOutTime = 1;
			}
			
			if(arrowScript.effectInTime <= 0)
			{
				arrowScript.effectInTime = 0.3f;
			}
			
			if(arrowScript.effectOutTime <= 0)
			{
				arrowScript.effectOutTime = 0.3f;
			}
			
			if(parented)
			{
				arrow.transform.parent = go.transform;
			}

			// The rotation is copied before Translate, so with Space.Self the offset follows the
			// target's axes.
			arrow.transform.rotation = go.transform.rotation; 

		// position set
			if(screenPoint.IsNone || pointScreenPixel)
			{
				arrow.transform.position = go.transform.position;
				arrow.transform.Translate(arrowScript.offset,offsetSpace); 
				arrow.transform.LookAt(go.transform);
			}
			else
			{
				arrow.transform.position = screenPoint.Value;
				arrow.transform.Translate(arrowScript.offset,offsetSpace); 
				arrow.transform.LookAt(screenPoint.Value);
			}

        arrowScript.SetColor(color.IsNone ? Color.white : color.Value);
        if (_defaultAudioClip != null)
        {
            arrowScript.GetComponent<AudioSource>().PlayOneShot(_defaultAudioClip, _defaultAudioVolume);
        }
        SM.PlayFX("arrow");
		if(effectIn)
		{
			// Scale starts at zero so EffectIn grows the arrow from nothing; without effectIn,
			// EffectPoint runs instead.
			arrow.transform.localScale = Vector3.zero; 
			arrowScript.EffectIn();
		}
		else
		{
			arrowScript.EffectPoint();
		}
		}

		/// <summary>
		/// Seconds left before the arrow is built.
		/// </summary>
		private float _delay;

		public override void OnEnter()
		{
			_delay = delay.IsNone ? 0 : delay.Value;
			// Only an exact zero builds on entry; a negative delay skips this branch, and the
			// first OnUpdate then builds at once.
			if(_delay == 0)
			{
				DoArrow();
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			if(_delay > 0)
			{
				_delay -= Time.deltaTime; 
			}
			else
			{
				DoArrow();
				Finish();
			}
		}
		
		/// <summary>
		/// Only when destroyOnExit is set does this start the arrow's out effect and destroy the
		/// created point one second later.
		/// </summary>
		public override void OnExit()
		{
			if(destroyOnExit)
			{
				if(arrowScript != null)
				{
					arrowScript.EffectOut();
				}
				
				if(pointScreenPixel)
				{
					Object.Destroy(go,1);
				}
			}
		}
	}
}
