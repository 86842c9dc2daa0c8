/*
 * Spawns a copy of an arrow prefab beside the owner, rotated to point at a clock-face hour, and
 * finishes once the arrow is placed. OnEnter builds it at once, or, when a delay is set, leaves
 * OnUpdate to count the delay down and build it then. DoArrow does all placement and styling. The
 * prefab is loaded from Resources once and kept in a static field shared by every instance. The
 * spawned object can be stored in an FSM variable and destroyed when the state exits.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Music School")]
	[Tooltip(".")]
	public class Arrow2DAction : FsmStateAction
	{
        /// <summary>
        /// Shared by all instances; DoArrow fills it on first use and reuses it after that.
        /// </summary>
        public static GameObject PREFAB_Arrow;

        /// <summary>
        /// Values are hours on a clock face; DoArrow turns each hour into a rotation in steps of 30
        /// degrees.
        /// </summary>
        public enum ClockEnum
        {
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5,
            Six = 6,
            Seven = 7,
            Eight = 8,
            Nine = 9,
            Ten = 10,
            Eleven = 11,
            Twelve = 12
        }

        public enum OffsetEnum
        {
            Space = 0,
            Pixel = 1
        }

        public enum PositionEnum
        {
            WorldSpace = 0,
            LocalSpace = 1,
            ViewPort = 2,
            Pixel = 3
        }

        [RequiredField]
        public FsmOwnerDefault gameObject;
        public ClockEnum clock;
        public FsmFloat offset;

        [UIHint(UIHint.Tag)]
        public FsmString cameraTag;

        [UIHint(UIHint.Layer)]
        public FsmString layerName;

        public FsmString sortingLayerName;
        public FsmInt sortingOrder;
        public FsmBool shadow;
        public bool isOrthographics;
        public FsmFloat delay;
        public FsmColor color;
        public FsmVector3 scale;

        [ActionSection("Screen")]
        public PositionEnum positionEnum;

        [Tooltip("x, y for screen point and z for depth or better for distance from camera.")]
        public FsmVector3 position;

        [ActionSection("General")]
        public bool parented;
        public bool destroyOnExit;

        [UIHint(UIHint.Variable)]
        public FsmGameObject arrowObject;

        [ActionSection("Init")]
        public AudioClip defaultAudioClip;
        public float defaultAudioVolume;

        public static AudioClip _defaultAudioClip;
        public static float _defaultAudioVolume;

        private GameObject go;
        /// <summary>
        /// Kept so that OnExit can destroy the spawned object when destroyOnExit is set.
        /// </summary>
        private GameObject arrow;
        bool delayCalled;
        /// <summary>
        /// Seconds left before the arrow is built; only used when delay has a value.
        /// </summary>
        float delayRemaining;

        float degree;

        public override void Reset()
        {
            gameObject = null;
            go = null;

            cameraTag = new FsmString() { UseVariable = true };
            layerName = new FsmString() { UseVariable = true };
            sortingLayerName = new FsmString() { UseVariable = true };
            sortingOrder = new FsmInt() { UseVariable = true };
            isOrthographics = true;
            scale = new FsmVector3() { UseVariable = true };
            delay = new FsmFloat() { UseVariable = true };

            clock = ClockEnum.Twelve;
            offset = new FsmFloat() { UseVariable = true };
            color = new FsmColor() { UseVariable = true };

            shadow = false;

            defaultAudioClip = null;
            defaultAudioVolume = .6f;

            positionEnum = PositionEnum.WorldSpace;
            position = new FsmVector3() { UseVariable = true };

            parented = true;
            destroyOnExit = false;
            arrowObject = null;

            destroyOnExit = false;
        }

        void DoArrow()
        {
            // Three gives 360 - 3 * 360 / 12 = 270, and Twelve gives 360 - 360 = 0. Every hour
            // times 360 divides evenly by 12, so the integer division loses nothing.
            degree = 360 - (int)clock * 360 / 12;

            if(!PREFAB_Arrow) { PREFAB_Arrow = UnityEngine.Resources.Load<GameObject>("Arrow/Arrow2DAction"); }

            arrow = UnityEngine.Object.Instantiate(PREFAB_Arrow);

            if(!scale.IsNone) arrow.transform.localScale = scale.Value;
            // LocalSpace positions below are relative to this parent, which is the owner only when
            // parented is set.
            if(parented) arrow.transform.SetParent(go.transform);
            if(!layerName.IsNone) { arrow.layer = LayerMask.NameToLayer(layerName.Value); }
            if(!arrowObject.IsNone) arrowObject.Value = arrow;

            arrow.transform.eulerAngles = new Vector3(0, 0, degree);

            // Without a position value, the arrow is placed on the owner's world position.
            if(!position.IsNone)
            {
                switch(positionEnum)
                {
                    case PositionEnum.WorldSpace: arrow.transform.position = position.Value; break;
                    case PositionEnum.LocalSpace: arrow.transform.localPosition = position.Value; break;
                    case PositionEnum.ViewPort: break;
                    case PositionEnum.Pixel: break;
                }

            }
            else { arrow.transform.position = go.transform.position; }

            // Both sorting settings need a Renderer on the prefab's root object.
            if(!sortingLayerName.IsNone) arrow.gameObject.GetComponent<Renderer>().sortingLayerName = sortingLayerName.Value;
            if(!sortingOrder.IsNone) arrow.gameObject.GetComponent<Renderer>().sortingOrder = sortingOrder.Value;
            // Moves the arrow along (-sin, cos) of its angle, after placement, so the shift adds
            // to whichever position was chosen. For Three, degree 270 gives (1, 0), so an offset
            // of 2 moves it two units along +x; for Twelve it moves along +y.
            if(!offset.IsNone) arrow.transform.position += new Vector3(-Mathf.Sin(degree * Mathf.Deg2Rad), Mathf.Cos(degree * Mathf.Deg2Rad), 0) * offset.Value;


            Arrow2DObject arrow2DObject = arrow.GetComponent<Arrow2DObject>();

            if(!color.IsNone) arrow2DObject.DoColor(color.Value);
            // Reset sets shadow to false, so the shadow is hidden unless it is turned on.
            if(!shadow.IsNone && shadow.Value == false) arrow2DObject.HideShadow();

            SM.PlayFX("arrow");



            Finish();
        }

        public override void OnEnter()
        {
            go = Fsm.GetOwnerDefaultTarget(gameObject);

            // With no delay value the arrow is built at once and the action finishes in the same
            // frame.
            if(delay.IsNone)
            {
                DoArrow();
                return;
            }

            delayCalled = false;
            delayRemaining = delay.Value;
        }

        public override void OnUpdate()
        {
            // delayCalled keeps DoArrow from running again on later frames.
            if(!delayCalled)
            {
                delayRemaining -= Time.deltaTime;

                if(delayRemaining <= 0)
                {
                    delayCalled = true;
                    DoArrow();
                }
            }
        }

        public override void OnExit()
        {
            if(destroyOnExit && arrow) Object.Destroy(arrow);
        }
	}
}
