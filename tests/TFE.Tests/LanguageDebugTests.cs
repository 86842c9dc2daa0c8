/*
 * Tests the language actions, the dictionary reload and the debug options, each by building a
 * PlayMakerFSM in code whose states hold the actions under test and then letting frames pass
 * before asserting. The first test reads texts from a dictionary registered as a resource. The
 * second reaches into private statics of Game.Dictionary by reflection, so it can force a reload
 * of the only language. The third writes settings through SROptions and reads one of them back
 * through an FSM action.
 */
extern alias game;
using System.Reflection;
using System.Threading;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using SRDebugger.Internal;
using SRF.Service;
using UnityEngine;
using Xunit;
using Game = game::TFE;

namespace TFE.Tests
{
    // The language actions and the debug options.
    public class LanguageDebugTests : EngineTest
    {
        [Fact]
        public void LanguageActionsSetAndReadTheLanguageAndItsTexts()
        {
            // The resource path ends in the dictionary name and the language, and the assert below
            // expects the bracketed tag before the text to be dropped when it is read.
            EngineHost.RegisterResource("Lang/Menu test/en", new TextAsset("{\"HELLO\":\"[PILOT] Hello, pilot!\"}"));
            var fsm = new GameObject("Lang").AddComponent<PlayMakerFSM>();
            var set = Made<SetLanguage>();
            set.langCode = Lang.LanguageCode.EN;
            var get = Made<GetLanguage>();
            get.storeResult = fsm.FsmVariables.GetFsmString("lang");
            var text = Made<DictionaryGetText>();
            text.variable = fsm.FsmVariables.GetFsmString("text");
            text.dictionary = "Menu test";
            text.id = "HELLO";
            // An id the dictionary lacks, so the action falls back to its defaultValue.
            var missing = Made<DictionaryGetText>();
            missing.variable = fsm.FsmVariables.GetFsmString("missing");
            missing.dictionary = "Menu test";
            missing.id = "NONE";
            missing.defaultValue = "none";
            fsm.AddState("Set", set);
            fsm.AddState("Get", get, text, missing);
            // Set finishes and hands over to Get, so the two frames let Set run first and then the
            // three readers see the language it set.
            fsm.AddTransition("Set", "FINISHED", "Get");
            Frames(2);

            Assert.Equal("EN", fsm.FsmVariables.GetFsmString("lang").Value);
            Assert.Equal("Hello, pilot!", fsm.FsmVariables.GetFsmString("text").Value);
            Assert.Equal("none", fsm.FsmVariables.GetFsmString("missing").Value);
        }

        // EN is the only language and TFE.Dictionary skips a reload of the language it holds, so its
        // language is set back to none, as before the first load; a change to none and back to EN
        // then opens the dictionary anew, and the charset follows the language.
        [Fact]
        public void ChangingTheLanguageReloadsTheDictionaryAndTheCharset()
        {
            BootTests.BootGame();
            const BindingFlags field = BindingFlags.NonPublic | BindingFlags.Static;
            // Clearing the private language field makes the next set to EN look like a change.
            typeof(Game.Dictionary).GetField("selectedLanguage", field).SetValue(null, Lang.LanguageCode.Unassigned);
            var db = typeof(Game.Dictionary).GetField("dbRep", field);
            // The dictionary object held now; the asserts compare by reference to tell a reload
            // from none.
            var before = db.GetValue(null);
            var fsm = new GameObject("Lang").AddComponent<PlayMakerFSM>();
            var none = Made<SetLanguage>();
            none.langCode = Lang.LanguageCode.Unassigned;
            var en = Made<SetLanguage>();
            en.langCode = Lang.LanguageCode.EN;
            fsm.AddState("None", none);
            fsm.AddState("EN", en);
            fsm.AddTransition("None", "EN", "EN");
            // Setting none alone loads nothing: no charset and the same dictionary object.
            Frames(1);
            Assert.Null(TFELanguageSettings.GetCharset());
            Assert.Same(before, db.GetValue(null));

            fsm.SendEvent("EN");
            // Waits up to 3000 frames, sleeping 10 ms after each, until the dictionary is
            // initialized and its object replaced, since the reload is awaited in real time as
            // well as in frames.
            for (int i = 0; i < 3000 && (!Game.Dictionary.initialized || db.GetValue(null) == before); i++) { Frames(1); Thread.Sleep(10); }
            Assert.True(Game.Dictionary.initialized);
            Assert.NotSame(before, db.GetValue(null));
            Assert.Equal(Lang.LanguageCode.EN, TFELanguageSettings.GetCharset().langCode);
        }

        [Fact]
        public void DebugOptionsWriteTheDebugSettingsAndTheActionReadsThem()
        {
            // Registers SROptions.Current with the options registry, which the next assert checks
            // before any option is written.
            SROptions.OnStartup();
            Assert.Contains(SROptions.Current, SRServiceManager.GetService<InternalOptionsRegistry>().Containers);
            var options = SROptions.Current;
            options.EnableTesting = true;
            options.Mission = 5;
            options.DebugLanguagesON();
            Assert.True(TFEDebugSettings.test);
            Assert.Equal(5, TFEDebugSettings.instance.player.mission);
            Assert.True(WelraNo.Foriero.debugLanguages && WelraNo.PlayerPrefs.GetBool("debugLanguages"));
            // Turning on EnableTesting leaves the gameplay UI option off.
            Assert.False(options.EnableTestingGameplayUI);

            var fsm = new GameObject("Debug").AddComponent<PlayMakerFSM>();
            var action = Made<TFEDebugAction>();
            action.test = fsm.FsmVariables.GetFsmBool("test");
            // The action sends this event when the test flag is set, which moves the FSM into
            // Testing.
            action.isTestEvent = new FsmEvent("TEST");
            fsm.AddState("Check", action);
            fsm.AddState("Testing");
            fsm.AddTransition("Check", "TEST", "Testing");
            Frames(2);
            // The options are put back only after the frames have run, so the asserts below still
            // see what the action did while testing was on.
            options.EnableTesting = false;
            options.DebugLanguagesOFF();

            Assert.Equal("Testing", fsm.ActiveStateName);
            Assert.True(fsm.FsmVariables.GetFsmBool("test").Value);
        }
    }
}
