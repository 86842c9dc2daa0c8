/*
 * Runs PlayMaker video actions against a real VideoPlayer on the FSM's own object. The setup
 * actions write the URL, clip and wait flag, stepping leaves the player on frame 0 and stopping
 * resets it to -1. Stepping with no player at all still lets the state finish.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace TFE.Tests
{
    // Video: an FSM sets up its object's video player, steps it and stops it.
    public class VideoActionTests : EngineTest
    {
        [Fact]
        public void FsmSetsUpStepsAndStopsTheVideoPlayer()
        {
            var go = new GameObject("Screen");
            var player = go.AddComponent<VideoPlayer>();
            var clip = new VideoClip();
            var fsm = go.AddComponent<PlayMakerFSM>();
            fsm.AddState("Setup",
                new VideoPlayerSetUrl { url = "file:///intro.mp4" },
                new VideoPlayerSetVideoClip { videoClip = clip },
                new VideoPlayerSetWaitForFirstFrame { waitForFirstFrame = false });
            fsm.AddState("Step", new VideoPlayerStepForward());
            fsm.AddState("Stepped");
            fsm.AddState("Stop", new VideoPlayerStop());
            fsm.AddTransition("Setup", "FINISHED", "Step");
            fsm.AddTransition("Step", "FINISHED", "Stepped");
            fsm.AddTransition("Stepped", "STOP", "Stop");

            // Three frames take the FSM through Setup and Step to Stepped, where it waits for
            // STOP.
            Frames(3);
            Assert.Equal("file:///intro.mp4", player.url);
            Assert.Same(clip, player.clip);
            Assert.False(player.waitForFirstFrame);
            Assert.Equal(0, player.frame);
            Assert.Equal("Stepped", fsm.ActiveStateName);

            fsm.SendEvent("STOP");
            // The stop takes effect within SendEvent, with no frame run.
            Assert.Equal(-1, player.frame);
        }

        [Fact]
        public void StepForwardWithoutAPlayerMovesOn()
        {
            // With no player to step, the action still finishes, so one frame brings the FSM to
            // Done.
            var fsm = Run(null, new VideoPlayerStepForward());
            Frames(1);
            Assert.Equal("Done", fsm.ActiveStateName);
        }
    }
}
