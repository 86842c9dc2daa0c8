/*
 * Tests for the Spine helpers and the tutorial arrows, stepped frame by frame in a test engine.
 * Skeleton builds SkeletonData in code with three one-second animations and their events, so FSM
 * actions, event bridges, colour components and animation pickers run against a real
 * AnimationState; Fsm and Item shorten the setup of single-state FSMs and animation items. The
 * arrow tests register prefabs as resources under Arrow paths and set up a perspective main
 * camera. They then check scale, position and destruction after set frame counts. Components whose
 * fields must be set before they start are added while their object is inactive, and the object is
 * activated afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using WelraNo.Extensions;
using WelraNo.Spine;
using Xunit;
using Animation = Spine.Animation;
using Event = Spine.Event;

namespace TFE.Tests
{
    // The Spine helpers: animation actions in an FSM, events to UI, slot colours; and the tutorial arrows.
    public class SpineArrowTests : EngineTest
    {
        // A skeleton whose "fire" animation raises "shoot" half way through.
        static SkeletonAnimation Skeleton(params string[] slots)
        {
            // Builds the data by hand: one root bone, one slot per name, all white at alpha 0.5 so
            // tests can see alpha kept, a default skin, and three 1 s animations. fire raises
            // shoot at 0.5 s; song raises an event named MIDI:60 at 0.2 s, one named note whose
            // string is MIDI:64 at 0.4 s, and shoot at 0.6 s.
            var data = new SkeletonData();
            var root = new BoneData(0, "root");
            data.Bones.Add(root);
            // Each slot's index is the count before it is added, so Slots[i] follows the order of
            // the names passed in.
            foreach (var slot in slots) data.Slots.Add(new SlotData(data.Slots.Count, slot, root) { R = 1, G = 1, B = 1, A = 0.5f });
            data.Skins.Add(new Skin("default"));
            data.DefaultSkin = data.Skins[0];
            var shoot = new EventData("shoot");
            data.Animations.Add(new Animation("idle", 1f));
            data.Animations.Add(new Animation("fire", 1f, new Event(0.5f, shoot)));
            data.Animations.Add(new Animation("song", 1f, new Event(0.2f, new EventData("MIDI:60")), new Event(0.4f, new EventData("note") { String = "MIDI:64" }), new Event(0.6f, shoot)));
            var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            asset.InitializeWithData(data);
            var go = new GameObject("Skeleton");
            var skeleton = go.AddComponent<SkeletonAnimation>();
            skeleton.skeletonDataAsset = asset;
            // After Initialize the AnimationState exists, so callers can set animations at once;
            // every call makes a new GameObject named Skeleton.
            skeleton.Initialize(false);
            return skeleton;
        }

        [Fact]
        public void FsmPlaysTheAnimationAndMovesOnItsSpineEvent()
        {
            var skeleton = Skeleton();
            var play = Made<SpineAnimationAction>();
            play.gameObject = new FsmOwnerDefault();
            // Set with loop off plays fire once on the FSM's own object.
            play.animationCommand = SpineAnimationAction.AnimationCommand.Set;
            play.animationName = "fire";
            play.loop = false;
            var listen = Made<SpineEventAction>();
            listen.gameObject = new FsmOwnerDefault();
            listen.events = new List<SpineEventAction.AnimEvent> { new SpineEventAction.AnimEvent { fsmEvent = new FsmEvent("SHOT"), spineEventName = "shoot" } };
            var fsm = skeleton.gameObject.AddComponent<PlayMakerFSM>();
            fsm.AddState("Play", play, Made<SpineEventAction>(a => a.gameObject = new FsmOwnerDefault()), listen); // one with no events first
            fsm.AddState("Shot");
            fsm.AddTransition("Play", "SHOT", "Shot");

            // At 10 frames fire is current and the FSM is still in Play, before the event at 0.5
            // s; by 40 frames the listener has turned shoot into SHOT and the FSM is in Shot.
            Frames(10);
            Assert.Equal("fire", skeleton.AnimationState.GetCurrent(0).Animation.Name);
            Assert.Equal("Play", fsm.ActiveStateName);
            Frames(30);
            Assert.Equal("Shot", fsm.ActiveStateName);
        }

        [Fact]
        public void SpineEventRunsOnlyTheUIEventsOfItsName()
        {
            var skeleton = Skeleton();
            // Deactivated before AddComponent, so the new component's Awake and OnEnable wait
            // until its events are set and the object is active again.
            skeleton.gameObject.SetActive(false);
            var ui = skeleton.gameObject.AddComponent<SpineEvent2UIEvent>();
            int shots = 0, others = 0;
            var onShoot = new Button.ButtonClickedEvent(); onShoot.AddListener(() => shots++);
            var onOther = new Button.ButtonClickedEvent(); onOther.AddListener(() => others++);
            ui.events = new[] { new SpineEvent2UIEvent.Spine2UI { spineEvent = "shoot", uiEvent = onShoot }, new SpineEvent2UIEvent.Spine2UI { spineEvent = "land", uiEvent = onOther } };
            skeleton.gameObject.SetActive(true);
            Frames(2);
            // fire plays once: shoot fires one time and runs only its own UI event, while the land
            // entry, never raised, runs nothing.
            skeleton.AnimationState.SetAnimation(0, "fire", false);
            Frames(100);
            Assert.Equal(1, shots);
            Assert.Equal(0, others);
        }

        [Fact]
        public void OnlySlotsMatchingTheSuffixOrPatternTakeTheColourKeepingTheirAlpha()
        {
            // Three slots: hull_c ends in c, wing does not, and c_gun has c only at its start.
            var skeleton = Skeleton("hull_c", "wing", "c_gun");
            skeleton.gameObject.SetActive(false);
            var colour = skeleton.gameObject.AddComponent<SpineColorSlotsThatEndWith>();
            // With the component's default ending only hull_c is recoloured, and every slot keeps
            // its 0.5 alpha.
            colour.color = Color.red;
            skeleton.gameObject.SetActive(true);
            Frames(2);
            var slots = skeleton.Skeleton.Slots;
            Assert.Equal(new Color(1, 0, 0, 0.5f), slots[0].GetColor());
            Assert.Equal(new Color(1, 1, 1, 0.5f), slots[1].GetColor());
            Assert.Equal(new Color(1, 1, 1, 0.5f), slots[2].GetColor());

            // Added to an active object, its pattern and colour are set after AddComponent yet
            // apply within 5 frames; ^c_|wing$ matches c_gun and wing, which turn blue, while
            // hull_c matches neither and stays red.
            var regex = skeleton.gameObject.AddComponent<SpineColorSlotsRegEx>();
            regex.regexPattern = "^c_|wing$";
            regex.color = Color.blue;
            Frames(5);
            Assert.Equal(new Color(1, 0, 0, 0.5f), slots[0].GetColor());
            Assert.Equal(new Color(0, 0, 1, 0.5f), slots[1].GetColor());
            Assert.Equal(new Color(0, 0, 1, 0.5f), slots[2].GetColor());
        }

        [Fact]
        public void ArrowPopsInBobsForwardAndShrinksAway()
        {
            var go = new GameObject("Arrow", typeof(MeshFilter), typeof(MeshRenderer));
            go.SetActive(false);
            // Added while inactive so playAudio is off before the script starts.
            var arrow = go.AddComponent<ArrowScript>();
            arrow.playAudio = false;
            go.SetActive(true);
            // From zero scale EffectIn reaches full size within 30 frames, and 48 frames later the
            // arrow has bobbed forward to a local z between 0.9 and 1; EffectOut then shrinks and
            // destroys it within 30 frames, which Unity's == against null reports.
            go.transform.localScale = Vector3.zero;
            arrow.EffectIn();
            Frames(30);
            Assert.Equal(Vector3.one, go.transform.localScale);
            Frames(48);
            Assert.InRange(go.transform.localPosition.z, 0.9f, 1f);
            arrow.EffectOut();
            Frames(30);
            Assert.True(go == null);
        }

        [Fact]
        public void MidiEventsAreLoggedFromTheStringParameterOrTheName()
        {
            var skeleton = Skeleton();
            skeleton.gameObject.SetActive(false);
            // log is set before activation so the listener starts with logging on.
            skeleton.gameObject.AddComponent<SpineMidiEvents>().log = true;
            skeleton.gameObject.SetActive(true);
            var output = new System.IO.StringWriter();
            var console = System.Console.Out;
            // Console output goes to a StringWriter and is restored in finally even if a frame
            // throws, so later tests write to the real console again.
            System.Console.SetOut(output);
            try
            {
                Frames(2);
                skeleton.AnimationState.SetAnimation(0, "song", false);
                Frames(60);
            }
            finally { System.Console.SetOut(console); }
            // song yields MIDI:60 from an event's name and MIDI:64 from the string of the event
            // named note, while shoot is not logged; RemoveEmptyEntries drops the empty piece
            // after the last newline.
            Assert.Equal(new[] { "MIDI:60", "MIDI:64" }, output.ToString().Split(System.Environment.NewLine, System.StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void RandomPicksNeverRepeatAndCyclesUseEveryItemBeforeAgain()
        {
            // Each mode starts from a fresh array of three items, since the Cycle check expects
            // picking to begin at the first item.
            SpineAnimationItem[] Items() => new[] { new SpineAnimationItem { animation = "a" }, new SpineAnimationItem { animation = "b" }, new SpineAnimationItem { animation = "c" } };
            var items = Items();
            string last = null;
            for (int i = 0; i < 30; i++)
            {
                // Thirty no-repeat picks from three items, each one different from the one before.
                var pick = items.GetRandomItem(PickupItemEnum.RandomNoRepeat).animation;
                Assert.NotEqual(last, pick);
                last = pick;
            }
            items = Items();
            // Cycle returns the items in order and wraps after the last; CycleRandom's first three
            // picks are all different, so every item is used before any comes back.
            Assert.Equal(new[] { "a", "b", "c", "a" }, new[] { 0, 1, 2, 3 }.Select(_ => items.GetRandomItem(PickupItemEnum.Cycle).animation));
            items = Items();
            Assert.Equal(3, new[] { 0, 1, 2 }.Select(_ => items.GetRandomItem(PickupItemEnum.CycleRandom).animation).Distinct().Count());
        }

        // Arrow caches the first "Arrow/arrow" it loads, so every test registers the same one.
        static void ArrowPrefab() => EngineHost.RegisterResource("Arrow/arrow", EngineHost.Prefab(() =>
        {
            // The prefab carries the AudioSource that the pop-sound test checks, with playAudio
            // off on the prefab itself.
            var prefab = new GameObject("arrow", typeof(MeshFilter), typeof(MeshRenderer), typeof(AudioSource));
            prefab.AddComponent<ArrowScript>().playAudio = false;
            return prefab;
        }));

        // A perspective main camera 10 units before the z = 0 plane: 108 pixels there are 1.155 units.
        static void PerspectiveCamera()
        {
            // With Unity's default 60° field of view the view at z = 0 is 2·10·tan 30° ≈ 11.55
            // units tall; a tenth of that, 1.155, matches 108 pixels on a 1080-pixel-tall screen.
            var camera = new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 0, -10);
            camera.GetComponent<Camera>().orthographic = false;
        }

        [Fact]
        public void ArrowActionShowsAnArrowOnTheOwnerAndHidesItOnExit()
        {
            ArrowPrefab();
            // The ship's arrow moves by 1 and has destroyOnExit, so leaving Show must remove it.
            var show = Made<Arrow>();
            show.gameObject = new FsmOwnerDefault();
            show.move = 1f;
            show.destroyOnExit = true;
            var ship = new GameObject("Ship");
            var fsm = ship.AddComponent<PlayMakerFSM>();
            fsm.AddState("Show", show);
            fsm.AddState("Hide");
            fsm.AddTransition("Show", "HIDE", "Hide");
            PerspectiveCamera();
            var mark = new GameObject("Mark");
            mark.transform.position = new Vector3(3, 0, 0);
            // Two arrows run in one state of the mark's FSM: one on the mark, 108 pixels up,
            // expected at (3, 1.155, 0); one at a normalized screen point with a pixel offset,
            // found later under the object named Point.
            Fsm(mark, Made<Arrow>(a => { a.gameObject = new FsmOwnerDefault(); a.pixelOffset = true; a.offset = new Vector3(0, 108, 0); }),
                Made<Arrow>(a => { a.pointScreenPixel = a.normalized = a.pixelOffset = true; a.screenPoint = new Vector3(0.75f, -0.5f, 10); a.offset = new Vector3(0.1f, 0, 0); }));

            // After 30 frames the ship's arrow has popped in to full scale; positions are compared
            // within 0.01.
            Frames(30);
            var arrow = ship.GetComponentInChildren<ArrowScript>();
            Assert.Equal(Vector3.one, arrow.transform.localScale);
            Assert.True(Vector3.Distance(new Vector3(3, 1.155f, 0), mark.GetComponentInChildren<ArrowScript>().transform.position) < 0.01f);
            Assert.True(Vector3.Distance(new Vector3(3.079f, 0, 0), GameObject.Find("Point").GetComponentInChildren<ArrowScript>().transform.position) < 0.01f);
            // HIDE leaves Show, and within 30 frames the arrow object is destroyed.
            fsm.SendEvent("HIDE");
            Frames(30);
            Assert.True(arrow == null);
        }

        /// <summary>
        /// Puts every given action, in order, into one state named Run on the owner.
        /// </summary>
        static PlayMakerFSM Fsm(GameObject owner, params FsmStateAction[] actions)
        {
            var fsm = owner.AddComponent<PlayMakerFSM>();
            fsm.AddState("Run", actions);
            return fsm;
        }

        /// <summary>
        /// An item with an animation name, a set or add command and a loop type.
        /// </summary>
        static SpineAnimationItem Item(string animation, SpineAnimationItem.CommandEnum command, SpineAnimationItem.LoopEnum loop) =>
            new SpineAnimationItem { animation = animation, command = command, loopType = loop };

        [Fact]
        public void StopActionQueuesTheEmptyAnimationCountingItsDelayFromNow()
        {
            var skeleton = Skeleton();
            // idle loops on track 0 for 30 frames before the stop action starts.
            skeleton.AnimationState.SetAnimation(0, "idle", true);
            Frames(30);
            var stop = Made<SpineAnimationStopAction>();
            stop.gameObject = new FsmOwnerDefault();
            // Add with FromNow queues the empty animation 0.25 s after the action runs; with mix 0
            // the track is plainly empty after it, so idle still plays 12 frames later and track 0
            // has no entry 22 frames later.
            stop.animationCommand = SpineAnimationStopAction.AnimationCommand.Add;
            stop.delayType = SpineDelayType.FromNow;
            stop.delay = 0.25f;
            stop.track = 0;
            stop.mix = 0f;
            Fsm(skeleton.gameObject, stop);
            Frames(12);
            Assert.Equal("idle", skeleton.AnimationState.GetCurrent(0).Animation.Name);
            Frames(10);
            Assert.Null(skeleton.AnimationState.GetCurrent(0));

            skeleton.AnimationState.SetAnimation(0, "idle", true);
            skeleton.AnimationState.SetAnimation(2, "idle", true); // track 1 left empty
            // This stop has no track assigned and is expected to empty both track 0 and track 2
            // across the empty track 1, with its FSM reaching Done.
            var all = Run(skeleton.gameObject, Made<SpineAnimationStopAction>(a => { a.gameObject = new FsmOwnerDefault(); a.animationCommand = SpineAnimationStopAction.AnimationCommand.Set; a.mix = 0f; }));
            var bare = Run(new GameObject("Bare"), Made<SpineAnimationStopAction>(a => a.gameObject = new FsmOwnerDefault())); // no skeleton: nothing to stop
            Frames(5);
            Assert.Equal(("Done", "Done", null, null), (all.ActiveStateName, bare.ActiveStateName, skeleton.AnimationState.GetCurrent(0), skeleton.AnimationState.GetCurrent(2)));
        }

        [Fact]
        public void ConditionFiresOnTheCountedCompletionOfItsAnimationOnly()
        {
            var skeleton = Skeleton();
            // fire loops on track 0 and idle on track 1; idle's completions must not count toward
            // the condition.
            skeleton.AnimationState.SetAnimation(0, "fire", true);
            skeleton.AnimationState.SetAnimation(1, "idle", true);
            var wait = Made<SpineEventConditionAction>();
            wait.gameObject = new FsmOwnerDefault();
            wait.eventType = SpineEventConditionAction.EventType.Complete;
            wait.animationName = "fire";
            // Two completions of the 1 s fire are needed: after 90 frames one has happened, the
            // counter reads 1 and the FSM is still in Run; 40 frames later the second raises DONE.
            wait.loopCount = 2;
            wait.conditionEvent = new FsmEvent("DONE");
            // An event action with no events, only the FsmInt the test reads as the loop count.
            var loops = Made<SpineEventAction>(a => { a.gameObject = new FsmOwnerDefault(); a.loopCount = new FsmInt(); });
            var fsm = Fsm(skeleton.gameObject, wait, loops);
            fsm.AddState("Done");
            fsm.AddTransition("Run", "DONE", "Done");
            Frames(90);
            Assert.Equal(("Run", 1), (fsm.ActiveStateName, loops.loopCount.Value));
            Frames(40);
            Assert.Equal("Done", fsm.ActiveStateName);
        }

        [Fact]
        public void RandomActionPlaysAnExtraAfterItsDelayThenReturnsToTheIdle()
        {
            var skeleton = Skeleton();
            var random = Made<SpineRandomAnimationAction>();
            random.gameObject = new FsmOwnerDefault();
            // One looped idle that is added and one once-only fire that is set; min and max both 2
            // s make the extra's delay exact.
            random.idleAnimations = new[] { Item("idle", SpineAnimationItem.CommandEnum.Add, SpineAnimationItem.LoopEnum.Loop) };
            random.randomAnimations = new[] { Item("fire", SpineAnimationItem.CommandEnum.Set, SpineAnimationItem.LoopEnum.Once) };
            random.randomMinTime = random.randomMaxTime = 2f;
            Fsm(skeleton.gameObject, random);
            string Playing() => skeleton.AnimationState.GetCurrent(0)?.Animation.Name;
            // At 110 frames idle plays, by 130 fire has replaced it, and 60 frames later, after
            // fire's one second, idle is back.
            Frames(110);
            Assert.Equal("idle", Playing());
            Frames(20);
            Assert.Equal("fire", Playing());
            Frames(60);
            Assert.Equal("idle", Playing());
        }

        [Fact]
        public void TapPlaysOneClickAnimationPerPressThenTheIdleComesBack()
        {
            var skeleton = Skeleton();
            skeleton.gameObject.SetActive(false);
            var random = skeleton.gameObject.AddComponent<SpineRandomAnimation>();
            random.idleAnimationItems = new[] { Item("idle", SpineAnimationItem.CommandEnum.Add, SpineAnimationItem.LoopEnum.Loop) };
            // No random items, so only idle and the click animation can play; all are set while
            // inactive so they are in place when the component starts.
            random.randomAnimationItems = new SpineAnimationItem[0];
            random.onClickAnimationItems = new[] { Item("fire", SpineAnimationItem.CommandEnum.Set, SpineAnimationItem.LoopEnum.Once) };
            skeleton.gameObject.SetActive(true);
            Frames(10);
            Assert.Equal("idle", skeleton.AnimationState.GetCurrent(0).Animation.Name);
            // The touch is handled synchronously: fire is current with no frame stepped.
            HedgehogTeam.EasyTouch.EasyTouch.RaiseTouchDown(skeleton.gameObject);
            var fire = skeleton.AnimationState.GetCurrent(0);
            Assert.Equal("fire", fire.Animation.Name);
            Frames(30);
            // A second press with no release in between leaves the same fire entry; 40 frames
            // later fire has ended and idle is back.
            HedgehogTeam.EasyTouch.EasyTouch.RaiseTouchDown(skeleton.gameObject);
            Assert.Same(fire, skeleton.AnimationState.GetCurrent(0));
            Frames(40);
            Assert.Equal("idle", skeleton.AnimationState.GetCurrent(0).Animation.Name);
            // A release counts even off the object or while the component is disabled: after each,
            // the next press starts a new fire entry.
            HedgehogTeam.EasyTouch.EasyTouch.RaiseTouchUp(null); // released off the object
            HedgehogTeam.EasyTouch.EasyTouch.RaiseTouchDown(skeleton.gameObject);
            fire = skeleton.AnimationState.GetCurrent(0);
            Assert.Equal("fire", fire.Animation.Name);
            random.enabled = false; // released while the component is off
            HedgehogTeam.EasyTouch.EasyTouch.RaiseTouchUp(skeleton.gameObject);
            random.enabled = true;
            HedgehogTeam.EasyTouch.EasyTouch.RaiseTouchDown(skeleton.gameObject);
            Assert.NotSame(fire, skeleton.AnimationState.GetCurrent(0));
        }

        [Fact]
        public void BoneActionWritesOnlyTheBoundSettings()
        {
            var go = new GameObject("Bone");
            var bone = go.AddComponent<SkeletonUtilityBone>();
            // position is on before the action runs; the action sets the mode to Override, turns
            // rotation on and sets alpha 0.5, and afterwards position is still on beside rotation
            // and zPosition while scale is off.
            bone.position = true;
            var set = Made<SpineSkeletonBoneAction>();
            set.gameObject = new FsmOwnerDefault();
            set.setMode = true;
            set.mode = SkeletonUtilityBone.Mode.Override;
            set.rotation = true;
            set.overrideAlpha = 0.5f;
            Fsm(go, set);
            Frames(2);
            Assert.Equal(SkeletonUtilityBone.Mode.Override, bone.mode);
            Assert.True(bone.position && bone.rotation && bone.zPosition);
            Assert.False(bone.scale);
            Assert.Equal(0.5f, bone.overrideAlpha);
        }

        [Fact]
        public void SlotActionTintsAtOnceAndSwapsTheAttachmentAfterItsDelay()
        {
            var skeleton = Skeleton("hull", "gun");
            var skin = skeleton.Skeleton.Data.DefaultSkin;
            // Both attachments go on slot index 1, gun, and gun_small shows first.
            skin.SetAttachment(1, "gun_small", new Attachment("gun_small"));
            skin.SetAttachment(1, "gun_big", new Attachment("gun_big"));
            skeleton.Skeleton.SetAttachment("gun", "gun_small");
            var tint = Made<SpineSlotAction>();
            tint.gameObject = new FsmOwnerDefault();
            // The colour command applies at once, so hull is green by 20 frames; the swap has no
            // command set and a 0.5 s delay, so gun_small still shows at 20 frames and gun_big by
            // 40.
            tint.command = SpineSlotAction.CommandEnum.color;
            tint.slotName = "hull";
            tint.color = Color.green;
            var swap = Made<SpineSlotAction>();
            swap.gameObject = new FsmOwnerDefault();
            swap.slotName = "gun";
            swap.attachmentName = "gun_big";
            swap.delay = 0.5f;
            Fsm(skeleton.gameObject, tint, swap);
            Frames(20);
            Assert.Equal(Color.green, skeleton.Skeleton.Slots[0].GetColor());
            Assert.Equal("gun_small", skeleton.Skeleton.Slots[1].Attachment.Name);
            Frames(20);
            Assert.Equal("gun_big", skeleton.Skeleton.Slots[1].Attachment.Name);
        }

        [Fact]
        public void PartPlaysItsOneShotThenLoopReturnsFromAFunctionAndStaysDestroyed()
        {
            var skeleton = Skeleton();
            // Adds 0.5 s animations named part/state; gun/active belongs to another part and must
            // not be picked for ship.
            foreach (var name in new[] { "gun/active", "ship/active", "ship/active_loop", "ship/destroy", "ship/function1", "ship/inactive", "ship/inactive_loop" })
                skeleton.Skeleton.Data.Animations.Add(new Animation(name, 0.5f));
            skeleton.gameObject.SetActive(false);
            var part = skeleton.gameObject.AddComponent<TFESpineAnimation>();
            part.partName = "ship";
            skeleton.gameObject.SetActive(true);
            // The part plays on track 1.
            string Playing() => skeleton.AnimationState.GetCurrent(1)?.Animation.Name;
            Frames(2);
            // On start it plays ship/inactive once, then ship/inactive_loop by 40 frames.
            Assert.Equal("ship/inactive", Playing());
            Frames(40);
            Assert.Equal("ship/inactive_loop", Playing());
            // Activate switches to ship/active at once; Function1 shows within 2 frames and
            // returns to ship/active once its half second ends.
            part.PlayAnimation(TFESpineAnimation.AnimationState.Activate);
            Assert.Equal("ship/active", Playing());
            Frames(40);
            part.PlayAnimation(TFESpineAnimation.AnimationState.Function1);
            Frames(2);
            Assert.Equal("ship/function1", Playing());
            Frames(40);
            Assert.Equal("ship/active", Playing());
            // After Destroy, a later Activate is ignored and ship/destroy stays.
            part.PlayAnimation(TFESpineAnimation.AnimationState.Destroy);
            part.PlayAnimation(TFESpineAnimation.AnimationState.Activate);
            Assert.Equal("ship/destroy", Playing());
        }

        [Fact]
        public void FollowerTakesTheSlotColourOrOnlyItsAlpha()
        {
            var skeleton = Skeleton("glow");
            skeleton.gameObject.SetActive(false);
            var follow = skeleton.gameObject.AddComponent<SpineFollowSlotColor>();
            follow.slotName = "glow";
            // glow starts white at alpha 0.5; with onlyAlpha the red sprite keeps its colour and
            // takes only the 0.5.
            follow.onlyAlpha = true;
            follow.spriteRenderer = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            follow.spriteRenderer.color = Color.red;
            skeleton.gameObject.SetActive(true);
            Frames(2);
            Assert.Equal(new Color(1, 0, 0, 0.5f), follow.spriteRenderer.color);
            // After the slot turns green at 0.25 with onlyAlpha off, one frame copies the whole
            // colour.
            skeleton.Skeleton.Slots[0].SetColor(new Color(0, 1, 0, 0.25f));
            follow.onlyAlpha = false;
            Frames(1);
            Assert.Equal(new Color(0, 1, 0, 0.25f), follow.spriteRenderer.color);
        }

        [Fact]
        public void ArrowInitGivesLaterArrowsTheirPopSound()
        {
            ArrowPrefab();
            // Init is listed before show in the same state, so the arrow that show creates plays
            // the pop clip.
            var init = Made<ArrowInit>();
            init.owner = new FsmOwnerDefault();
            init.defaultAudioClip = AudioClip.Create("pop", 44100, 1, 44100, false);
            var show = Made<Arrow>();
            show.gameObject = new FsmOwnerDefault();
            var fsm = Run(new GameObject("Ship"), init, show);
            // The clip is held in the static Arrow._defaultAudioClip, which outlives this test;
            // the finally clears it so arrows in other tests stay silent.
            try
            {
                Frames(5);
                Assert.True(fsm.GetComponentInChildren<ArrowScript>().GetComponent<AudioSource>().isPlaying);
            }
            finally { Arrow._defaultAudioClip = null; }
        }

        [Fact]
        public void Arrow2DPointsAtItsOwnerPopsInBobsAndShrinksAwayOnExit()
        {
            // A SpriteRenderer with an ArrowScript2D whose audio is off and whose renderer field
            // points at its own renderer.
            EngineHost.RegisterResource("Arrow/arrow2D", EngineHost.Prefab(() =>
            {
                var prefab = new GameObject("arrow2D", typeof(SpriteRenderer));
                var script = prefab.AddComponent<ArrowScript2D>();
                script.playAudio = false;
                script.spriteRenderer = prefab.GetComponent<SpriteRenderer>();
                return prefab;
            }));
            var show = Made<Arrow2D>();
            show.gameObject = new FsmOwnerDefault();
            // With the ship at (3, 0, 0) and offset (0, 2, 0) the arrow sits at (3, 2, 0) pointing
            // down at the ship and tinted red; move 0.5 makes it bob to y 2.5 by 60 frames later.
            show.offset = new Vector3(0, 2, 0);
            show.move = 0.5f;
            show.color = Color.red;
            show.destroyOnExit = true;
            show.effectOutTime = 1f;
            // Bound to the FSM variable arrow: it holds the spawned arrow while Show is active and
            // is null as soon as HIDE is sent.
            show.arrowObject = new FsmGameObject { UseVariable = true, Name = "arrow" };
            var ship = new GameObject("Ship");
            ship.transform.position = new Vector3(3, 0, 0);
            var fsm = ship.AddComponent<PlayMakerFSM>();
            fsm.AddState("Show", show);
            fsm.AddState("Hide");
            fsm.AddTransition("Show", "HIDE", "Hide");
            PerspectiveCamera();
            var mark = new GameObject("Mark");
            mark.transform.position = new Vector3(-3, 0, 0);
            // The same checks as the 3D test, with the mark at (-3, 0, 0), so 108 pixels up lands
            // at y 1.155.
            Fsm(mark, Made<Arrow2D>(a => { a.gameObject = new FsmOwnerDefault(); a.pixelOffset = true; a.offset = new Vector3(0, 108, 0); }),
                Made<Arrow2D>(a => { a.pointScreenPixel = a.normalized = a.pixelOffset = true; a.screenPoint = new Vector3(0.75f, -0.5f, 10); a.offset = new Vector3(0.1f, 0, 0); }));

            Frames(20);
            Assert.True(Vector3.Distance(new Vector3(-3, 1.155f, 0), mark.GetComponentInChildren<ArrowScript2D>().transform.position) < 0.01f);
            Assert.True(Vector3.Distance(new Vector3(3.079f, 0, 0), GameObject.Find("Point").GetComponentInChildren<ArrowScript2D>().transform.position) < 0.01f);
            var arrow = ship.GetComponentInChildren<ArrowScript2D>();
            Assert.Same(arrow.gameObject, show.arrowObject.Value);
            Assert.Equal(Vector3.one, arrow.transform.localScale);
            Assert.True(Vector3.Distance(new Vector3(3, 2, 0), arrow.transform.position) < 0.001f);
            Assert.Equal(-1f, arrow.transform.up.y, 3);
            Assert.Equal(Color.red, arrow.spriteRenderer.color);
            Frames(60);
            Assert.Equal(2.5f, arrow.transform.position.y, 2);
            fsm.SendEvent("HIDE");
            Assert.Null(show.arrowObject.Value);
            // With effectOutTime 1 s the arrow is still shrinking 20 frames after HIDE and gone 70
            // frames after it.
            Frames(20);
            Assert.False(arrow == null); // shrinking over its out time
            Frames(50);
            Assert.True(arrow == null);
        }

        [Fact]
        public void Arrow2DActionPlacesATintedArrowByTheClockAfterItsDelay()
        {
            EngineHost.RegisterResource("Arrow/Arrow2DAction", EngineHost.Prefab(() =>
            {
                // The arrow prefab is a skeleton with bg and shadow slots, the shadow slot showing
                // its attachment from setup so the shadow option has something to clear.
                var skeleton = Skeleton("bg", "shadow");
                skeleton.Skeleton.Data.Slots[1].AttachmentName = "shadow";
                skeleton.Skeleton.Data.DefaultSkin.SetAttachment(1, "shadow", new Attachment("shadow"));
                var arrow = skeleton.gameObject.AddComponent<Arrow2DObject>();
                arrow.skeletonAnimation = skeleton;
                arrow.background = "bg";
                arrow.shadow = "shadow";
                return skeleton.gameObject;
            }));
            var show = Made<Arrow2DAction>();
            show.gameObject = new FsmOwnerDefault();
            // Clock Three with offset 1 from the ship at (2, 0, 0) is expected at x 3, rotated to
            // z 270; bg is tinted red and shadow off clears the shadow attachment.
            show.clock = Arrow2DAction.ClockEnum.Three;
            show.offset = 1f;
            show.color = Color.red;
            show.shadow = false;
            // With the 0.2 s delay no arrow exists after 6 frames, and one does after 16.
            show.delay = 0.2f;
            var ship = new GameObject("Ship");
            ship.transform.position = new Vector3(2, 0, 0);
            Fsm(ship, show);

            Frames(6);
            Assert.Null(ship.GetComponentInChildren<Arrow2DObject>());
            Frames(10);
            var arrow = ship.GetComponentInChildren<Arrow2DObject>();
            Assert.Equal(270f, arrow.transform.eulerAngles.z, 3);
            Assert.Equal(3f, arrow.transform.position.x, 3);
            var skeletonNow = arrow.skeletonAnimation.Skeleton;
            Assert.Equal(Color.red, skeletonNow.FindSlot("bg").GetColor());
            Assert.Null(skeletonNow.FindSlot("shadow").Attachment);

            // DoCreate restarts the pop from zero scale to full size within 20 frames; DoDestroy
            // removes the object within 20 frames.
            arrow.DoCreate(new Vector3(5, 5, 0));
            Assert.Equal(Vector3.zero, arrow.transform.localScale);
            Frames(20);
            Assert.Equal(Vector3.one, arrow.transform.localScale);
            arrow.DoDestroy();
            Frames(20);
            Assert.True(arrow == null);
        }

        [Fact]
        public void ClickingASkeletonsBoxSelectsItsOverlay()
        {
            var camera = new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 0, -10);
            var skeleton = Skeleton();
            // The overlay colour is read from GUI.backgroundColor and starts at its unselected
            // value.
            skeleton.gameObject.AddComponent<SpineBoundingBox>();
            Frames(2);
            Assert.Equal(Color.white.A(0.1f), GUI.backgroundColor);
            // Each click is a press in one frame and a release in the next; at (700, 540) it
            // misses the skeleton's box and nothing changes, at (960, 540) it hits and the overlay
            // turns blue.
            EngineHost.SetMouse(new Vector3(700, 540, 0), true);
            Frames(1);
            EngineHost.SetMouse(new Vector3(700, 540, 0), false);
            Frames(1);
            Assert.Equal(Color.white.A(0.1f), GUI.backgroundColor);
            EngineHost.SetMouse(new Vector3(960, 540, 0), true);
            Frames(1);
            EngineHost.SetMouse(new Vector3(960, 540, 0), false);
            Frames(1);
            Assert.Equal(Color.blue.A(0.35f), GUI.backgroundColor);
        }

        [Fact]
        public void QueuedDelayCountsFromTheLastStartOrFromNow()
        {
            var skeleton = Skeleton();
            // Both tracks loop idle for 30 frames before the actions each add fire with a 0.75 s
            // delay.
            skeleton.AnimationState.SetAnimation(0, "idle", true);
            skeleton.AnimationState.SetAnimation(1, "idle", true);
            Frames(30);
            SpineAnimationAction Queue(int track, SpineDelayType type)
            {
                var add = Made<SpineAnimationAction>();
                add.gameObject = new FsmOwnerDefault();
                add.animationCommand = SpineAnimationAction.AnimationCommand.Add;
                add.animationName = "fire";
                add.loop = false;
                add.track = track;
                add.delay = 0.75f;
                add.delayType = type;
                return add;
            }
            // Track 0 counts the delay from idle's start 30 frames earlier, so 24 frames later
            // fire is current there while track 1, counting from now, still plays idle; 30 frames
            // after that fire has started on track 1 too.
            Fsm(skeleton.gameObject, Queue(0, SpineDelayType.SinceLastQueuedAnimationStartTime), Queue(1, SpineDelayType.FromNow));
            string Playing(int track) => skeleton.AnimationState.GetCurrent(track).Animation.Name;
            Frames(24);
            Assert.Equal(new[] { "fire", "idle" }, new[] { Playing(0), Playing(1) });
            Frames(30);
            Assert.Equal("fire", Playing(1));
        }
    }
}
