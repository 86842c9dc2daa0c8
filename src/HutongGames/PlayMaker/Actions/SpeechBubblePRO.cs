/*
 * Shows a localized speech bubble from a PlayMaker state and sends the finished event when its
 * sequence ends. OnEnter clears per-run state and starts WaitForPool, which waits for a canvas
 * pool to exist. InitBubble then resolves the pool, the options and the text, and the coroutine
 * waits for the asynchronous language resource item to supply audio and phonemes. After that,
 * CreateBubble spawns and lays out the bubble. The in, audio and out phases are chained through
 * callbacks on SpeechBubblePROBubble, with Finish at the end of that chain; every resolved option
 * is gathered into the settings object s, which is handed to the bubble in Init.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace HutongGames.PlayMaker.Actions 
{
	[ActionCategory("Localization")]
    [Tooltip("Speech Bubble Action.")]
    public class SpeechBubblePRO : FsmStateAction
    {	
        /// <summary>
        /// Global switch read in InitVars: while it is false, every bubble set up afterwards gets
        /// show set to false, whatever the pool or action says.
        /// </summary>
        public static class Settings{public static bool showBubbles = true;}

        private GameObject bubble_object;
        /// <summary>
        /// Holds every resolved option for one bubble. InitVars, WaitForPool and CreateBubble fill
        /// it, and it is passed to the bubble through Init; ResetPrivateVars replaces it with a new
        /// instance on each entry.
        /// </summary>
        private SpeechBubblePROBubble.Settings s = new SpeechBubblePROBubble.Settings();
        private SpeechBubblePROBubble bubble_script;
        private SpeechBubblePROCanvasPool sb_pool;
        private GameObject sb_prefab;
        /// <summary>
        /// Dictionary key actually used for the text and audio lookups; it equals id unless random
        /// mode picked another matching key.
        /// </summary>
        private string sb_randomId="";
        private string sb_text="";
        /// <summary>
        /// Set by the callback given to Lang.GetLangResourceItemAsync; WaitForPool polls it until
        /// it is non-null.
        /// </summary>
        private Lang.LangResourceItem langResourceItem;

        [RequiredField]
        public FsmOwnerDefault owner;

        [ObjectType(typeof(SpeechBubblePROCanvasPool))]
        public FsmObject pool;

        [Tooltip("Speech Bubble Prefab")]
        public FsmGameObject prefab;

        public FsmEvent finished;

        [Tooltip("Use bubbleId if you want to kill the bubble later.")]
        public FsmString bubbleId;

        [Tooltip("Queue bubble.")]
        public FsmString queue;

        [Tooltip("Show bubble.")]
        public FsmBool showBubble;

        [Tooltip("Animate mouth shapes.")]
        public bool doMouth;

        [ObjectType(typeof(ISBProMouth))]
        public FsmObject mouth;

        [Tooltip("You need to check this in order to use language mouth shapes feature.")]
        public bool loadLanguageMouthShapes;

        [Tooltip("")]
        public SpeechBubblePROStyle bubbleStyle;

        [Tooltip("")]
        public SpeechBubblePROAnimation animationStyle;

        [Tooltip("")]
        public SpeechBubblePROSound soundStyle;

        [Tooltip("Follow Object.")]
        public FsmBool followObject;

        [Tooltip("Target object for the bubble. If NULL it will automatically take FsmOwner")]
        public FsmGameObject target;

        [Tooltip("Placement point. If IsNone then Default is used. You can set default values in Speech Bubble Init.")]
        public TextAnchor placement;

        [Tooltip("Offset from a placement point. If IsNone then Default is used. You can set default values in Speech Bubble Init.")]
        public FsmFloat offset;

        [Tooltip("Offset from a placement point. If IsNone then Default is used. You can set default values in Speech Bubble Init.")]
        public FsmVector3 offsetVector;

        [Tooltip("If you want to specify screen position unrelated to your GameObject, this is the right place to do it.")]
        public FsmVector3 viewportPosition;

        [Tooltip("Screen or GUI depth of your Speech Bubbles.")]
        public FsmInt sortingOrder;

        [Tooltip("If IsNone a default dicionary alias is used. You can set it with Set Default Dictionary Action. Please don't forget to call Dictionary Init Action, it will start the dictionary engine.")]
        public FsmString dictionary;

        [Tooltip("This is Id of your languate entry. If IsNone or the entry is not found then the 'text' parameter below will be used instead.")]
        public FsmString id;

        [Tooltip("Pick random record from records that contains 'id'")]
        public FsmBool random;

        [Tooltip("Speech Bubble's text. Use it in the case you don't use a dictionary features.")]
        public FsmString text;

        [Tooltip("You need to check this in order to use language audio feature.")]
        public bool loadLanguageAudio;

        [Tooltip("How lond should be a Speech Bubble visible before finishedEvent is called.")]
        public FsmFloat time;

        [Tooltip("The bubble will call Finished event after IN animation and stays there. You need to call SpeechBubblePROKill with the same text in order to kill it.")]
        public bool timeInfinite;

        [Tooltip("Audio to be played.")]
        public AudioClip audioClip;

        [Tooltip("Volume. If IsNone then a default value is used. You can set default values in Speech Bubble Init.")]
        public FsmFloat volume;

        [Tooltip("Audio Delay measured from the start of your Speech Bubble.")]
        public FsmFloat audioDelay;

        [Tooltip("Used for multilungual purposes. If IsNone then language 'id' is used instead. You need to store your audios in Resources/LanguageAudios/'dictionary alias'/'language e.g.EN'/audioId. Real example Resources/LanguageAudios/MYDICTIONARY/EN/001 were 001 is your audioId.")]
        public FsmString audioId;

        [HideInInspector]
        public bool timeFoldout;
        [HideInInspector]
        public bool eventsFoldout;
        [HideInInspector]
        public bool textFoldout;
        [HideInInspector]
        public bool audioFoldout;
        [HideInInspector]
        public bool mouthFoldout;
        [HideInInspector]
        public bool stylesFoldout;
        [HideInInspector]
        public bool positionFoldout;

        #region Bubble
        public void SetPivot(RectTransform t, Vector2 aVec)
        {
            t.pivot = aVec;
        }
        /// <summary>
        /// Setting anchorMin and anchorMax to the same point stops the rect from stretching with
        /// its parent, so its position is measured from that one point.
        /// </summary>
        public void SetAnchor(RectTransform t, Vector2 aVec)
        {
            t.anchorMax = aVec;
            t.anchorMin = aVec;
        }

        //creates a bubble
        private void CreateBubble(string text)
        {
            // Expects sb_pool, sb_prefab and s to be filled by InitBubble first; the spawned
            // bubble is laid out for the placement and then handed s.
            HorizontalLayoutGroup hlg = null;
            ContentSizeFitter csf = null;

            if(sb_prefab)
            {
                // The bubble is spawned through the chosen pool; if the prefab lacks
                // SpeechBubblePROBubble, one is added and OnSpawned is called on it straight away.
                bubble_object = sb_pool.pool.Spawn(sb_prefab).gameObject;
                bubble_script = bubble_object.GetComponent(typeof(SpeechBubblePROBubble)) as SpeechBubblePROBubble;
                if(!bubble_script)
                {
                    bubble_script = bubble_object.AddComponent(typeof(SpeechBubblePROBubble)) as SpeechBubblePROBubble;
                    bubble_script.OnSpawned();
                }

                // Looked up in children, so the padding and fit steps below rely on the prefab
                // containing a HorizontalLayoutGroup and a ContentSizeFitter.
                hlg = bubble_object.GetComponentInChildren<HorizontalLayoutGroup>();
                csf = bubble_object.GetComponentInChildren<ContentSizeFitter>();
            }
            else
            {
                Debug.LogError("SBPro | Not prefab found!");
            }

            RectTransform tr_obj = bubble_object.transform as RectTransform;
            tr_obj.localEulerAngles = Vector3.zero;
            // Anchored at the parent's lower-left point; the pivot chosen below decides which part
            // of the bubble sits on that point.
            SetAnchor(tr_obj, Vector2.zero);

            CornerEnum corner = CornerEnum.Center;
            // The pivot is on the side opposite the placement, so the bubble grows away from its
            // point. For example, UpperLeft sets pivot (1,0), which puts the bubble's bottom-right
            // corner on the point so it extends up and left, and corner becomes BottomRight. The
            // center placements and MiddleLeft/MiddleRight keep corner as Center.
            switch(placement)
            {
                case TextAnchor.UpperCenter: SetPivot(tr_obj, new Vector2(.5f, 0.0f)); corner = CornerEnum.Center; break;
                case TextAnchor.UpperLeft: SetPivot(tr_obj, new Vector2(1.0f, 0.0f)); corner = CornerEnum.BottomRight; break;
                case TextAnchor.UpperRight: SetPivot(tr_obj, new Vector2(0.0f, 0.0f)); corner = CornerEnum.BottomLeft; break;
					
                case TextAnchor.MiddleCenter: SetPivot(tr_obj, new Vector2(.5f, .5f)); corner = CornerEnum.Center; break;
                case TextAnchor.MiddleLeft: SetPivot(tr_obj, new Vector2(1.0f, .5f)); corner = CornerEnum.Center; break;
                case TextAnchor.MiddleRight: SetPivot(tr_obj, new Vector2(0f, .5f)); corner = CornerEnum.Center; break;

                case TextAnchor.LowerCenter: SetPivot(tr_obj, new Vector2(.5f, 1.0f)); corner = CornerEnum.Center; break;
                case TextAnchor.LowerLeft: SetPivot(tr_obj,new Vector2(1.0f, 1.0f)); corner = CornerEnum.TopRight; break;
                case TextAnchor.LowerRight: SetPivot(tr_obj, new Vector2(0f, 1.0f)); corner = CornerEnum.TopLeft; break;
            }

            // Corner selects which padding of the active font style the layout group receives; the
            // same corner is stored in s.corner below.
            switch(corner)
            {
                case CornerEnum.Center:
                    hlg.padding = s.font.centerPadding.ToRectOffset();
                    break;
                case CornerEnum.BottomLeft:
                    hlg.padding = s.font.bottomLeftPadding.ToRectOffset();
                    break;
                case CornerEnum.BottomRight:
                    hlg.padding = s.font.bottomRightPadding.ToRectOffset();
                    break;
                case CornerEnum.TopLeft:
                    hlg.padding = s.font.topLeftPadding.ToRectOffset();
                    break;
                case CornerEnum.TopRight:
                    hlg.padding = s.font.topRightPadding.ToRectOffset();
                    break;
            }

            // Both axes use preferred size so the bubble sizes itself to its text.
            csf.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            s.corner = corner;

            // Wrapping happens only when the pool settings enable lineWrapping, with
            // lineCharsCount as the line length limit.
            s.text = (sb_pool.settings.lineWrapping ? WordWrap(text, sb_pool.settings.lineCharsCount) : text);

            bubble_script.Init(sb_pool, s);
        }
        #endregion

        #region Init Bubble
        /// <summary>
        /// Sets sb_pool first because InitVars and InitSayText both read it. InitVars must run
        /// before InitSayText, because the text lookup uses the sb_randomId that InitVars chooses.
        /// </summary>
        private void InitBubble()
        {
            if(pool.IsNone || pool.Value == null)
            {
                // With no pool given, the first registered pool is used; WaitForPool calls this
                // only after pools is non-empty.
                sb_pool = SpeechBubblePROCanvasPool.pools.First();
            }
            else
            {
                sb_pool = pool.Value as SpeechBubblePROCanvasPool;
            }

            InitVars();
            InitSayText();
            // Cleared right before the request, so the wait in WaitForPool lasts until this
            // request's callback stores an item.
            langResourceItem = null;

            // The audio and phoneme resource is keyed by audioId when set, otherwise by the chosen
            // text key, in the selected language; a none dictionary is passed as an empty string.
            Lang.GetLangResourceItemAsync(
                item => langResourceItem = item,
                dictionary.IsNone?"":dictionary.Value,
                audioId.IsNone?sb_randomId:audioId.Value,
                Lang.selectedLanguage
            );
        }
        private void InitVars()
        {
            // Runs first so sb_randomId is settled before any lookup uses it.
            InitRandomTextId();

            // Prefab and target fall back to the pool prefab and the FSM owner when the field is
            // none or its object is missing, since a Unity object converts to false when null or
            // destroyed.
            sb_prefab = (!prefab.IsNone && (bool)prefab.Value) ? prefab.Value : sb_pool.settings.prefab;
            s.target = (!target.IsNone && (bool)target.Value) ? target.Value : Fsm.GetOwnerDefaultTarget(owner);
            s.follow = (!followObject.IsNone && followObject.Value);
            s.audioMixerGroup = sb_pool.settings.audioMixerGroup;
            // Style, animation and sound are plain references rather than Fsm variables, so a null
            // reference falls back to the pool settings through ??.
            s.style = bubbleStyle ?? sb_pool.settings.style;
            s.font = s.style.defaultFontStyle;
            s.id = bubbleId.IsNone?null:bubbleId.Value;
            // All three must agree: the static switch, the pool's show setting, and showBubble
            // being either none or true.
            s.show = Settings.showBubbles && sb_pool.settings.show && (showBubble.IsNone || showBubble.Value);
            s.queue = queue.IsNone?null:queue.Value;
            // The font starts as the style default and is replaced by any language style whose
            // languageCode equals the selected language; if several match, the last one wins.
            foreach(var f in s.style.languageFontStyles)
            {
                if(f.languageCode == Lang.selectedLanguage)
                {
                    s.font = f;
                }
            }

            s.animation = animationStyle??sb_pool.settings.animation;
            s.sound = soundStyle ?? sb_pool.settings.sound;

            s.placement    = placement;
            // offset and offsetVector fall back to pool defaults, while viewportPosition falls
            // back to zero.
            s.offset       = (offset.IsNone) ? sb_pool.settings.offset : offset.Value;
            s.offsetVector = (offsetVector.IsNone) ? sb_pool.settings.offsetVector : offsetVector.Value;
            s.viewportPosition = viewportPosition.IsNone?Vector3.zero:viewportPosition.Value;
            // Duration and volume become -1 when their fields are none.
            s.duration = time.IsNone?-1:time.Value;
            s.audioClip = audioClip;
            s.volume = volume.IsNone?-1:volume.Value;
            // The cast uses as, so an object that does not implement ISBProMouth yields null.
            s.iMouth = mouth.IsNone?null:mouth.Value as ISBProMouth;
        }
        private void InitSayText()
        {		
            // Without an id, the trimmed plain text is shown. With an id, Lang.GetText receives
            // sb_randomId, the trimmed text and the pool's removeActorTag setting.
            if(id.IsNone)
            {	
                sb_text = text.IsNone? "":text.Value.Trim();
            }
            else
            {
                sb_text = Lang.GetText(dictionary.IsNone? "":dictionary.Value,sb_randomId,text.IsNone? "":text.Value.Trim(),sb_pool.settings.removeActorTag);
            }

            // Logs the resolved text only while Lang.debug is on.
            if(Lang.debug)
            {
                Debug.Log(sb_text);
            }
        }

        private void InitRandomTextId()
        {
            // Without an id, sb_randomId keeps its value from ResetPrivateVars, so the audio
            // lookup uses that value. Without a dictionary the id is looked up in the default one.
            if(id.IsNone)
            {
                return;
            }
            // The default result is the id itself; only random mode below can replace it.
            sb_randomId  = id.Value;

            // Random mode collects every key in the selected language's map that contains id as a
            // substring; for example, id "hi" matches "hi_1" and "hi_2", and also "chip".
            if(!random.IsNone && random.Value)
            {
                // An unknown dictionary alias leaves sb_randomId equal to id.
                Lang.LangDictionary langDictionary = Lang.GetDictionary(dictionary.Value);

                if(langDictionary == null)
                { 
                    return; 
                }
                // Loads the selected language on first use so its map can be read below.
                if(!langDictionary.Initialized(Lang.selectedLanguage))
                {
                    langDictionary.InitDictionary(Lang.selectedLanguage);
                }

                Dictionary<string,string> map = langDictionary.dictionary[Lang.selectedLanguage];

                List<string> keys = new List<string>();

                foreach(var entry in map)
                {
                    if(entry.Key.Contains(id.Value))
                    {
                        keys.Add(entry.Key);
                    }
                }
                if(keys.Count>0)
                {
                    // randomRepeatCheck is static, so the last pick for each dictionary and id is
                    // shared by every instance of this action. The old record is removed and a new
                    // one is added after each pick.
                    RepeatObject lastPick = null;
                    foreach(var ro in randomRepeatCheck)
                    {
                        if(ro.dictionaryString==dictionary.Value && ro.repeatString==id.Value)
                        {
                            lastPick = ro;
                        }
                    }

                    if(lastPick!=null)
                    {
                        randomRepeatCheck.Remove(lastPick);
                    }

                    // With two or more matches, the previous pick is excluded by redrawing until
                    // the result differs. For example, keys hi_1 and hi_2 with last pick hi_1 give
                    // hi_2. A single match is used directly.
                    if(keys.Count>1)
                    {

                        if(lastPick==null)
                        {
                            sb_randomId = keys[Random.Range(0,keys.Count)];
                            randomRepeatCheck.Add(new RepeatObject{ dictionaryString = dictionary.Value, repeatString = id.Value, lastString = sb_randomId});
                        }
                        else
                        {
                            do
                            {
                                sb_randomId = keys[Random.Range(0,keys.Count)];
                            }
                            while(sb_randomId==lastPick.lastString);

                            randomRepeatCheck.Add(new RepeatObject{ dictionaryString = dictionary.Value, repeatString = id.Value, lastString = sb_randomId});
                        }
                    }
                    else
                    {
                        sb_randomId = keys[0];
                        randomRepeatCheck.Add(new RepeatObject{ dictionaryString = dictionary.Value, repeatString = id.Value, lastString = sb_randomId});
                    }
                }
                else
                {
                    // No matching key leaves id as the key.
                    sb_randomId = id.Value;
                }
            }
            else
            {
                sb_randomId = id.Value;
            }
        }
        #endregion

        #region Actions
        public override void OnEnter()
        {
            // Per-run fields are cleared before the coroutine starts, so nothing from an earlier
            // entry into the state carries over.
            ResetPrivateVars();
            waitForPool = StartCoroutine(WaitForPool()); 
        }

        Coroutine waitForPool;

        IEnumerator WaitForPool()
        {
            // Polls every frame until at least one pool exists, so this action can be entered
            // before a pool is set up.
            while(SpeechBubblePROCanvasPool.pools.Count==0){yield return null;}

            InitBubble();

            // The bubble is not created until the asynchronous resource callback has delivered an
            // item.
            while(langResourceItem==null){yield return null;}

            // An audio clip set on the action takes precedence; the language resource clip is used
            // only when none is set.
            if(!s.audioClip)
            {
                s.audioClip = langResourceItem.clip;
            }

            var textAsset = langResourceItem.phonemes;
            // Phonemes are parsed only when the resource has a text asset with non-empty text;
            // otherwise s.phonemes stays unset.
            if(textAsset && !string.IsNullOrEmpty(textAsset.text))
            {
                s.phonemes = new Lang.Phonemes();
                s.phonemes.Init(textAsset.text);
            }

            CreateBubble(sb_text);

            // The bubble already exists here, but its in-animation is held back while the pool is
            // paused or the bubble reports onHold.
            while(sb_pool.paused){yield return null;}
            while(bubble_script.onHold){yield return null;}

            // With timeInfinite, audio starts with no callback after the in-animation and the
            // state finishes at once, leaving the bubble shown. Otherwise the finish follows the
            // audio and then the out-animation.
            DoIn(()=>
            {
                if(timeInfinite)
                {
                    DoAudio(null);

                    if(finished!=null)
                    {
                        Fsm.Event(finished);
                    }
                    Finish();
                }
                else
                {
                    DoAudio(()=>
                    {
                        DoOut(()=>
                        {
                            if(finished!=null)
                            {
                                Fsm.Event(finished);
                            }
                            Finish();
                        });
                    });
                }
            });
        }


        public override void OnExit()
        {
            // Leaving the state plays the out-animation unless the bubble is meant to stay. The
            // coroutine is stopped so that no bubble is created after exit.
            if(bubble_script && !timeInfinite)
            {
                bubble_script.DoOut(null);
            }
            if(waitForPool!=null)
            {
                StopCoroutine(waitForPool);
            }
        }
        #endregion

        #region Reset
        public override void Reset()
        {
            ResetPrivateVars();

            owner = null;
            // Optional variables start with UseVariable set and no variable bound, so they read as
            // none and the init code uses its fallbacks.
            pool = new FsmObject{UseVariable = true};
            prefab = new FsmGameObject{UseVariable = true};
            finished = null;
            bubbleId = new FsmString{UseVariable = true};
            queue = new FsmString{UseVariable = true};
            showBubble = true;
            doMouth = true;
            mouth = new FsmObject{UseVariable = true};
            loadLanguageMouthShapes = true;
            bubbleStyle = null;
            animationStyle = null;
            soundStyle = null;
            followObject = true;
            target = new FsmGameObject{UseVariable = true};
            placement = TextAnchor.MiddleCenter;
            viewportPosition = new FsmVector3{UseVariable = true};
            offset = new FsmFloat{UseVariable = true};
            offsetVector = new FsmVector3{UseVariable = true};
            sortingOrder = new FsmInt{UseVariable = true};
            dictionary = new FsmString{UseVariable = true};
            // id starts with a concrete value rather than as none, so by default InitSayText takes
            // the dictionary path.
            id = new FsmString{Value = "0000"};
            random = new FsmBool{UseVariable = true};
            text = new FsmString{UseVariable = true};
            loadLanguageAudio = true;
            time = new FsmFloat{UseVariable = true};
            timeInfinite = false;
            audioClip = null;
            volume = new FsmFloat{UseVariable = true};
            audioDelay = new FsmFloat{UseVariable = true};
            audioId = new FsmString{UseVariable = true};
        }
        #endregion

        #region Animation control

        /// <summary>
        /// Does animation in.
        /// </summary>
        void DoIn(System.Action onFinished)
        {
            // When no bubble was created, the call is skipped and onFinished is not invoked here.
            if(bubble_script != null)
            {
                bubble_script.DoIn(onFinished);
            }

        }

        /// <summary>
        /// Does animation out and then kills bubble.
        /// </summary>
        void DoOut(System.Action onFinished)
        {
            if(bubble_script != null)
            {
                bubble_script.DoOut(onFinished);
            }

        }


        void DoAudio(System.Action onFinished)
        {
            if(bubble_script != null)
            {
                bubble_script.DoAudio(onFinished);
            }
        }


        #endregion

        #region Helper functions
        /// <summary>
        /// Records which corner of the bubble sits on the anchor point; CreateBubble maps it to a
        /// padding and stores it in s.corner.
        /// </summary>
        [System.Serializable]
        public enum CornerEnum {Center,BottomRight,BottomLeft,TopRight,TopLeft}

        private string WordWrap(string sourceText, int textLineLength)
        {
            string resultText = "";
            bool done = false;

            int lineCount = 1;
            int maxLineLength = 0;

            // Text that already contains a real newline is returned unchanged, without wrapping.
            if(sourceText.Contains("\n"))
            {
                return sourceText;
            }

            while (!done)
            {
                // Each pass cuts off one line of at most textLineLength characters; a limit of
                // zero or less disables wrapping.
                if (sourceText.Length > textLineLength && textLineLength > 0)
                {
                    int testLength = System.Math.Min(textLineLength, sourceText.Length);
                    // Searches backward over the first testLength characters for the last space.
                    // For example, "hello world foo" with limit 8 finds the space at 5 and emits
                    // "hello"; the rest then gives "world" and "foo", so the result is three
                    // lines.
                    int spacePoint = sourceText.LastIndexOf(" ", testLength - 1, testLength);
                    int newLinePoint = sourceText.LastIndexOf("\\n", testLength - 1, testLength);

                    // A literal backslash-n sequence found before that space becomes the split
                    // point instead.
                    if (newLinePoint != -1 && newLinePoint < spacePoint)
                    {
                        spacePoint = newLinePoint;
                    }

                    // With no space in the window, the line is cut hard at the limit.
                    int splitPoint = (spacePoint != -1) ? spacePoint : textLineLength;

                    string testLine = sourceText.Substring(0, splitPoint) + "\n";

                    if (testLine.Length > maxLineLength)
                    {
                        maxLineLength = testLine.Length;
                    }

                    lineCount++;

                    sourceText = sourceText.Substring(splitPoint);

                    // The separator at the cut, whether a space or the two-character escape, is
                    // dropped from the remaining text.
                    if (sourceText.StartsWith(" "))
                    {
                        sourceText = sourceText.Substring(1);
                    }

                    if (sourceText.StartsWith("\\n"))
                    {
                        sourceText = sourceText.Substring(2);
                    }

                    resultText += testLine;
                }
                else
                {
                    if (sourceText.Length > maxLineLength)
                    {
                        maxLineLength = sourceText.Length;
                    }

                    done = true;
                    resultText += sourceText;
                }

            }

            // Any remaining backslash-n sequences become real newlines.
            resultText = resultText.Replace("\\n", "\n");

            return resultText;
        }

        void ResetPrivateVars()
        {
            // Called from OnEnter and Reset; s gets a new instance rather than having its fields
            // cleared.
            bubble_object = null;
            s = new SpeechBubblePROBubble.Settings() ;
            sb_pool = null;
            sb_prefab = null;
            sb_randomId="";
            sb_text="";
            bubble_script = null;
            langResourceItem = null;
        }

        /// <summary>
        /// One record for each dictionary alias and id pair, where lastString is the key picked
        /// last time.
        /// </summary>
        private class RepeatObject{public string dictionaryString; public string repeatString; public string lastString;}
        static List<RepeatObject> randomRepeatCheck = new List<RepeatObject>();

        public override void OnUpdate()
        {
        }
        #endregion
    }
}
