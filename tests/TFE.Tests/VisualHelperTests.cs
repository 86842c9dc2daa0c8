/*
 * Checks screen-space helper components against a main camera that the constructor builds for
 * every test. Tests add components with Make, step frames at chosen time steps and read back
 * positions, scales, angles, colours and activation. The Near comparer lets vector results match
 * within 0.001. Where a helper works through the console or static background state, the tests
 * drive those directly.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static TFE.Tests.MissionScene;

namespace TFE.Tests
{
    // Visual helpers that place, size, colour and move objects on the main camera's screen (1920x1080, half height 5).
    public class VisualHelperTests : EngineTest
    {
        /// <summary>
        /// The camera is tagged MainCamera so Camera.main finds it. At z -10 it sits 10 units in
        /// front of the z = 0 plane, which the perspective check below relies on.
        /// </summary>
        public VisualHelperTests()
        {
            var cam = Make<Camera>("Main Camera");
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
        }

        /// <summary>
        /// Two vectors are equal when they lie within 0.001 of each other. GetHashCode returns one
        /// constant, so any two vectors that count as near also share a hash.
        /// </summary>
        class Near : System.Collections.Generic.IEqualityComparer<Vector3>
        {
            public bool Equals(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < 0.001f; }
            public int GetHashCode(Vector3 v) { return 0; }
        }

        [Fact]
        public void AirplaneCrossesTheScreenCentredAtItsTime()
        {
            var plane = Make<SpriteRenderer>("Plane").gameObject.AddComponent<AirplaneFlyOver>();
            plane.randomDelay = false;
            plane.delay = 1;
            plane.flyTime = 2;
            plane.flyCenterTime = 3;
            plane.repeated = false;
            plane.OnLeft = new UnityEvent();
            plane.OnRight = new UnityEvent();
            plane.OnCenter = new UnityEvent();
            // The value stays NaN unless OnCenter fires, so the range check below also proves the
            // event ran.
            float xAtCentre = float.NaN;
            plane.OnCenter.AddListener(() => xAtCentre = plane.transform.position.x);

            Frames(1);
            // The screen reaches 8.889 units either side of centre (5 * 1920 / 1080), so x below
            // -8.9 puts the plane just off the left edge, panned fully left.
            Assert.True(plane.transform.position.x < -8.9f);
            Assert.Equal(-1f, plane.GetComponent<AudioSource>().panStereo);
            // 150 frames of 0.02 s make 3 seconds and the plane is still off screen. 75 more
            // frames bring the total to 4.5 seconds, by which time it has passed the centre.
            Frames(150, 0.02f);
            Assert.True(plane.transform.position.x < -8.9f);
            Frames(75, 0.02f);
            Assert.InRange(xAtCentre, -0.3f, 0.3f);
            // 20 frames of 0.1 s add 2 more seconds, enough for the plane to leave past the right
            // edge, panned fully right.
            Frames(20, 0.1f);
            Assert.True(plane.transform.position.x > 8.9f);
            Assert.Equal(1f, plane.GetComponent<AudioSource>().panStereo);
        }

        [Fact]
        public void PlacementAndSizeFollowTheScreen()
        {
            var placed = Make<Placement>("Logo");
            placed.placement = Placement.PlacementEnum.Upper_Left;
            var pixel = new GameObject("Panel");
            pixel.AddComponent<PixelPerfect>();
            var backdrop = Make<SpriteRenderer>("Backdrop");
            backdrop.sprite = new Sprite();
            backdrop.gameObject.AddComponent<ResizeSpriteToScreen>();
            var box = Make<SpriteRenderer>("Box");
            box.transform.localScale = new Vector3(2, 2, 1);
            Frames(1);

            // Upper left at half height 5 on a 1920x1080 screen gives x = -5 * 1920 / 1080 =
            // -8.889 and y = 5.
            Assert.Equal(-8.889f, placed.transform.position.x, 3);
            Assert.Equal(5f, placed.transform.position.y, 3);
            // 300 / 10 * 10 / 1080 comes to about 0.2778.
            Assert.Equal(300f / 10 * 10 / 1080, pixel.transform.localScale.x, 4);
            Assert.Equal(new Vector3(-8.889f, 5f, 0), pixel.transform.position, new Near());
            // The backdrop is 10.05 units high and 10.05 * 1920 / 1080, about 17.87, units wide.
            Assert.Equal(10.05f * 1920 / 1080, backdrop.transform.localScale.x, 3);
            Assert.Equal(10.05f, backdrop.transform.localScale.y, 3);
            // 10 units of height over 1080 pixels gives 108 pixels a unit. The 2-unit box centred
            // on (960, 540) therefore spans 216 pixels, starting at 852 and 432.
            Assert.Equal(new Rect(852, 432, 216, 216), BoundingBox.BoundsToRect(box.bounds));

            // With a perspective camera the corner is worked out again. At distance 10 and Unity's
            // default 60 degree field of view, the half height is 10 * tan 30 = 5.7735, and times
            // 1920 / 1080 the half width is 10.264.
            Camera.main.orthographic = false;
            pixel.GetComponent<PixelPerfect>().InitPixelPerfect();
            Assert.Equal(new Vector3(-10.264f, 5.7735f, 0), pixel.transform.position, new Near());
        }

        [Fact]
        public void SpriteHelpersColourTurnAndSwitch()
        {
            var pulse = Make<SpriteRenderer>("Star");
            pulse.gameObject.AddComponent<PulsingAlpha>();
            var mirror = Make<SpriteRenderer>("Shadow");
            mirror.gameObject.AddComponent<SpriteRendererMirrorColor>().mirroredSpriteRenderer = pulse;
            var clock = Make<Clock>("Clock");
            clock.smallHand = Make<SpriteRenderer>("Small");
            clock.bigHand = Make<SpriteRenderer>("Big");
            var tree = new GameObject("Tree");
            var house = new GameObject("House");
            var christmas = Make<ChristmasActivator>("Season");
            christmas.christmasDayBegin = 1;
            christmas.christmasDayEnd = 2;
            christmas.christmasObjects = new[] { tree.transform };
            christmas.normalObjects = new[] { house.transform };
            var face = Make<PlaneFaceToObject>("Sign");
            face.target = tree.transform;
            face.realTime = true;
            tree.transform.position = new Vector3(0, 0, 5);
            var board = new GameObject("Board");
            // The board is inactive while its target is set, so the component already has its
            // target when it wakes. The sparks' sorting order is set the same way.
            board.SetActive(false);
            board.AddComponent<PlaneFaceToObject>().target = tree.transform;
            board.SetActive(true);
            var sparks = Make<ParticleSystem>("Sparks");
            sparks.gameObject.AddComponent<ParticleSystemRenderer>();
            sparks.gameObject.SetActive(false);
            sparks.gameObject.AddComponent<ParticleSystemSortingOrder>().sortingOrder = 7;
            sparks.gameObject.SetActive(true);

            // 15 minutes turn the big hand a quarter turn the negative way, which reads back as
            // 270.
            clock.SetTime(1, 15);
            Frames(1);
            Assert.Equal(270f, clock.bigHand.transform.localEulerAngles.z, 3);
            Assert.Equal(300f, clock.smallHand.transform.localEulerAngles.z, 3);
            Assert.False(tree.activeSelf);
            Assert.True(house.activeSelf);
            // Both signs tip 90 degrees about x toward the tree straight ahead on z, whether their
            // target was set before or after they woke.
            Assert.Equal(90f, face.transform.localEulerAngles.x, 3);
            Assert.Equal(90f, board.transform.localEulerAngles.x, 3);
            Assert.Equal(7, sparks.GetComponent<Renderer>().sortingOrder);

            float first = pulse.color.a;
            // Over 3 seconds of 0.05 s frames the alpha changes and stays within 0 to 1.
            Frames(60, 0.05f);
            Assert.NotEqual(first, pulse.color.a);
            Assert.InRange(pulse.color.a, 0f, 1f);

            // Destroying the pulser freezes the colour, and the one frame lets the destroy take
            // effect. From then on the mirror holds the same colour.
            UnityEngine.Object.Destroy(pulse.GetComponent<PulsingAlpha>());
            Frames(1);
            Color stopped = pulse.color;
            Frames(10, 0.05f);
            Assert.Equal(stopped, pulse.color);
            Assert.Equal(stopped, mirror.color);
        }

        [Fact]
        public void PathIsResampledAtItsShortestSegment()
        {
            var path = Make<Path2D>("Path");
            var points = new System.Collections.Generic.List<Vector3> { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 2, 0), new Vector3(4, 2, 0) };

            // The shortest segment, (0,0) to (1,0), is 1 long, so the segments 2 and 3 long are
            // cut into unit steps. The start point plus 1, 2 and 3 steps gives 7 points.
            Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(1, 2, 0), new Vector3(2, 2, 0), new Vector3(3, 2, 0), new Vector3(4, 2, 0) },
                path.NormalizePath(points), new Near());
        }

        [Fact]
        public void ChristmasIsForcedOn()
        {
            var tree = new GameObject("Tree");
            tree.SetActive(false);
            var christmas = Make<ChristmasActivator>("Season");
            christmas.christmasDayBegin = 1;
            christmas.christmasDayEnd = 2;
            // isChristmas forces the Christmas objects on and fires christmasEvent in the first
            // frame, whatever day range is set.
            christmas.isChristmas = true;
            christmas.christmasObjects = new[] { tree.transform };
            christmas.normalObjects = new Transform[0];
            christmas.christmasEvent = new UnityEvent();
            bool called = false;
            christmas.christmasEvent.AddListener(() => called = true);
            Frames(1);

            Assert.True(tree.activeSelf);
            Assert.True(called);
        }

        [Fact]
        public void BackgroundQueuesTexturesUntilTheTransitionEnds()
        {
            var back = Make<MeshRenderer>("Background");
            var a = new Texture2D(1, 1) { name = "a" };
            var b = new Texture2D(1, 1) { name = "b" };
            back.gameObject.AddComponent<PlaneBackground>().textures = new[] { a, b };

            // a goes straight into the slideshow slot, while b is held as long as the transition
            // runs.
            PlaneBackground.SetTexture("a");
            PlaneBackground.SetTexture("b");
            Assert.Same(a, back.material.GetTexture("_ORSlideshowTexture"));

            // Each completed transition moves the slideshow texture into _MainTex and brings the
            // held one forward.
            back.SendMessage("OnTransitionComplete");
            Assert.Same(a, back.material.GetTexture("_MainTex"));
            Assert.Same(b, back.material.GetTexture("_ORSlideshowTexture"));
            back.SendMessage("OnTransitionComplete");

            // An unknown name is passed over, and a then goes straight into the slideshow slot.
            PlaneBackground.SetTexture("missing");
            PlaneBackground.SetTexture("a");
            Assert.Same(a, back.material.GetTexture("_ORSlideshowTexture"));
            back.SendMessage("OnTransitionComplete");
            Assert.Same(a, back.material.GetTexture("_MainTex"));
        }

        [Fact]
        public void BlinkStaysOnAndOffForItsTimes()
        {
            var blink = Make<BlinkObject>("Light");
            blink.timeONMIN = blink.timeONMAX = 2;
            blink.timeOFFMIN = blink.timeOFFMAX = 1;
            Frames(1);
            bool on = blink.gameObject.activeSelf;

            // Which state comes first is not fixed, so the two ranges swap: 2 seconds on and 1
            // off, each within 0.1.
            float first = Until(blink.gameObject, !on), second = Until(blink.gameObject, on);
            Assert.InRange(first, on ? 1.9f : 0.9f, on ? 2.1f : 1.1f);
            Assert.InRange(second, on ? 0.9f : 1.9f, on ? 1.1f : 2.1f);
        }

        /// <summary>
        /// Steps 0.05 s frames until the object reaches the wanted state and returns the seconds
        /// taken. It stops at 5 seconds, so a blink that never changes cannot hang the test.
        /// </summary>
        static float Until(GameObject go, bool active)
        {
            float t = 0;
            for (; go.activeSelf != active && t < 5; t += 0.05f) Frames(1, 0.05f);
            return t;
        }

        [Fact]
        public void KeyCodeLogWritesEachKeyTyped()
        {
            Make<KeyCodeLog>("Log").logOSLanguage = false;
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            // Console output is restored in finally, so a failing step does not leave later tests
            // writing into this StringWriter.
            try
            {
                EngineHost.TypeText("a");
                Frames(1);
            }
            finally { Console.SetOut(stdout); }

            // The character a is code 97, hex 61.
            Assert.Contains("CHAR : a | CHAR CODE : 97 | CHAR HEX : 61 | CHAR UNICODE : U+0061", output.ToString());
        }
    }
}
