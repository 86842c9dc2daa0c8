/*
 * Does the same job as the 3D arrow action for a 2D prefab. It first resolves a camera by tag,
 * then places an arrow from Resources at a target object or at a "Point" derived from a screen
 * position. With that camera it turns screen-space offset, scale and move into world units and
 * hands them to ArrowScript2D together with DOTween ease types. It can also set the layer, sorting
 * layer and orthographic flag, publish the arrow into an FSM variable, and copy an audio clip into
 * static fields. OnEnter picks the camera and either builds at once or leaves the delay for
 * OnUpdate.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DG.Tweening;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Foriero")]
	[Tooltip("Turns a Game Object on/off in a regular repeating pattern.")]
	public class Arrow2D : FsmStateAction
	{
	
		[RequiredField]
		public FsmOwnerDefault  gameObject;
		public FsmVector3 offset;
		/// <summary>
		/// The tag of the camera used for all conversions; when it is unset, Camera.main is used.
		/// </summary>
		public FsmString cameraTag;
		public FsmString layer;
		public FsmString sortingLayer;
		public FsmInt orderInLayer;
		public bool isOrthographics;
		public Space offsetSpace;
		public FsmFloat delay;
		
		public FsmFloat moveInTime;
		public Ease easeMoveIn;
		public FsmFloat moveOutTime;
		public Ease easeMoveOut;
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
		/// Chooses the screen origin for screenPoint and pixel offsets; values are pixels with y up
		/// from the bottom.
		/// </summary>
		public enum AxesZero {BottomCenter, BottomRight, BottomLeft, UpperCenter, UpperRight, UpperLeft, RightCenter, LeftCenter, Center } 
			
		[ActionSection("Effects")]
		public bool effectIn;
		public float effectInTime;
		public Ease easeEffectIn;
		public bool effectOut;
		public float effectOutTime;
		public Ease easeEffectOut;
		
		[ActionSection("General")]
		public bool parented;
		public bool destroyOnExit; 
		
		/// <summary>
		/// Receives the spawned arrow so other actions can use it; it is cleared on exit when
		/// destroyOnExit is set.
		/// </summary>
		[UIHint(UIHint.Variable)]
		public FsmGameObject arrowObject;

		[ActionSection("Init")]
		public AudioClip defaultAudioClip;
		public float defaultAudioVolume;
		/// <summary>
		/// Static copies of the inspector clip and volume; they persist after the state ends, so
		/// later arrows without a clip of their own still play the last one copied.
		/// </summary>
		public static AudioClip _defaultAudioClip;
		public static float _defaultAudioVolume;

		private GameObject go;
		private GameObject arrow;
		private ArrowScript2D arrowScript;
		/// <summary>
		/// Set in OnEnter, and DoArrow uses it for every conversion, so OnEnter must run before any
		/// arrow is built.
		/// </summary>
		private Camera cam;

		public override void Reset()
		{ 
			gameObject = null; 
			go = null;
			cameraTag = new FsmString{UseVariable=true};
			layer = new FsmString{UseVariable=true};
			sortingLayer = new FsmString{UseVariable=true};
			orderInLayer = new FsmInt{UseVariable=true};
			isOrthographics = true; 
			scale = new FsmVector3{UseVariable=true};
			pixelOffset = false;
			pixelMove = false;
			pixelScale = false;
			delay = new FsmFloat{UseVariable=true};
			axesZero = AxesZero.UpperLeft; 
			offset = new FsmVector3{UseVariable=true};
			moveInTime = new FsmFloat{UseVariable=true};
			easeMoveIn = Ease.InOutSine;
			moveOutTime = new FsmFloat{UseVariable=true};
			easeMoveOut = Ease.InOutSine;
			move = new FsmFloat{UseVariable=true};
			color = new FsmColor{UseVariable=true};
			defaultAudioClip = null;
			defaultAudioVolume = 0.6f;
			pointScreenPixel = false; 
			normalized = false;
			screenPoint = new FsmVector3{UseVariable=true};
			parented = true;
			destroyOnExit = false;
			arrowObject = null;
			effectIn = true;
			effectInTime = 0.3f;
			easeEffectIn = Ease.InOutSine;
			effectOut = true;
			effectOutTime = 0.3f;
			easeEffectOut = Ease.InOutSine;
			destroyOnExit = false;
		}

		/// <summary>
		/// Same origin table as the 3D action; BottomRight on 1280x720 gives (1280,0,0).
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
		/// Builds one arrow per call with the camera chosen in OnEnter, loading the prefab each
		/// time and writing every derived value to arrowScript before positioning and starting its
		/// effect.
		/// </summary>
		private void DoArrow()
		{
			go = null;

            // Only a set clip overwrites the statics, so an empty field leaves the previous clip
            // and volume in place.
            if (defaultAudioClip != null)
            {
                _defaultAudioClip = defaultAudioClip;
                _defaultAudioVolume = defaultAudioVolume;
            }

			Vector3 axesVec = GetScreenVector();
			
			if(pointScreenPixel)
			{
				Vector3 pointer = screenPoint.IsNone  ? Vector3.zero : screenPoint.Value;
				
				if(normalized)
				{
					// Normalized x and y are scaled by the screen size and added to the origin; z
					// stays as the depth, so (0.5,0.5,5) from BottomLeft on 1280x720 is
					// (640,360,5).
					pointer = axesVec+new Vector3(pointer.x*Screen.width,pointer.y*Screen.height,pointer.z);
					pointer = cam.ScreenToWorldPoint(pointer);
				}
				else
				{
					pointer = cam.ScreenToWorldPoint(axesVec+pointer); 
				}
				
				
				go = new GameObject("Point");
				go.transform.position = pointer;
			}
			else
			{
				go = gameObject.OwnerOption == OwnerDefaultOption.UseOwner ? Owner : gameObject.GameObject.Value;
			}
			
			// With no target the action finishes without creating an arrow.
			if(go == null)
			{
				Finish();
				return;
			}
		
			arrow = GameObject.Instantiate(Resources.Load("Arrow/arrow2D", typeof(GameObject))) as GameObject;

			if(!arrowObject.IsNone)
			{
				arrowObject.Value = arrow;
			}
			
			if(!layer.IsNone)
			{
				arrow.layer = LayerMask.NameToLayer(layer.Value);
			}
				
			arrowScript = arrow.GetComponent (typeof(ArrowScript2D)) as ArrowScript2D;
			
			// The sorting layer goes on the Renderer of the arrow's root object.
			if(!sortingLayer.IsNone)
			{
				arrowScript.gameObject.GetComponent<Renderer>().sortingLayerName = sortingLayer.Value;
			}

			arrowScript.isOrthographics = isOrthographics;
			
			// Pixel offsets are converted with cam into a world-space difference from the target,
			// using the same three cases as the 3D action.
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
						// The normalized offset is scaled by the screen size and subtracted, and
						// the result is stored as a delta from go.
						pointer -= new Vector3(offset.Value.x*Screen.width,offset.Value.y*Screen.height,offset.Value.z);
						pointer = cam.ScreenToWorldPoint(pointer);
						arrowScript.offset = pointer-go.transform.position;
					}
					else
					{
						pointer += offset.Value;
						pointer = cam.ScreenToWorldPoint(axesVec+new Vector3(pointer.x,pointer.y,pointer.z)); 
						arrowScript.offset = pointer-go.transform.position;
					}
					}
					else
					{
						// The offset is added in screen pixels, then the point is turned back into
						// world space at the target's depth and stored as a world delta.
						Vector3 oldPoint = cam.WorldToScreenPoint(go.transform.position);
						oldPoint += offset.Value;
						Vector3 newPoint = cam.ScreenToWorldPoint(oldPoint);
						// The target's z is kept, so the offset stays in the target's plane.
						arrowScript.offset = new Vector3(newPoint.x,newPoint.y,go.transform.position.z)-go.transform.position;
						
					}
				}
			}
		else
		{
			arrowScript.offset = offset.IsNone ? Vector3.zero : offset.Value;
		}
			
		if(pixelScale)
			{
				// In orthographic view one pixel has the same world size at every depth; dividing
				// by the constants turns that size into prefab scale.
				if(cam.orthographic)
				{
					Vector3 scaler = scale.IsNone  ? Vector3.one : scale.Value;
					
					float unitOffsetX = Vector3.Distance(cam.ScreenToWorldPoint(Vector3.zero),cam.ScreenToWorldPoint(new Vector3(scaler.x,0,0)));
					float unitOffsetY = Vector3.Distance(cam.ScreenToWorldPoint(Vector3.zero),cam.ScreenToWorldPoint(new Vector3(scaler.y,0,0)));
					float unitOffsetZ = Vector3.Distance(cam.ScreenToWorldPoint(Vector3.zero),cam.ScreenToWorldPoint(new Vector3(scaler.z,0,0)));
					
					arrowScript.scale = new Vector3(unitOffsetX/0.341f, unitOffsetY/0.341f, unitOffsetZ/0.87f);
				}
				else
				{
					Vector3 scaler = scale.IsNone ? Vector3.one : scale.Value;
					
					Plane plane = new Plane(cam.transform.forward,cam.transform.position);
					// The depth of the target from the camera plane sets how many world units one
					// pixel spans there.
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
				// The move length in pixels becomes a world distance at screenPoint.z, or at depth
				// 0 when screenPoint is unset.
				arrowScript.move = Vector3.Distance(cam.ScreenToWorldPoint(new Vector3(0,0,screenPoint.IsNone  ? 0 : screenPoint.Value.z)),cam.ScreenToWorldPoint(new Vector3(move.IsNone ? 0 : move.Value,0,screenPoint.IsNone  ? 0 : screenPoint.Value.z)));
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
			
			// Non-positive durations fall back to one second for moves and 0.3 seconds for
			// effects.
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
			
			// position set

			if(screenPoint.IsNone || pointScreenPixel)
			{
				arrow.transform.position = go.transform.position;
			}
			else
			{
				arrow.transform.position = screenPoint.Value;
			}

			// The offset is added as a world-space delta, and the target's rotation is not copied
			// to the arrow.
			arrow.transform.position += arrowScript.offset;
		
			// ArrowScript2D does the turning; when screenPoint is set in screen mode, only an
			// error is logged and the arrow keeps its prefab orientation.
			if(screenPoint.IsNone) 
			{
				arrowScript.LookAt(go.transform);
			}
			else
			{
				if(pointScreenPixel)
				{
					Debug.LogError("DODELAT");
				}
				else
				{
					arrowScript.LookAt(screenPoint.Value);
				}
			}
			
			arrowScript.SetColor(color.IsNone ? Color.white : color.Value);

            if (_defaultAudioClip != null)
            {
                arrowScript.GetComponent<AudioSource>().PlayOneShot(_defaultAudioClip, _defaultAudioVolume);
            }

			if(effectIn)
			{
				// Scale starts at zero so EffectIn grows the arrow from nothing.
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
			if(cameraTag.IsNone)
			{
				cam = Camera.main;
			}
			else
			{
				// The last camera in Camera.allCameras with a matching tag wins.
				foreach(Camera sceneCamera in Camera.allCameras)
				{
					if(sceneCamera.CompareTag(cameraTag.Value))
					{
						cam = sceneCamera;
					}
				}
				
				// cam keeps any camera from an earlier entry, so Camera.main is used only when no
				// camera has been set yet.
				if(!cam)
				{
					cam = Camera.main;
				}
			}
			
			_delay = delay.IsNone ? 0 : delay.Value;
			// A negative delay skips this branch, and the first OnUpdate builds the arrow.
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
		/// Only when destroyOnExit is set does this start the out effect, destroy the created point
		/// one second later and clear the published arrow variable.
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

				if(!arrowObject.IsNone)
				{
					arrowObject.Value = null;
				}
			}
		}
	}
}
