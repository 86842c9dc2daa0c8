/*
 * Drives idle and one-off random Spine animations on a target while the state is active. OnEnter
 * copies the inspector arrays into working lists and starts the Init coroutine, which subscribes
 * to animation events, plays the first idle and only then sets initialized. OnUpdate counts a
 * random delay down and plays one random animation when it expires. Each start event with nothing
 * queued behind it picks the next idle and, if the random animation has already fired, rolls a new
 * delay. OnExit stops the coroutine and unsubscribes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using WelraNo.Spine;
using Spine.Unity;
using Spine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("Spine")]
    [Tooltip("")]
    public class SpineRandomAnimationAction : FsmStateAction {
        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(IAnimationStateComponent))]
        public FsmOwnerDefault gameObject;

        /// <summary>
        /// Selection modes handed to GetRandomItem for each list; Reset sets all three to
        /// RandomNoRepeat.
        /// </summary>
        public PickupItemEnum idlePickupItem;
        public PickupItemEnum randomPickupItem;
        public PickupItemEnum onClickPickupItem;

        /// <summary>
        /// Inspector-set sources; OnEnter turns null ones into empty arrays and copies each into
        /// the matching working list below.
        /// </summary>
        public SpineAnimationItem[] idleAnimations;
        public SpineAnimationItem[] randomAnimations;
        public SpineAnimationItem[] clickAnimations;

        /// <summary>
        /// Working copies rebuilt on every OnEnter; Init may replace the idle list with one built
        /// from the animation already playing.
        /// </summary>
        public List<SpineAnimationItem> idleAnimationItems;
        public List<SpineAnimationItem> randomAnimationItems;
        public List<SpineAnimationItem> clickAnimationItems;

        GameObject go;
        GameObject lastGo;
        IAnimationStateComponent iAnimationState;
        SpineAnimationItem lastIdleAnimation;
        SpineAnimationItem lastRandomAnimation;
        SpineAnimationItem lastOnClickAnimation;

        Coroutine coroutine;
        public float randomMinTime = 5f;
        public float randomMaxTime = 10f;

        /// <summary>
        /// Seconds left before the random animation. randomFired limits it to one per cycle, and
        /// initialized keeps OnUpdate inert until Init has finished.
        /// </summary>
        float randomTime;
        bool randomFired;
        bool initialized;

        public enum AnimationCommand {
            None, Add, Set, Reset
        }

        void InitRandomTime() {
            // The float overload of Range includes both ends, so the defaults give a delay
            // anywhere from 5 to 10 seconds, for example 7.3.
            randomTime = UnityEngine.Random.Range(randomMinTime, randomMaxTime);
            randomFired = false;
        }

        IEnumerator Init() {
            if (!go && lastGo != go) {
                yield break;
            }
            lastGo = go;

            go.GetSpineInterfaces(out iAnimationState, out _, out _);

            // Waiting on the subscription means nothing is read or played until the event handlers
            // are attached.
            yield return iAnimationState.SubscribeEvents(HandleStart, null, HandleComplete, HandleEnd);

            TrackEntry currentEntry = iAnimationState.AnimationState.GetCurrent(0);

            // With nothing playing and no idle items there is nothing to fall back on, so
            // initialized stays false and OnUpdate never counts down.
            if (currentEntry == null && idleAnimationItems.Count == 0) {
                yield break;
            }

            // An empty idle list falls back to whatever is already playing on track 0, wrapped as
            // a single item. It is not reapplied here, but the random timer is rolled.
            if (idleAnimationItems.Count == 0) {
                idleAnimationItems = new List<SpineAnimationItem> {
                    new SpineAnimationItem {
                        animation = currentEntry.Animation.Name,
                        alpha = 1,
                        track = 0,
                        timeScale = 1,
                        loopType = currentEntry.Loop ? SpineAnimationItem.LoopEnum.Loop : SpineAnimationItem.LoopEnum.Once,
                        loopCount = 1,
                        loopCountMIN = 1,
                        loopCountMAX = 1
                    }
                };
                InitRandomTime();
            } else {
                // The pick is remembered in lastIdleAnimation. If none comes back, the delay is
                // not rolled and keeps its earlier value, which after Reset is 0, so the random
                // animation fires on the first update.
                var first = lastIdleAnimation = idleAnimationItems.GetRandomItem(idlePickupItem);

                if (first!=null) {
                    iAnimationState.AnimationState.ApplySpineAnimationItem(first);
                    InitRandomTime();
                }
            }

            initialized = true;
        }

        public override void Reset() {
            go = lastGo = null;
            initialized = false;
            idlePickupItem = PickupItemEnum.RandomNoRepeat;
            randomPickupItem = PickupItemEnum.RandomNoRepeat;

            randomMinTime = 5f;
            randomMaxTime = 10f;

            onClickPickupItem = PickupItemEnum.RandomNoRepeat;
            idleAnimations = new SpineAnimationItem[0];
            randomAnimations = new SpineAnimationItem[0];
            clickAnimations = new SpineAnimationItem[0];

            idleAnimationItems = new List<SpineAnimationItem>();
            randomAnimationItems = new List<SpineAnimationItem>();
            clickAnimationItems = new List<SpineAnimationItem>();
            lastIdleAnimation = lastRandomAnimation = lastOnClickAnimation = null;

            iAnimationState = null;
            coroutine = null;
            randomTime = 0;
            randomFired = false;
            initialized = false;
        }

        public override void OnEnter() {
            go = this.Fsm.GetOwnerDefaultTarget(gameObject);

            if (!go) {
                this.Finish();
                return;
            }

            if (idleAnimations == null) {
                idleAnimations = new SpineAnimationItem[0];
            }

            if (randomAnimations == null) {
                randomAnimations = new SpineAnimationItem[0];
            }

            if (clickAnimations == null) {
                clickAnimations = new SpineAnimationItem[0];
            }

            idleAnimationItems = new List<SpineAnimationItem>(idleAnimations);
            randomAnimationItems = new List<SpineAnimationItem>(randomAnimations);
            clickAnimationItems = new List<SpineAnimationItem>(clickAnimations);

            initialized = false;
            coroutine = this.StartCoroutine(Init());
        }

        public override void OnUpdate() {
            if (!initialized) {
                return;
            }

            // Example: a 7.3 second delay at a steady 0.02 second frame time runs out after 365
            // frames.
            randomTime -= Time.deltaTime;

            // Only InitRandomTime clears randomFired, so a second random animation waits for the
            // next idle cycle; a null pick still counts as fired.
            if (randomTime <= 0 && !randomFired) {
                randomFired = true;
                var random = randomAnimationItems.GetRandomItem(randomPickupItem);
                if(random==null) {
                    return;
                }
                iAnimationState.AnimationState.ApplySpineAnimationItem(random);
            }
        }

        public override void OnExit() {
            this.StopCoroutine(coroutine);
            // The null check covers an exit that happens before Init fetched the interfaces.
            iAnimationState?.UnsubscribeEvents(HandleStart, null, HandleComplete, HandleEnd);
        }
        
        void HandleEnd(TrackEntry trackEntry) {}

        void HandleComplete(TrackEntry trackEntry) {}

        void HandleStart(TrackEntry trackEntry) {
            if (idleAnimationItems.Count == 0) {
                Debug.LogWarning("No idle animations. You need to have at least one idle animation set.");
                return;
            }

            if (iAnimationState == null) {
                Debug.LogError("SkeletonAnimation is null");
                return;
            }

            if (iAnimationState.AnimationState == null) {
                Debug.LogError("SkeletonAnimation.state is null");
                return;
            }

            // Something is already queued behind this entry, so the idle choice is left to that
            // entry's own start event.
            if (trackEntry.Next != null) {
                return;
            }

            // A start after the random animation fired opens a new cycle with a freshly rolled
            // delay.
            if (randomFired) {
                InitRandomTime();
            }

            var nextIdle = lastIdleAnimation = idleAnimationItems.GetRandomItem(idlePickupItem);

            if (nextIdle!=null) {
                TrackEntry current = iAnimationState.AnimationState.GetCurrent(nextIdle.track);
                if (current == null) {
                    iAnimationState.AnimationState.ApplySpineAnimationItem(nextIdle);
                    return;
                }

                // A looping entry of the same name keeps playing: a looping "idle" with nextIdle
                // "idle" applies nothing, while a non-looping or differently named entry is
                // replaced.
                if (current != null && (!current.Loop || current.Animation.Name != nextIdle.animation)) {
                    iAnimationState.AnimationState.ApplySpineAnimationItem(nextIdle);
                }
            }
        }
    }
}
