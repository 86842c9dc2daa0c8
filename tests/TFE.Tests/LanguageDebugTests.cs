extern alias game;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using SRDebugger.Internal;
using SRF.Service;
using UnityEngine;
using Xunit;

namespace TFE.Tests
{
    // J4 the language actions, J23 the debug options.
    public class LanguageDebugTests : EngineTest
    {
        static T Action<T>() where T : FsmStateAction, new() { var a = new T(); a.Reset(); return a; }

        [Fact]
        public void LanguageActionsSetAndReadTheLanguageAndItsTexts()
        {
            EngineHost.RegisterResource("Lang/Menu test/en", new TextAsset("{\"HELLO\":\"[PILOT] Hello, pilot!\"}"));
            var fsm = new GameObject("Lang").AddComponent<PlayMakerFSM>();
            var set = Action<SetLanguage>();
            set.langCode = Lang.LanguageCode.EN;
            var get = Action<GetLanguage>();
            get.storeResult = fsm.FsmVariables.GetFsmString("lang");
            var text = Action<DictionaryGetText>();
            text.variable = fsm.FsmVariables.GetFsmString("text");
            text.dictionary = "Menu test";
            text.id = "HELLO";
            var missing = Action<DictionaryGetText>();
            missing.variable = fsm.FsmVariables.GetFsmString("missing");
            missing.dictionary = "Menu test";
            missing.id = "NONE";
            missing.defaultValue = "none";
            fsm.AddState("Set", set);
            fsm.AddState("Get", get, text, missing);
            fsm.AddTransition("Set", "FINISHED", "Get");
            Frames(2);

            Assert.Equal("EN", fsm.FsmVariables.GetFsmString("lang").Value);
            Assert.Equal("Hello, pilot!", fsm.FsmVariables.GetFsmString("text").Value);
            Assert.Equal("none", fsm.FsmVariables.GetFsmString("missing").Value);
        }

        [Fact]
        public void DebugOptionsWriteTheDebugSettingsAndTheActionReadsThem()
        {
            // The settings asset's serialized player, as the engine's loader fills it.
            TFEDebugSettings.instance.player = new TFEDebugSettings.Player { data = new TFEDebugSettings.Player.Data() };
            SROptions.OnStartup();
            Assert.Contains(SROptions.Current, SRServiceManager.GetService<InternalOptionsRegistry>().Containers);
            var options = SROptions.Current;
            options.EnableTesting = true;
            options.Mission = 5;
            options.DebugLanguagesON();
            Assert.True(TFEDebugSettings.test);
            Assert.Equal(5, TFEDebugSettings.instance.player.mission);
            Assert.True(WelraNo.Foriero.debugLanguages && WelraNo.PlayerPrefs.GetBool("debugLanguages"));
            Assert.False(options.EnableTestingGameplayUI);

            var fsm = new GameObject("Debug").AddComponent<PlayMakerFSM>();
            var action = Action<TFEDebugAction>();
            action.test = fsm.FsmVariables.GetFsmBool("test");
            action.isTestEvent = new FsmEvent("TEST");
            fsm.AddState("Check", action);
            fsm.AddState("Testing");
            fsm.AddTransition("Check", "TEST", "Testing");
            Frames(2);
            options.EnableTesting = false;
            options.DebugLanguagesOFF();

            Assert.Equal("Testing", fsm.ActiveStateName);
            Assert.True(fsm.FsmVariables.GetFsmBool("test").Value);
        }
    }
}
