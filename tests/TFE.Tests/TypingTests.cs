extern alias game;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Game = game::TFE;

namespace TFE.Tests
{
    public class TypingTests : EngineTest
    {
        TFEGP gp;

        // The mission scene's part for typing: camera, brain ship, gameplay and spawning managers,
        // the target line prefab and its pool.
        void BuildScene()
        {
            BootTests.BootGame();
            Game.gamePlay = new Game.GamePlay();
            gp = TypingScene.Scene();
            Frames(1);
            gp.startCinematicCompleted = true;
        }

        // A word as the enemy prefabs hold it; the dictionary's answer is then replaced by text.
        static TFEGPWord Word(string text)
        {
            var word = TypingScene.NewWord(text.Length);
            word.gameObject.SetActive(true);
            for (int i = 0; i < 500 && word.word == ""; i++) { Frames(1); Thread.Sleep(5); }
            word.word = word.tmp.text = text;
            return word;
        }

        static void Type(string text)
        {
            EngineHost.TypeText(text);
            Frames(1);
        }

        static void Press(KeyCode key)
        {
            EngineHost.PressKey(key);
            Frames(1);
            EngineHost.ReleaseKey(key);
            Frames(1);
        }

        static string LastFX()
        {
            return GameObject.Find("SM").GetComponents<AudioSource>().First().clip.name;
        }

        [Fact]
        public void TypedKeysRewriteWordsSharingALetterUntilOneIsDone()
        {
            BuildScene();
            var cat = Word("CAT");
            var car = Word("CAR");

            Type("c");
            Assert.Equal(Game.WordState.Rewrite, cat.state);
            Assert.Equal(Game.WordState.Rewrite, car.state);
            Type("a");
            Assert.Equal(2, car.charIndex);
            Type("t");
            Assert.Equal(Game.WordState.Done, cat.state);
            Assert.Equal(Game.WordState.Active, car.state);
            Assert.Equal(0, car.charIndex);

            Type("x");
            Assert.Equal("KEY_WRONG", LastFX());
        }

        [Fact]
        public void EscapeAndBackspaceResetTheRewriteAndAPausedGameDropsKeys()
        {
            BuildScene();
            var dog = Word("DOG");

            Type("do");
            Press(KeyCode.Backspace);
            Assert.Equal(Game.WordState.Active, dog.state);
            Assert.Equal(0, dog.charIndex);

            Type("d");
            Press(KeyCode.Escape);
            Assert.Equal(Game.WordState.Active, dog.state);
            Assert.False(gp.paused);

            gp.paused = true;
            Type("d");
            Assert.Equal(Game.WordState.Active, dog.state);
        }
    }
}
