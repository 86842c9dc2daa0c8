extern alias game;
using System.Linq;
using UnityEngine;
using Xunit;
using Game = game::TFE;

namespace TFE.Tests
{
    public class TypingTests : EngineTest
    {
        int shown;

        // The mission scene started as the game starts it (its intro hands over to the brain ship and the HUD), with one
        // fighter and mission 1's black ship; typing waits until both are in Area1 with their words.
        void BuildScene()
        {
            MissionTests.StartMission(1, 0.5f);
            Until(() => Gp.activeShips.Count == 2 && Gp.activeShips.All(s => s.inArea1 && s.GetComponentInChildren<TFEGPWord>().word != ""));
        }

        // A ship's word; the dictionary's answer is then replaced by text.
        TFEGPWord Word(string text)
        {
            var word = Gp.activeShips[shown++].GetComponentInChildren<TFEGPWord>();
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
            Assert.False(Gp.paused);

            Gp.paused = true;
            Type("d");
            Assert.Equal(Game.WordState.Active, dog.state);
        }
    }
}
