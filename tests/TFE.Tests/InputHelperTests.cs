/*
 * Drives the pointer, touch and mouse helpers with input injected through EngineHost and
 * EasyTouch. Each test checks where objects move, which Spine animations play and which messages
 * reach a receiving object. A camera tagged MainCamera is made where a helper maps the pointer to
 * world space.
 */
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace TFE.Tests
{
    // The pointer hand, touch, wheel and mouse-look helpers.
    public class InputHelperTests : EngineTest
    {
        /// <summary>
        /// Records each Tapped or OnScroll argument in arrival order; the methods are private, so
        /// senders reach them by message name rather than by direct calls.
        /// </summary>
        public class Receiver : MonoBehaviour
        {
            public readonly List<object> got = new List<object>();
            void Tapped(GameObject from) { got.Add(from); }
            void OnScroll(float value) { got.Add(value); }
        }

        static void MainCamera()
        {
            var cam = new GameObject("Main Camera", typeof(Camera));
            // The tag lets Camera.main find it, and sitting 10 units back it faces the plane at z
            // 0.
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
        }

        [Fact]
        public void HandFollowsThePointerAndAnimatesClicksOnlyWhileVisible()
        {
            MainCamera();
            var data = new SkeletonData();
            foreach (var n in new[] { "show", "hide", "down", "downIdle", "up", "upIdle" }) data.Animations.Add(new Spine.Animation(n, 0.5f));
            var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            asset.InitializeWithData(data);
            var go = new GameObject("Hand");
            go.AddComponent<SkeletonAnimation>().skeletonDataAsset = asset;
            var hand = go.AddComponent<ForieroHand>();
            hand.show = "show"; hand.hide = "hide"; hand.clickDown = "down"; hand.downIdle = "downIdle"; hand.clickUp = "up"; hand.upIdle = "upIdle";
            hand.mouseFollow2D = go.AddComponent<MouseFollow2D>();
            var state = go.GetComponent<SkeletonAnimation>().AnimationState;

            EngineHost.SetMouse(new Vector3(1920, 540, 0), false);
            Frames(1);
            Assert.True(hand.DoToggle());
            Assert.Equal("show", state.GetCurrent(0).Animation.Name);
            // The pointer at the screen's right edge puts the hand at 5 × 1920 / 1080 ≈ 8.889 on
            // x, and at the centre it is at 0.
            Assert.Equal(5f * 1920 / 1080, go.transform.position.x, 3);

            EngineHost.SetMouse(new Vector3(960, 540, 0), true);
            Frames(1);
            Assert.Equal("down", state.GetCurrent(0).Animation.Name);
            // A press plays down once and queues downIdle after it on the same track.
            Assert.Equal("downIdle", state.GetCurrent(0).Next.Animation.Name);
            Assert.Equal(0f, go.transform.position.x, 3);

            // The second toggle hides the hand, so the release plays hide instead of the up
            // animation.
            Assert.False(hand.DoToggle());
            EngineHost.SetMouse(new Vector3(960, 540, 0), false);
            Frames(1);
            Assert.Equal("hide", state.GetCurrent(0).Animation.Name);
        }

        [Fact]
        public void EasyTouchCallsTheTargetOnlyForTouchesOnItsObject()
        {
            var receiver = new GameObject("Menu").AddComponent<Receiver>();
            var button = new GameObject("Button");
            var touch = button.AddComponent<ForieroEasyTouch>();
            touch.tap = true;
            touch.methodCall = "Tapped";
            touch.target = receiver.gameObject;
            Frames(1);

            // A tap on another object and a touch that is not a tap are both ignored; only the tap
            // on the button arrives, with the button as its argument.
            EasyTouch.RaiseSimpleTap(receiver.gameObject);
            EasyTouch.RaiseTouchDown(button);
            EasyTouch.RaiseSimpleTap(button);
            Assert.Equal(new object[] { button }, receiver.got);

            Object.Destroy(button);
            Frames(1);
            // Once its object is destroyed, the helper no longer forwards taps for it.
            EasyTouch.RaiseSimpleTap(button);
            Assert.Single(receiver.got);
        }

        [Fact]
        public void WheelAndMouseLookStayWithinTheirLimits()
        {
            var receiver = new GameObject("List").AddComponent<Receiver>();
            var scroll = receiver.gameObject.AddComponent<ForieroMouseScroll>();
            scroll.target = receiver.gameObject;
            var look = new GameObject("Head").AddComponent<MouseLook>();
            look.axes = MouseLook.RotationAxes.MouseY;
            Frames(1);

            EngineHost.ScrollMouse(1f);
            EngineHost.SetMouse(new Vector3(0, 100, 0), false);
            // Two hundred frames of scrolling and upward mouse movement reach the limits: position
            // 1, a last OnScroll value of 1, and 300°, which is −60° of pitch.
            Frames(200);
            Assert.Equal(1f, scroll.currentPos, 3);
            Assert.Equal(1f, (float)receiver.got[receiver.got.Count - 1], 3);
            Assert.Equal(300f, look.transform.localEulerAngles.x, 2);
        }

        [Fact]
        public void EditorHelperLeavesPlayMode()
        {
            var helper = new GameObject("Tools").AddComponent<ForieroEditorHelper>();
            Frames(1);
            // Unity's equality reports a destroyed component as null, so this shows the helper
            // removed itself within one frame.
            Assert.True(helper == null);
        }
    }
}
