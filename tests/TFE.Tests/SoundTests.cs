/*
 * Exercises the audio code: SM playing effects and music by name from resources under Audio/FX and
 * Audio/Music, the PlayMaker audio and cache actions, the random clip players and the
 * BackgroundMusic singleton. Clips are silent mono clips at 1000 samples a second, registered as
 * resources by path, so a one-second clip is done within 60 frames. SM keeps its AudioSources on
 * an object named SM, which the tests find by name and which does not exist until the first sound
 * plays.
 */
using System.Collections.Generic;
using System.Linq;
using HedgehogTeam.EasyTouch;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

namespace TFE.Tests
{
    // Sound: SM, the audio actions, random clips and the background music.
    public class SoundTests : EngineTest
    {
        /// <summary>
        /// The clip is named after the last path segment and holds seconds * 1000 samples, e.g. 1 s
        /// gives 1000; it is registered at the full path so the code under test can load it.
        /// </summary>
        static AudioClip Clip(string path, float seconds)
        {
            var clip = AudioClip.Create(path.Split('/').Last(), (int)(seconds * 1000), 1, 1000, false);
            EngineHost.RegisterResource(path, clip);
            return clip;
        }

        [Fact]
        public void SmPlaysEffectsAndMusicByName()
        {
            Clip("Audio/FX/hit", 1f);
            Clip("Audio/Music/Menu/theme", 5f);
            Clip("Audio/Music/Menu/battle", 5f);
            // theme is started and battle then takes its place as music, while the unknown
            // "missing" adds nothing, so only hit and battle have sources.
            SM.PlayFX("hit", 0.5f);
            SM.PlayMusic("Menu", "theme", true);
            SM.PlayMusic("Menu", "battle", false);
            SM.PlayFX("missing");

            var sources = GameObject.Find("SM").GetComponents<AudioSource>();
            Assert.Equal(new[] { "hit", "battle" }, sources.Select(s => s.clip.name));
            Assert.All(sources, s => Assert.True(s.isPlaying));
            Assert.Equal(0.5f, sources[0].volume);
            // After 70 frames the one-second hit has ended; StopAllMusic stops battle at once.
            Frames(70);
            Assert.False(sources[0].isPlaying);
            SM.StopAllMusic();
            Assert.False(sources[1].isPlaying);
        }

        [Fact]
        public void AudioActionsRunInAnFsm()
        {
            Clip("Audio/FX/voice", 1f);
            var sky = new Texture2D(1, 1) { name = "sky" };
            var plane = new GameObject("Plane", typeof(MeshRenderer));
            // PlaneBackground holds the texture list from which BackgroundAction picks "sky" by
            // name.
            plane.AddComponent<PlaneBackground>().textures = new[] { sky };

            var load = Made<ResourceLoadAudioAction>();
            load.gameObject = new FsmOwnerDefault();
            load.id = "Audio/FX/voice";
            var play = Made<AudioAction>();
            play.gameObject = new FsmOwnerDefault();
            play.audioClip = new FsmObject { UseVariable = true };
            play.volume = 0.5f;
            play.finishedEvent = new FsmEvent("DONE");
            var half = Made<AudioActionEvent>();
            half.gameObject = new FsmOwnerDefault();
            half.exitTime = 0.5f;
            var background = Made<BackgroundAction>();
            background.textureName = "sky";

            var go = new GameObject("Narrator", typeof(AudioSource));
            var fsm = go.AddComponent<PlayMakerFSM>();
            fsm.AddState("Load", load);
            fsm.AddState("Play", play, half);
            fsm.AddState("Background", background);
            fsm.AddState("End");
            fsm.AddTransition("Load", "FINISHED", "Play");
            fsm.AddTransition("Play", "DONE", "Background");
            fsm.AddTransition("Background", "FINISHED", "End");
            Frames(1);

            var source = go.GetComponent<AudioSource>();
            Assert.Equal("voice", source.clip.name);
            Assert.True(source.isPlaying);
            Assert.Equal(0.5f, source.volume);
            Frames(30);
            // Half a second in, the FSM is still in Play; by 70 frames it has moved through
            // Background to End.
            Assert.Equal("Play", fsm.ActiveStateName);
            Frames(40);
            Assert.Equal("End", fsm.ActiveStateName);
            // BackgroundAction first puts the texture into _ORSlideshowTexture; only
            // OnTransitionComplete copies it to _MainTex.
            Assert.Same(sky, plane.GetComponent<Renderer>().material.GetTexture("_ORSlideshowTexture"));
            plane.SendMessage("OnTransitionComplete");
            Assert.Same(sky, plane.GetComponent<Renderer>().material.GetTexture("_MainTex"));
        }

        [Fact]
        public void SoundManagerActionPlaysItsEffectAfterItsDelayAtItsVolume()
        {
            Clip("Audio/FX/boom", 1f);
            Clip("Audio/FX/click", 1f);
            var boom = Made<SoundManagerAction>();
            boom.audioName = "boom";
            boom.delay = 0.5f;
            boom.volume = 0.8f;
            var click = Made<SoundManagerAction>();
            click.audioName = "click";
            // Run chains the actions; state S0 holds boom through its 0.5-second delay, so at 25
            // frames nothing has played and SM does not exist yet.
            var fsm = Run(null, boom, click);

            Frames(25);
            Assert.Equal("S0", fsm.ActiveStateName); // the boom's delay
            Assert.Null(GameObject.Find("SM"));
            // At 35 frames the delay is over and both effects play in order, at 0.8 and at the
            // default 1.
            Frames(10);
            Assert.Equal("Done", fsm.ActiveStateName);
            var sources = GameObject.Find("SM").GetComponents<AudioSource>();
            Assert.Equal(new[] { "boom", "click" }, sources.Select(s => s.clip.name));
            Assert.Equal(new[] { 0.8f, 1f }, sources.Select(s => s.volume));
            Assert.All(sources, s => Assert.True(s.isPlaying));
        }

        [Fact]
        public void CacheActionsPlayAClipOfTheFolderByNameWithItsFades()
        {
            Clip("Audio/Voices/hello", 1f);
            Clip("Audio/Voices/bye", 1f);
            var init = Made<InitAudioCache>();
            init.aliasName = "voices";
            init.audioFolder = "Audio/Voices";
            var bye = Made<PlayAudioFromCache>();
            bye.cacheAliasName = "voices";
            bye.audioName = "bye";
            // bye waits 0.5 s, fades in over 0.25 s to 0.6 and fades out over its last 0.25 s;
            // hello keeps the defaults of volume 1 and centre pan.
            bye.delay = 0.5f;
            bye.volume = 0.6f;
            bye.fadeInTime = 0.25f;
            bye.fadeOutTime = 0.25f;
            bye.pan = -0.5f;
            var hello = Made<PlayAudioFromCache>();
            hello.cacheAliasName = "voices";
            hello.audioName = "hello";
            var fsm = new GameObject("Narrator").AddComponent<PlayMakerFSM>();
            fsm.AddState("Bye", init, bye);
            fsm.AddState("Hello", hello);
            fsm.AddState("End");
            fsm.AddTransition("Bye", "FINISHED", "Hello");
            fsm.AddTransition("Hello", "FINISHED", "End");

            Frames(25);
            Assert.Null(GameObject.Find("SM"));
            Frames(10);
            Assert.Equal("End", fsm.ActiveStateName);
            var sources = GameObject.Find("SM").GetComponents<AudioSource>();
            Assert.Equal(new[] { "bye", "hello" }, sources.Select(s => s.clip.name));
            Assert.Equal(new[] { -0.5f, 0f }, sources.Select(s => s.panStereo));
            // At frame 35 bye is 5 frames into its fade-in, at 55 it is past it at the full 0.6,
            // and at 80 it is 50 frames in, inside the final fade-out but still playing.
            Assert.InRange(sources[0].volume, 0.1f, 0.5f);
            Assert.Equal(1f, sources[1].volume);
            Frames(20);
            Assert.Equal(0.6f, sources[0].volume);
            Frames(25);
            Assert.InRange(sources[0].volume, 0.1f, 0.5f);
            Assert.True(sources[0].isPlaying);
        }

        [Fact]
        public void PlayRandomAudioPlaysAClipAfterEachGapNeverTheSameTwiceInARow()
        {
            var go = new GameObject("Birds", typeof(AudioSource));
            // The object is off while its clips are set, so the component has them in place when
            // it is turned on.
            go.SetActive(false);
            var random = go.AddComponent<PlayRandomAudio>();
            // A fixed one-second gap: the first clip starts between frames 50 and 70 and ends
            // before 125, and the later count of 13 depends on both the gap and the one-second
            // clip length.
            random.gapMIN = random.gapMAX = 1f;
            random.clips = new[] { "tweet", "chirp" }.Select(n => new PlayRandomAudio.AudioClipContainer { audioClip = AudioClip.Create(n, 1000, 1, 1000, false), volume = 0.3f }).ToArray();
            go.SetActive(true);
            var source = go.GetComponent<AudioSource>();

            Frames(50);
            Assert.False(source.isPlaying);
            Frames(20);
            Assert.True(source.isPlaying);
            Assert.Equal(0.3f, source.volume);
            Frames(55);
            Assert.False(source.isPlaying);
            var played = new List<string> { source.clip.name };
            for (int i = 0; i < 1500; i++)
            {
                bool was = source.isPlaying;
                Frames(1);
                if (!was && source.isPlaying) played.Add(source.clip.name);
            }
            Assert.Equal(13, played.Count);
            // Consecutive pairs must differ, which with two clips means they alternate.
            Assert.All(played.Zip(played.Skip(1)), p => Assert.NotEqual(p.First, p.Second));
        }

        [Fact]
        public void RandomAudioOnClickPlaysOncePerPressOnItsObject()
        {
            Clip("Audio/FX/click", 1f);
            var go = new GameObject("Button", typeof(AudioSource));
            var click = go.AddComponent<RandomAudioOnClick>();
            click.clips = new[] { new RandomAudioOnClick.AudioClipContainer { audioClip = AudioClip.Create("click", 1000, 1, 1000, false) } };
            var source = go.GetComponent<AudioSource>();

            // A press on another object plays nothing; a press on the button plays on its own
            // source, and a second press without a release is ignored even after the clip has
            // ended.
            EasyTouch.RaiseTouchDown(new GameObject("Other"));
            Assert.False(source.isPlaying);
            EasyTouch.RaiseTouchDown(go);
            Assert.True(source.isPlaying);
            Frames(70);
            EasyTouch.RaiseTouchDown(go);
            Assert.False(source.isPlaying);
            EasyTouch.RaiseTouchUp(go);
            // With the Default provider the clip goes through SM instead of the button's own
            // source.
            click.provider = SM.Provider.Default;
            EasyTouch.RaiseTouchDown(go);
            Assert.False(source.isPlaying);
            var sm = GameObject.Find("SM").GetComponent<AudioSource>();
            Assert.True(sm.isPlaying);
            Frames(70);
            // A release with no object, or one while the component is disabled, still re-arms the
            // next press.
            EasyTouch.RaiseTouchUp(null); // released off the object
            EasyTouch.RaiseTouchDown(go);
            Assert.True(sm.isPlaying);
            click.enabled = false; // released while the component is off
            EasyTouch.RaiseTouchUp(go);
            click.enabled = true;
            Frames(70);
            EasyTouch.RaiseTouchDown(go);
            Assert.True(sm.isPlaying);
        }

        [Fact]
        public void BackgroundMusicKeepsTheFirstAcrossScenes()
        {
            var first = new GameObject("Music").AddComponent<BackgroundMusic>();
            var second = new GameObject("Music").AddComponent<BackgroundMusic>();
            Frames(1);
            // The second BackgroundMusic is destroyed and the first stays the singleton;
            // destroying it sets singleton back to null.
            Assert.Same(first, BackgroundMusic.singleton);
            Assert.True(second == null);
            Object.Destroy(first.gameObject);
            Frames(1);
            Assert.Null(BackgroundMusic.singleton);
        }
    }
}
