using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using WelraNo.Spine;
using Xunit;
using Animation = Spine.Animation;
using Event = Spine.Event;

namespace TFE.Tests
{
    // J18 Spine helpers: animation actions in an FSM, events to UI, slot colours. J19 tutorial arrows.
    public class SpineArrowTests : EngineTest
    {
        // A skeleton whose "fire" animation raises "shoot" half way through.
        static SkeletonAnimation Skeleton(params string[] slots)
        {
            var data = new SkeletonData();
            var root = new BoneData(0, "root");
            data.Bones.Add(root);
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
            skeleton.Initialize(false);
            return skeleton;
        }

        static T Made<T>() where T : FsmStateAction, new()
        {
            var action = new T();
            action.Reset();
            return action;
        }

        [Fact]
        public void FsmPlaysTheAnimationAndMovesOnItsSpineEvent()
        {
            var skeleton = Skeleton();
            var play = Made<SpineAnimationAction>();
            play.gameObject = new FsmOwnerDefault();
            play.animationCommand = SpineAnimationAction.AnimationCommand.Set;
            play.animationName = "fire";
            play.loop = false;
            var listen = Made<SpineEventAction>();
            listen.gameObject = new FsmOwnerDefault();
            listen.events = new List<SpineEventAction.AnimEvent> { new SpineEventAction.AnimEvent { fsmEvent = new FsmEvent("SHOT"), spineEventName = "shoot" } };
            var fsm = skeleton.gameObject.AddComponent<PlayMakerFSM>();
            fsm.AddState("Play", play, listen);
            fsm.AddState("Shot");
            fsm.AddTransition("Play", "SHOT", "Shot");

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
            skeleton.gameObject.SetActive(false);
            var ui = skeleton.gameObject.AddComponent<SpineEvent2UIEvent>();
            int shots = 0, others = 0;
            var onShoot = new Button.ButtonClickedEvent(); onShoot.AddListener(() => shots++);
            var onOther = new Button.ButtonClickedEvent(); onOther.AddListener(() => others++);
            ui.events = new[] { new SpineEvent2UIEvent.Spine2UI { spineEvent = "shoot", uiEvent = onShoot }, new SpineEvent2UIEvent.Spine2UI { spineEvent = "land", uiEvent = onOther } };
            skeleton.gameObject.SetActive(true);
            Frames(2);
            skeleton.AnimationState.SetAnimation(0, "fire", false);
            Frames(100);
            Assert.Equal(1, shots);
            Assert.Equal(0, others);
        }

        [Fact]
        public void OnlySlotsMatchingTheSuffixOrPatternTakeTheColourKeepingTheirAlpha()
        {
            var skeleton = Skeleton("hull_c", "wing", "c_gun");
            skeleton.gameObject.SetActive(false);
            var colour = skeleton.gameObject.AddComponent<SpineColorSlotsThatEndWith>();
            colour.color = Color.red;
            skeleton.gameObject.SetActive(true);
            Frames(2);
            var slots = skeleton.Skeleton.Slots;
            Assert.Equal(new Color(1, 0, 0, 0.5f), slots[0].GetColor());
            Assert.Equal(new Color(1, 1, 1, 0.5f), slots[1].GetColor());
            Assert.Equal(new Color(1, 1, 1, 0.5f), slots[2].GetColor());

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
            var arrow = go.AddComponent<ArrowScript>();
            arrow.playAudio = false;
            go.SetActive(true);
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
            skeleton.gameObject.AddComponent<SpineMidiEvents>().log = true;
            skeleton.gameObject.SetActive(true);
            var output = new System.IO.StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                Frames(2);
                skeleton.AnimationState.SetAnimation(0, "song", false);
                Frames(60);
            }
            finally { System.Console.SetOut(console); }
            Assert.Equal(new[] { "MIDI:60", "MIDI:64" }, output.ToString().Split(System.Environment.NewLine, System.StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void RandomPicksNeverRepeatAndCyclesUseEveryItemBeforeAgain()
        {
            SpineAnimationItem[] Items() => new[] { new SpineAnimationItem { animation = "a" }, new SpineAnimationItem { animation = "b" }, new SpineAnimationItem { animation = "c" } };
            var items = Items();
            string last = null;
            for (int i = 0; i < 30; i++)
            {
                var pick = items.GetRandomItem(PickupItemEnum.RandomNoRepeat).animation;
                Assert.NotEqual(last, pick);
                last = pick;
            }
            items = Items();
            Assert.Equal(new[] { "a", "b", "c", "a" }, new[] { 0, 1, 2, 3 }.Select(_ => items.GetRandomItem(PickupItemEnum.Cycle).animation));
            items = Items();
            Assert.Equal(3, new[] { 0, 1, 2 }.Select(_ => items.GetRandomItem(PickupItemEnum.CycleRandom).animation).Distinct().Count());
        }

        [Fact]
        public void ArrowActionShowsAnArrowOnTheOwnerAndHidesItOnExit()
        {
            EngineHost.RegisterResource("Arrow/arrow", EngineHost.Prefab(() =>
            {
                var prefab = new GameObject("arrow", typeof(MeshFilter), typeof(MeshRenderer));
                prefab.AddComponent<ArrowScript>().playAudio = false;
                return prefab;
            }));
            var show = Made<Arrow>();
            show.gameObject = new FsmOwnerDefault();
            show.move = 1f;
            show.destroyOnExit = true;
            var ship = new GameObject("Ship");
            var fsm = ship.AddComponent<PlayMakerFSM>();
            fsm.AddState("Show", show);
            fsm.AddState("Hide");
            fsm.AddTransition("Show", "HIDE", "Hide");

            Frames(30);
            var arrow = ship.GetComponentInChildren<ArrowScript>();
            Assert.Equal(Vector3.one, arrow.transform.localScale);
            fsm.SendEvent("HIDE");
            Frames(30);
            Assert.True(arrow == null);
        }
    }
}
