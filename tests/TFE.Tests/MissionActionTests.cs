extern alias game;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using SRF.Components;
using UnityEngine;
using Xunit;
using static game::TFE;
using static TFE.Tests.ShipTests;

namespace TFE.Tests
{
    // J7/J8: the HUD and the PlayMaker actions that drive a mission, each in an FSM of the example's mission scene.
    public class MissionActionTests : EngineTest
    {
        static TFEGP Gp { get { return SRSingleton<TFEGP>.Instance; } }

        // A new pilot on mission 1 (one fighter and a black ship, far apart); waves held unless asked.
        static void StartMission(bool waves = false)
        {
            BootTests.BootGame();
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            player.Mission = 1;
            MissionScene.Build(MissionScene.Mission(1, 30));
            Until(() => Gp.startCinematicCompleted);
            TFEGPWaveManager.Instance.Pause(!waves);
        }

        static void Until(System.Func<bool> condition, int frames = 1500)
        {
            for (int i = 0; i < frames && !condition(); i++) { Frames(1); if (i % 10 == 0) System.Threading.Thread.Sleep(1); }
            Assert.True(condition());
        }

        // The first ship of the wave, its word drawn from the dictionary.
        static TFEGPShip FirstShip()
        {
            TFEGPWaveManager.Instance.Pause(false);
            Until(() => Gp.activeShips.Count > 0 && Gp.activeShips[0].GetComponentInChildren<TFEGPWord>().wordLength > 0);
            TFEGPWaveManager.Instance.Pause(true);
            return Gp.activeShips[0];
        }

        static T Made<T>() where T : FsmStateAction, new()
        {
            var action = new T();
            action.Reset();
            return action;
        }

        // An FSM on the object (a new one if none) running the actions in turn, one state each, then "Done".
        static PlayMakerFSM Run(GameObject owner, params FsmStateAction[] steps)
        {
            var fsm = (owner ?? new GameObject("Fsm")).AddComponent<PlayMakerFSM>();
            for (int i = 0; i < steps.Length; i++) fsm.AddState("S" + i, steps[i]);
            fsm.AddState("Done");
            for (int i = 0; i < steps.Length; i++) fsm.AddTransition("S" + i, "FINISHED", i + 1 < steps.Length ? "S" + (i + 1) : "Done");
            return fsm;
        }

        // A HUD display's FSM that counts the events it is sent, by name.
        static Dictionary<string, int> Display(out PlayMakerFSM fsm, params string[] events)
        {
            var counts = events.ToDictionary(e => e, e => 0);
            fsm = new GameObject("Display").AddComponent<PlayMakerFSM>();
            fsm.AddState("Idle");
            foreach (var e in events) { fsm.AddState(e, new Count { name = e, counts = counts }); fsm.AddGlobalTransition(e, e); }
            return counts;
        }

        class Count : FsmStateAction
        {
            public string name;
            public Dictionary<string, int> counts;
            public override void OnEnter() { counts[name]++; Finish(); }
        }

        [Fact]
        public void TheLivesDisplayShowsThePlayersLivesAndFollowsAHitAndARepair()
        {
            StartMission();
            var lives = Display(out var display, "UP", "DOWN");
            var action = Made<TFEGPUILivesAction>();
            action.livesFSM = display; action.livesIncreasesEvent = "UP"; action.livesDecreasesEvent = "DOWN";
            Run(null, action);
            Frames(1);
            Assert.Equal(15, lives["DOWN"]); // a display of 25 less the 10 lives of hull level one
            gamePlay.DamagePlayerShip(4);
            Frames(2);
            Assert.Equal(19, lives["DOWN"]);
            gamePlay.HealPlayerShip(3);
            Frames(2);
            Assert.Equal(3, lives["UP"]);
        }

        [Fact]
        public void TheShieldDisplayFillsWithTheShieldsEmptiesOnAHitAndComesBackActive()
        {
            StartMission();
            var shields = Display(out var display, "ACTIVE", "UP", "DOWN");
            var action = Made<TFEGPUIShieldAction>();
            action.shieldsFSM = display; action.shieldsActiveEvent = "ACTIVE"; action.shieldsIncreasesEvent = "UP"; action.shieldsDecreasesEvent = "DOWN";
            Run(null, action);
            Frames(1);
            Assert.Equal(6, shields["UP"]);
            gamePlay.DamagePlayer(8);
            Frames(2);
            Assert.Equal(6, shields["DOWN"]);
            Assert.Equal(0, shields["ACTIVE"]);
            gamePlay.HealPlayerShield(2);
            Frames(2);
            Assert.Equal(1, shields["ACTIVE"]);
            Assert.Equal(8, shields["UP"]);
        }

        [Fact]
        public void TheTextCounterCountsUpToItsTargetInPaddedDigitsThenSendsItsEvent()
        {
            var counter = Made<TFEGPUITextCounterAction>();
            var fsm = new GameObject("Score").AddComponent<PlayMakerFSM>();
            counter.startingValue = 0; counter.targetValue = 50; counter.valueCatchUpPerSecond = 100; counter.numberOfCharacters = 5;
            counter.valueString = fsm.FsmVariables.GetFsmString("text");
            counter.OnTargetReached = new FsmEvent("REACHED");
            fsm.AddState("Count", counter);
            fsm.AddState("Shown");
            fsm.AddTransition("Count", "REACHED", "Shown");
            Frames(1, 0.25f);
            Assert.Equal("00025", counter.valueString.Value);
            Assert.Equal("Count", fsm.ActiveStateName);
            Frames(1, 0.25f);
            Assert.Equal("00050", counter.valueString.Value);
            Assert.Equal("Shown", fsm.ActiveStateName);
        }

        static TFEGameplayAction Gameplay(TFEGameplayAction.Action kind, bool value = false)
        {
            var action = Made<TFEGameplayAction>();
            action.action = kind; action.pause = value; action.disablePause = value;
            return action;
        }

        static void Escape()
        {
            EngineHost.PressKey(KeyCode.Escape);
            Frames(1);
            EngineHost.ReleaseKey(KeyCode.Escape);
            Frames(40); // the pause eases in over half a second
        }

        [Fact]
        public void ThePauseStepPausesTheGameAndTheNextWaitsUntilEscapeResumesIt()
        {
            StartMission();
            var fsm = Run(null, Gameplay(TFEGameplayAction.Action.Pause, true), Gameplay(TFEGameplayAction.Action.ContinueWhenNotPaused));
            Frames(40);
            Assert.True(Gp.paused);
            Assert.Equal("S1", fsm.ActiveStateName);
            Escape();
            Assert.False(Gp.paused);
            Assert.Equal("Done", fsm.ActiveStateName);
        }

        [Fact]
        public void DisabledPauseIgnoresEscape()
        {
            StartMission();
            Run(null, Gameplay(TFEGameplayAction.Action.DisablePause, true));
            Frames(1);
            Escape();
            Assert.False(Gp.paused);
        }

        [Fact]
        public void TheMissionSuccessStepShowsSuccessOnTheDisplay()
        {
            StartMission();
            var status = Gp.ui.uiDisplay.missionStatusFSM = new GameObject("MissionStatus").AddComponent<PlayMakerFSM>();
            status.AddState("Idle"); status.AddState("Success");
            status.AddTransition("Idle", "MISSION_SUCCESS", "Success");
            Run(null, Gameplay(TFEGameplayAction.Action.SendMissionSuccess));
            Frames(1);
            Assert.Equal("Success", status.ActiveStateName);
        }

        [Fact]
        public void TheResumeStepLetsHeldWavesSpawnAgain()
        {
            StartMission(true);
            var resume = Made<TFEGPUIResumeGPAction>();
            var fsm = Run(null, new TFEGPUIResumeGPAction { pauseState = TFEGPUIResumeGPAction.PauseState.Pause }, resume);
            fsm.AddState("Held");
            fsm.AddTransition("S0", "FINISHED", "Held");
            fsm.AddTransition("Held", "BOSS_SHOWN", "S1");
            Frames(300);
            Assert.Equal(0, Gp.totalShipsSpawned);
            fsm.SendEvent("BOSS_SHOWN");
            Until(() => Gp.totalShipsSpawned > 0);
            Assert.Equal("Done", fsm.ActiveStateName);
        }

        [Fact]
        public void EnergyAndCrystalsShowThePlayersAndFollowTheirChanges()
        {
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            player.data.Energy = 120;
            var hud = new GameObject("EnergyCrystals");
            hud.SetActive(false);
            var shown = hud.AddComponent<TFEUIEnergyCrystals>();
            shown.energyTmp = Make<TMPro.TextMeshProUGUI>("Energy"); shown.crystalsTmp = Make<TMPro.TextMeshProUGUI>("Crystals");
            hud.SetActive(true);
            Frames(1);
            Assert.Equal("120", shown.energyTmp.text);
            Assert.Equal("0", shown.crystalsTmp.text);
            player.data.Crystals = 7;
            Frames(1);
            Assert.Equal("7", shown.crystalsTmp.text);
        }
    }
}
