/*
 * Chains small PlayMaker actions through FSMs built in code and steps frames to check each
 * action's effect and the event it fires. Made creates an action, and Run puts the given actions
 * on an FSM whose states the asserts name S0 through Done. GUIEventListener.CallEvent is static
 * and acts at once, so a sender and a listener need only share the id string.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

namespace TFE.Tests
{
    // The small PlayMaker actions the scenes chain: waits, GUI events, sprite animation, 3D text.
    public class FsmHelperActionTests : EngineTest
    {
        [Fact]
        public void SenderWakesTheListenerAfterTheWait()
        {
            var wait = Made<WaitForFramesAction>();
            wait.frames = 3;
            var send = Made<GUIEventSender>();
            send.id = "start";
            Run(null, wait, send);

            var listen = Made<GUIEventListener>();
            listen.id = "start";
            var text = Made<Text3DAction>();
            text.contentString = "GO";
            var label = new GameObject("Label", typeof(TextMesh));
            var listener = Run(label, listen, text);

            // Two frames in, the sender is still in its three-frame wait, so the listener stays in
            // its first state. By frame five the event has arrived and the text action has written
            // the label.
            Frames(2);
            Assert.Equal("S0", listener.ActiveStateName);
            Frames(3);
            Assert.Equal("Done", listener.ActiveStateName);
            // Text3DAction wraps the content in a white colour tag.
            Assert.Equal("<color=white>GO</color>", label.GetComponent<TextMesh>().text);
        }

        [Fact]
        public void ListenerMatchesByRegexAndTimesOut()
        {
            var listen = Made<GUIEventListener>();
            listen.regex = true;
            listen.id = "^level[0-9]$";
            listen.trueEvent = new FsmEvent("MATCH");
            listen.falseEvent = new FsmEvent("OTHER");
            listen.timeout = 1f;
            listen.timeoutEvent = new FsmEvent("LATE");
            var fsm = new GameObject("Menu").AddComponent<PlayMakerFSM>();
            fsm.AddState("Listen", listen);
            fsm.AddState("Match");
            fsm.AddState("Other");
            fsm.AddState("Late");
            fsm.AddGlobalTransition("MATCH", "Match");
            fsm.AddGlobalTransition("OTHER", "Other");
            fsm.AddGlobalTransition("LATE", "Late");
            fsm.AddTransition("Other", "AGAIN", "Listen");
            Frames(1);

            // The pattern allows exactly one digit before the end, so level12 fails and fires
            // OTHER, while level3 matches.
            GUIEventListener.CallEvent("level12");
            Assert.Equal("Other", fsm.ActiveStateName);
            fsm.SendEvent("AGAIN");
            GUIEventListener.CallEvent("level3");
            Assert.Equal("Match", fsm.ActiveStateName);

            // Going back to Listen restarts its 1 s timeout, and with no further call, seventy
            // frames outlast it and LATE fires.
            fsm.SendEvent("OTHER");
            fsm.SendEvent("AGAIN");
            Frames(70);
            Assert.Equal("Late", fsm.ActiveStateName);
        }

        [Fact]
        public void MaterialPropertySetsTheFloatOnItsOwnersImage()
        {
            var set = Made<TFEGPMaterialProperty>();
            // An empty FsmOwnerDefault points the action at the FSM's own GameObject, here the
            // Image's.
            set.gameObject = new FsmOwnerDefault();
            set.propertyName = "_Glow";
            set.propertyValue = 0.25f;
            var image = new GameObject("Glow").AddComponent<UnityEngine.UI.Image>();
            image.material = new Material();
            image.gameObject.AddComponent<PlayMakerFSM>().AddState("Set", set);

            Frames(1);
            Assert.Equal(0.25f, image.material.GetFloat("_Glow"));
        }

        [Fact]
        public void AnimateSpriteActionPlaysToTheEnd()
        {
            var go = new GameObject("Narrator");
            var sprite = go.AddComponent<AnimateSprite>();
            sprite.frames = new[] { new Sprite(), new Sprite(), new Sprite() };
            sprite.framesPerSecond = 10;
            var play = Made<AnimateSpriteAction>();
            play.OnComplete = new FsmEvent("DONE");
            var fsm = go.AddComponent<PlayMakerFSM>();
            fsm.AddState("Play", play);
            fsm.AddState("Done");
            fsm.AddTransition("Play", "DONE", "Done");

            // At 10 frames per second each sprite lasts 0.1 s, so 0.15 s shows frame 1. At 0.45 s
            // the third sprite's time has passed, so the action fires DONE while the last sprite
            // stays shown.
            Frames(1, 0.15f);
            Assert.Equal("Play", fsm.ActiveStateName);
            Assert.Same(sprite.frames[1], go.GetComponent<SpriteRenderer>().sprite);
            Frames(2, 0.15f);
            Assert.Equal("Done", fsm.ActiveStateName);
            Assert.Same(sprite.frames[2], go.GetComponent<SpriteRenderer>().sprite);
        }
    }
}
