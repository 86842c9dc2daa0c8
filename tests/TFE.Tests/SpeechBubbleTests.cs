/*
 * Runs the speech-bubble actions inside a PlayMaker scene and checks what a player would see and
 * hear. The constructor builds a tagged main camera, a settings asset with style, animation and a
 * bubble prefab, then runs SpeechBubblePROInit in an FSM for one frame and keeps the pool it
 * writes into its pool variable. Each test builds speakers with Line and Character, advances
 * frames, then reads the live bubbles through Shown along with the state names of the say and
 * mouth FSMs. Every helper reaches bubbles through the one pool field, so the constructor must
 * finish before any line runs.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TFE.Tests
{
    // Speech bubbles shown by the SpeechBubblePRO actions over a character whose mouth is an FSM.
    public class SpeechBubbleTests : EngineTest
    {
        /// <summary>
        /// The canvas pool made by the init action; Shown searches its children, and tests reach
        /// its settings and KillBubble through it.
        /// </summary>
        readonly SpeechBubblePROCanvasPool pool;

        public SpeechBubbleTests()
        {
            // Tagged MainCamera so that Unity's Camera.main finds it.
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            var settings = ScriptableObject.CreateInstance<SpeechBubblePROSettings>();
            settings.style = ScriptableObject.CreateInstance<SpeechBubblePROStyle>();
            settings.style.defaultFontStyle = new SpeechBubblePROStyle.FontStyle();
            settings.style.languageFontStyles = new List<SpeechBubblePROStyle.LanguageFontStyle>();
            settings.animation = ScriptableObject.CreateInstance<SpeechBubblePROAnimation>();
            // The root carries the AudioSource the first test checks for clip playback; its child
            // Fit holds the Text and layout group whose text and bottom padding the tests read;
            // the two corner RectTransforms sit under the root so one can be shown per placement.
            settings.prefab = EngineHost.Prefab(() =>
            {
                var bubble = new GameObject("Bubble", typeof(RectTransform), typeof(AudioSource));
                var fit = new GameObject("Fit", typeof(RectTransform), typeof(HorizontalLayoutGroup), typeof(ContentSizeFitter), typeof(Text));
                fit.transform.SetParent(bubble.transform, false);
                var control = bubble.AddComponent<TFESpeechBubbleControl>();
                control.bubbleText = fit.GetComponent<Text>();
                control.bottomRightRT = new GameObject("BottomRight", typeof(RectTransform)).GetComponent<RectTransform>();
                control.topLeftRT = new GameObject("TopLeft", typeof(RectTransform)).GetComponent<RectTransform>();
                control.bottomRightRT.SetParent(bubble.transform, false);
                control.topLeftRT.SetParent(bubble.transform, false);
                bubble.AddComponent<SpeechBubblePROBubble>();
                return bubble;
            });
            // The init action puts the pool it creates, named SBPro, into the pool FsmObject, and
            // is given a bare Canvas to build it on.
            var init = Made<SpeechBubblePROInit>();
            init.owner = new FsmOwnerDefault();
            init.canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
            init.settings = settings;
            init.poolName = "SBPro";
            init.pool = new FsmObject();
            new GameObject("Scene").AddComponent<PlayMakerFSM>().AddState("Init", init);
            // One frame lets the Scene FSM enter Init, so init.pool.Value is set before the cast
            // below reads it.
            Frames(1);
            pool = (SpeechBubblePROCanvasPool)init.pool.Value;
        }

        // A character whose FSM says one line; its mouth FSM follows the bubble's speak and shut-up events.
        static (PlayMakerFSM say, PlayMakerFSM mouth) Character(string name, SpeechBubblePRO line)
        {
            // The mouth FSM is added first and handed to TFECharacter; SPEAK and SHUTUP are global
            // transitions, so the mouth can switch from either of its states.
            var go = new GameObject(name);
            var mouth = go.AddComponent<PlayMakerFSM>();
            mouth.AddState("Quiet");
            mouth.AddState("Talk");
            mouth.AddGlobalTransition("SPEAK", "Talk");
            mouth.AddGlobalTransition("SHUTUP", "Quiet");
            go.AddComponent<TFECharacter>().mouthController = mouth;
            line.owner = new FsmOwnerDefault();
            // DONE is the only way out of Say, so seeing Done means the line action has ended;
            // tests may add their own transition back from Done.
            line.finished = new FsmEvent("DONE");
            var say = go.AddComponent<PlayMakerFSM>();
            say.AddState("Say", line);
            say.AddState("Done");
            say.AddTransition("Say", "DONE", "Done");
            return (say, mouth);
        }

        /// <summary>
        /// The default time of -1 fails the check below, so unless a positive time is passed the
        /// action's own time field is left as it is.
        /// </summary>
        static SpeechBubblePRO Line(string text, float time = -1f)
        {
            var line = Made<SpeechBubblePRO>();
            line.text = text;
            if (time > 0) line.time = time;
            return line;
        }

        SpeechBubblePROBubble[] Shown()
        {
            // Passing true includes inactive bubbles, so queued or held bubbles still count while
            // isAlive; tests tell shown from waiting ones by activeSelf.
            return pool.GetComponentsInChildren<SpeechBubblePROBubble>(true).Where(b => b.isAlive).ToArray();
        }

        [Fact]
        public void BubbleShowsTextPlaysItsClipAndMovesTheMouth()
        {
            pool.settings.animation = null; // settings with no animation asset, their default
            var line = Line("Hello");
            // For UpperLeft the asserts expect the pivot at the bottom-right corner (1, 0), the
            // bottom-right pointer shown and the top-left one hidden, and 15 of bottom padding on
            // the Fit layout.
            line.placement = TextAnchor.UpperLeft;
            // A clip of one second (1000 samples at 1000 Hz); the bubble's AudioSource should be
            // playing it at volume 0.5.
            line.audioClip = AudioClip.Create("hello", 1000, 1, 1000, false);
            line.volume = 0.5f;
            var (say, mouth) = Character("Hero", line);
            Frames(2);

            var bubble = Shown().Single();
            Assert.Equal("Hello", bubble.GetComponentInChildren<Text>().text);
            Assert.Equal(new Vector2(1f, 0f), ((RectTransform)bubble.transform).pivot);
            Assert.Equal(15, bubble.GetComponentInChildren<HorizontalLayoutGroup>().padding.bottom);
            var corners = bubble.GetComponent<TFESpeechBubbleControl>();
            Assert.Equal((true, false), (corners.bottomRightRT.gameObject.activeSelf, corners.topLeftRT.gameObject.activeSelf));
            Assert.True(bubble.GetComponent<AudioSource>().isPlaying);
            Assert.Equal(0.5f, bubble.GetComponent<AudioSource>().volume);
            Assert.Equal("Talk", mouth.ActiveStateName);
            // Within 65 frames the line has ended, the mouth is back to Quiet and say is in Done;
            // the bubble itself is gone within 30 frames more.
            Frames(65);
            Assert.Equal("Quiet", mouth.ActiveStateName);
            Assert.Equal("Done", say.ActiveStateName);
            Frames(30);
            Assert.Empty(Shown());
        }

        [Fact]
        public void RandomLineNeverRepeatsTheLastOneAcrossEntries()
        {
            // Two entries whose keys share the prefix greet, registered at the resource path the
            // line reads for dictionary Greetings in English.
            EngineHost.RegisterResource("Lang/Greetings/en", new TextAsset("{\"greet_01\":\"Hi\",\"greet_02\":\"Hello\"}"));
            // The text ? should never show, because random picks come from the dictionary; 0.1 s
            // lets each pass end well inside the 60 frames waited.
            var line = Line("?", 0.1f);
            line.dictionary = "Greetings";
            line.id = "greet";
            line.random = true;
            var (say, _) = Character("Hero", line);
            // AGAIN sends say back to Say, so the no-repeat rule is checked across eight entries
            // of one action instance.
            say.AddTransition("Done", "AGAIN", "Say");

            var said = new List<string>();
            for (int i = 0; i < 8; i++)
            {
                if (i > 0) say.SendEvent("AGAIN");
                Frames(2);
                said.Add(Shown().Single().GetComponentInChildren<Text>().text);
                Frames(60);
                Assert.Equal("Done", say.ActiveStateName);
            }
            // Both texts appear and no two in a row match; with only two entries this means the
            // eight lines strictly alternate, e.g. Hi, Hello, Hi, and so on.
            Assert.Equal(new[] { "Hello", "Hi" }, said.Distinct().OrderBy(t => t));
            Assert.All(said.Zip(said.Skip(1)), p => Assert.NotEqual(p.First, p.Second));
        }

        [Fact]
        public void QueuedBubblesWaitTheirTurnAndTextStaysItsTime()
        {
            // Both lines share queue talk: A's 1 s line goes first while B's bubble exists but
            // stays inactive until A's has gone.
            var first = Line("One", 1f);
            var second = Line("Two");
            first.queue = second.queue = "talk";
            var (sayFirst, _) = Character("A", first);
            var (saySecond, _) = Character("B", second);
            Frames(2);

            Assert.Equal(new[] { true, false }, Shown().Select(b => b.gameObject.activeSelf));
            // 57 frames from the start A still speaks and by 67 it is done, which brackets its 1
            // s; 30 frames later B's bubble is the active one.
            Frames(55);
            Assert.Equal("Say", sayFirst.ActiveStateName);
            Frames(10);
            Assert.Equal("Done", sayFirst.ActiveStateName);
            Frames(30);
            Assert.Equal("Two", Shown().Single(b => b.gameObject.activeSelf).GetComponentInChildren<Text>().text);
            // B has the default time: it still speaks 247 frames from the start and is done within
            // 40 more, which the test expects because its time counts from when its bubble shows.
            Frames(150);
            Assert.Equal("Say", saySecond.ActiveStateName);
            Frames(40);
            Assert.Equal("Done", saySecond.ActiveStateName);
        }

        [Fact]
        public void PauseHoldsABubbleAndKillEndsIt()
        {
            // Pause and kill both target bubble id b1; resume has no id, yet the mouth returning
            // to Talk shows b1 resumed.
            var line = Line("Wait", 1f);
            line.bubbleId = "b1";
            var (say, mouth) = Character("Hero", line);
            var pause = Made<SpeechBubblePROPause>();
            pause.bubbleId = "b1";
            var resume = Made<SpeechBubblePROPause>();
            resume.paused = false;
            var kill = Made<SpeechBubblePROKill>();
            kill.bubbleId = "b1";
            var control = new GameObject("Control").AddComponent<PlayMakerFSM>();
            control.AddState("Idle");
            control.AddState("Pause", pause);
            control.AddState("Resume", resume);
            control.AddState("Kill", kill);
            control.AddGlobalTransition("PAUSE", "Pause");
            control.AddGlobalTransition("RESUME", "Resume");
            control.AddGlobalTransition("KILL", "Kill");
            Frames(2);

            // SendEvent acts at once: the pause reaches the mouth with no frame stepped.
            control.SendEvent("PAUSE");
            Assert.Equal("Quiet", mouth.ActiveStateName);
            // 120 paused frames outlast the 1 s line and it still runs, so paused time is not
            // counted; 30 frames after resuming it is still in Say.
            Frames(120);
            Assert.Equal("Say", say.ActiveStateName);
            control.SendEvent("RESUME");
            Assert.Equal("Talk", mouth.ActiveStateName);
            Frames(30);
            Assert.Equal("Say", say.ActiveStateName);
            // Kill ends the bubble at once: no alive bubble remains with no frame stepped.
            control.SendEvent("KILL");
            Assert.Empty(Shown());
        }

        [Fact]
        public void KillingALineOnThePoolsTimeLeavesTheNextLineOnTheReusedBubble()
        {
            // With no time of its own this line waits the pool's time; it is killed at once, and
            // the 4 s Next line takes the reused bubble, which must still show Next after 225
            // frames rather than close on the killed line's wait.
            var first = Line("Wait");
            first.bubbleId = "b1";
            Character("Hero", first);
            Frames(2);
            pool.KillBubble("b1");
            Character("Guide", Line("Next", 4f));
            Frames(225); // past the pool's 3 s that the killed line waited for, and an out animation
            Assert.Equal("Next", Shown().Single().GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void PausedPoolHoldsANewBubbleAndAHiddenOneStillSpeaks()
        {
            // The unconfigured Pause in the entry state pauses the pool, and Frames(1) runs it
            // before the character exists, so the new bubble starts held.
            var resume = Made<SpeechBubblePROPause>();
            resume.paused = false;
            var control = new GameObject("Control").AddComponent<PlayMakerFSM>();
            control.AddState("Pause", Made<SpeechBubblePROPause>());
            control.AddState("Resume", resume);
            control.AddTransition("Pause", "RESUME", "Resume");
            Frames(1);
            var line = Line("Psst", 1f);
            // With showBubble off the bubble is alive but, once resumed, stays at zero scale while
            // the mouth still talks.
            line.showBubble = false;
            var (say, mouth) = Character("Hero", line);
            Frames(30);

            var bubble = Shown().Single();
            Assert.False(bubble.gameObject.activeSelf);
            Assert.Equal("Quiet", mouth.ActiveStateName);
            // Resume activates the held bubble within two frames; its 1 s line then ends within 65
            // frames, say is Done and no bubble is alive.
            control.SendEvent("RESUME");
            Frames(2);
            Assert.True(bubble.gameObject.activeSelf);
            Assert.Equal(Vector3.zero, bubble.transform.localScale);
            Assert.Equal("Talk", mouth.ActiveStateName);
            Frames(65);
            Assert.Equal("Done", say.ActiveStateName);
            Assert.Empty(Shown());
        }
    }
}
