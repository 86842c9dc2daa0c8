extern alias game;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static game::TFE;
using static TFE.Tests.MissionScene;

namespace TFE.Tests
{
    // The HUD and the PlayMaker actions that drive a mission, each in an FSM of the example's mission scene.
    public class MissionActionTests : EngineTest
    {
        // A new pilot on mission 1 (one fighter and a black ship, far apart); waves held unless asked.
        static void StartMission(bool waves = false)
        {
            // Wait for the opening cinematic, since the actions below assume the mission is
            // running.
            MissionTests.StartMission(1, 30);
            Until(() => Gp.startCinematicCompleted, 600);
            // Pause(true) holds the waves; passing waves = true leaves them running.
            TFEGPWaveManager.Instance.Pause(!waves);
        }

        // The first ship of the wave, its word drawn from the dictionary.
        static TFEGPShip FirstShip()
        {
            // Lets the waves run just until a ship exists whose word has been drawn, then holds
            // them again so no more ships arrive.
            TFEGPWaveManager.Instance.Pause(false);
            Until(() => Gp.activeShips.Count > 0 && Gp.activeShips[0].GetComponentInChildren<TFEGPWord>().wordLength > 0, 500, 10);
            TFEGPWaveManager.Instance.Pause(true);
            return Gp.activeShips[0];
        }

        // A HUD display's FSM that counts the events it is sent, by name.
        static Dictionary<string, int> Display(out PlayMakerFSM fsm, params string[] events)
        {
            // Every event counter starts at zero.
            var counts = events.ToDictionary(e => e, e => 0);
            fsm = new GameObject("Display").AddComponent<PlayMakerFSM>();
            fsm.AddState("Idle");
            // A global transition per event, so each event re-enters its state from anywhere and
            // adds one to its count.
            foreach (var e in events) { fsm.AddState(e, new Count { name = e, counts = counts }); fsm.AddGlobalTransition(e, e); }
            return counts;
        }

        /// <summary>
        /// Adds one to its event's count on entry and finishes at once, leaving the state free to
        /// be entered again.
        /// </summary>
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
            // After the 15 DOWN events for the start, damage of 4 brings 4 more, 19 in all.
            Assert.Equal(15, lives["DOWN"]); // a display of 25 less the 10 lives of hull level one
            gamePlay.DamagePlayerShip(4);
            Frames(2);
            Assert.Equal(19, lives["DOWN"]);
            gamePlay.HealPlayerShip(3);
            Frames(2);
            // Healing 3 sends 3 UP events.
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
            // The display fills with 6 UP events, one per shield point.
            Assert.Equal(6, shields["UP"]);
            gamePlay.DamagePlayer(8);
            Frames(2);
            // Damage of 8 empties all 6 shield points, and the display is not marked active.
            Assert.Equal(6, shields["DOWN"]);
            Assert.Equal(0, shields["ACTIVE"]);
            gamePlay.HealPlayerShield(2);
            Frames(2);
            Assert.Equal(1, shields["ACTIVE"]);
            // Healing 2 marks it active once and adds 2 UP events to the earlier 6, giving 8.
            Assert.Equal(8, shields["UP"]);
        }

        [Fact]
        public void TheTextCounterCountsUpToItsTargetInPaddedDigitsThenSendsItsEvent()
        {
            var counter = Made<TFEGPUITextCounterAction>();
            var fsm = new GameObject("Score").AddComponent<PlayMakerFSM>();
            // Counts from 0 to 50 at 100 per second, shown in 5 characters.
            counter.startingValue = 0; counter.targetValue = 50; counter.valueCatchUpPerSecond = 100; counter.numberOfCharacters = 5;
            counter.valueString = fsm.FsmVariables.GetFsmString("text");
            counter.OnTargetReached = new FsmEvent("REACHED");
            fsm.AddState("Count", counter);
            fsm.AddState("Shown");
            fsm.AddTransition("Count", "REACHED", "Shown");
            // A frame of 0.25 s adds 100 × 0.25 = 25, shown zero-padded as 00025 and short of the
            // target, so the FSM stays in Count.
            Frames(1, 0.25f);
            Assert.Equal("00025", counter.valueString.Value);
            Assert.Equal("Count", fsm.ActiveStateName);
            // The next quarter second reaches 50, which sends REACHED and moves to Shown.
            Frames(1, 0.25f);
            Assert.Equal("00050", counter.valueString.Value);
            Assert.Equal("Shown", fsm.ActiveStateName);
        }

        static TFEGameplayAction Gameplay(TFEGameplayAction.Action kind, bool value = false)
        {
            var action = Made<TFEGameplayAction>();
            // value goes to both pause and disablePause, so one helper serves the Pause and
            // DisablePause kinds.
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
            // S0 pauses the game; S1 stays until the game is not paused.
            var fsm = Run(null, Gameplay(TFEGameplayAction.Action.Pause, true), Gameplay(TFEGameplayAction.Action.ContinueWhenNotPaused));
            Frames(40);
            Assert.True(Gp.paused);
            // Still waiting in S1 while the game is paused.
            Assert.Equal("S1", fsm.ActiveStateName);
            Escape();
            Assert.False(Gp.paused);
            // Escape unpauses, so S1 finishes and the chain reaches Done.
            Assert.Equal("Done", fsm.ActiveStateName);
        }

        [Fact]
        public void DisabledPauseIgnoresEscape()
        {
            StartMission();
            // With pause disabled, Escape below must not pause the game.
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
            // Waves run here, so only the first action's pause keeps ships from spawning.
            StartMission(true);
            var resume = Made<TFEGPUIResumeGPAction>();
            // S0 holds the spawning and S1 resumes it; S0's FINISHED is sent on to Held, which
            // waits for BOSS_SHOWN before running S1.
            var fsm = Run(null, new TFEGPUIResumeGPAction { pauseState = TFEGPUIResumeGPAction.PauseState.Pause }, resume);
            fsm.AddState("Held");
            fsm.AddTransition("S0", "FINISHED", "Held");
            fsm.AddTransition("Held", "BOSS_SHOWN", "S1");
            Frames(300);
            // Held for 300 frames without a single ship.
            Assert.Equal(0, Gp.totalShipsSpawned);
            fsm.SendEvent("BOSS_SHOWN");
            // After BOSS_SHOWN, S1 resumes the waves and ships come within 600 frames.
            Until(() => Gp.totalShipsSpawned > 0, 600);
            Assert.Equal("Done", fsm.ActiveStateName);
        }

        // The fields the scene's designer left on None.
        static T None<T>(T action)
        {
            // Each public field whose type is a NamedVariable and that is still null gets a new
            // instance with UseVariable set, as PlayMaker's None; the write test relies on the
            // action leaving such fields alone.
            foreach (var field in typeof(T).GetFields())
                if (typeof(NamedVariable).IsAssignableFrom(field.FieldType) && field.GetValue(action) == null)
                {
                    var none = (NamedVariable)System.Activator.CreateInstance(field.FieldType);
                    none.UseVariable = true;
                    field.SetValue(action, none);
                }
            return action;
        }

        [Fact]
        public void TheVarsStepReadsTheMissionsValues()
        {
            StartMission();
            // Damage of 3 leaves 7 of the 10 lives of hull level one, with shields untouched at 6.
            gamePlay.DamagePlayerShip(3);
            var read = Made<TFEGPVarsAction>();
            // Output fields start with other values so the asserts show the action overwrote them.
            read.mission = new FsmEnum { Value = GamePlay.Mission.Failed };
            read.powerUp = new FsmEnum { Value = PowerUpTypes.TimeStop };
            read.powerUpLevel = new FsmEnum { Value = PowerUpLevel.Seven };
            read.timeSlowed = true;
            var fsm = Run(null, read);
            // Bound after Run but before the frame runs the action, so it writes into these
            // variables.
            read.lives = fsm.FsmVariables.GetFsmInt("lives");
            read.shields = fsm.FsmVariables.GetFsmInt("shields");
            Frames(1);
            Assert.Equal(7, read.lives.Value);
            Assert.Equal(6, read.shields.Value);
            // The read overwrote Failed with the mission's Undefined, the preset level with the
            // real one, and true with false.
            Assert.Equal(GamePlay.Mission.Undefined, read.mission.Value);
            Assert.Equal(gamePlay.PowerUps[PowerUpTypes.TimeStop].level, read.powerUpLevel.Value);
            Assert.False(read.timeSlowed.Value);
        }

        [Fact]
        public void TheVarsStepWritesOnlyTheValuesItNames()
        {
            StartMission();
            var write = Made<TFEGPVarsAction>();
            write.write = true;
            // Writes lives, score (which lands in data.energy) and one power-up count; everything
            // else goes through None and stays as it was.
            write.lives = 3; write.score = 40;
            write.powerUp = new FsmEnum { Value = PowerUpTypes.Laser };
            write.powerUpCount = 2;
            Run(null, None(write));
            Frames(1);
            Assert.Equal(3, gamePlay.lives);
            Assert.Equal(40, gamePlay.data.energy);
            Assert.Equal(2, gamePlay.PowerUps[PowerUpTypes.Laser].count);
            // Shields and mission were left on None, so the write kept their current values.
            Assert.Equal(6, gamePlay.shields);
            Assert.Equal(GamePlay.Mission.Undefined, gamePlay.mission);
        }

        [Fact]
        public void TheShipsDestroyStepDestroysItForThePlayer()
        {
            StartMission();
            var ship = FirstShip();
            // The action runs on the ship's own object and destroys that ship.
            Run(ship.gameObject, Made<TFEShipAction>());
            Frames(1);
            Assert.DoesNotContain(ship, Gp.activeShips);
            Assert.True(ship.destroyedByPlayer);
            // It left the active ships and counts as destroyed by the player.
            Assert.Equal(1, Gp.totalShipsDestroyed);
        }

        [Fact]
        public void TheRegularSpawnStepSpawnsTheShipItNamesThroughTheSpawningManager()
        {
            StartMission();
            var spawn = Made<TFESpawnShipAction>();
            spawn.action = TFESpawnShipAction.Action.RegularSpawn;
            // Droid fighter that seeks, spawned black.
            spawn.shipType = EnemyType.Droid; spawn.shipSubType = EnemySubType.Fighter; spawn.shipMovement = EnemyMovement.Seek;
            spawn.isBlack = true;
            // 0.25 places it a quarter across the spawning line, from -half to +half: with a half
            // size of 10, the line runs from -10 to 10 and a quarter across is -5, which is -half
            // / 2.
            spawn.xRelativePosition = 0.25f;
            Run(null, spawn);
            Frames(1);
            // Waves are held, so the spawned ship is the only active one.
            var ship = Assert.Single(Gp.activeShips);
            Assert.Equal(EnemySkin.Black, ship.objectSkin);
            Assert.Equal(-TFEGPSpawningManager.Instance.halfHorizontalSizeRef / 2, ship.transform.position.x, 3); // a quarter across the spawning line
        }

        [Fact]
        public void AShipLaunchesAChildInItsSkinFromItsHangarToItsLaunchPointThenSetsItFree()
        {
            StartMission();
            var mother = FirstShip();
            // The child is expected to copy this skin.
            mother.SetSkin(EnemySkin.Gold);
            var hangar = Make<Transform>("Hangar", mother.transform);
            var launch = Make<Transform>("Launch", mother.transform);
            launch.localPosition = new Vector3(2, 1, -1);
            // Shared by the three steps: Spawn stores the new ship in it, Animate and Activate
            // read it.
            var child = new FsmGameObject();
            var spawn = Made<TFESpawnShipAction>();
            spawn.action = TFESpawnShipAction.Action.Spawn;
            spawn.parent = mother.gameObject; spawn.spawnPosition = hangar.gameObject; spawn.spawnedShip = child;
            var animate = Made<TFESpawnShipAction>();
            animate.action = TFESpawnShipAction.Action.Animate;
            animate.spawnedShip = child; animate.launchPosition = launch.gameObject; animate.duration = 0.5f;
            var activate = Made<TFESpawnShipAction>();
            activate.action = TFESpawnShipAction.Action.Activate;
            activate.spawnedShip = child; activate.spawnPosition = hangar.gameObject; activate.launchPosition = launch.gameObject;
            // Activate takes the ship out over the launch distance and over 0.5 s, then sets it
            // free.
            activate.launchDistance = 3; activate.duration = 0.5f;
            var fsm = Run(mother.gameObject, spawn, animate, activate);
            Frames(1);
            var ship = child.Value.GetComponent<TFEGPShip>();
            // Right after spawning, the child sits under the mother in her gold skin and is not
            // yet an active ship.
            Assert.Equal(mother.transform, ship.transform.parent);
            Assert.Equal(EnemySkin.Gold, ship.objectSkin);
            Assert.DoesNotContain(ship, Gp.activeShips);
            Until(() => fsm.ActiveStateName == "S2", 60);
            // Animate brings it to the launch point's local x and y with z at 0 instead of -1.
            Assert.Equal(new Vector3(2, 1, 0), ship.transform.localPosition);
            Until(() => fsm.ActiveStateName == "Done", 60);
            Assert.Equal(0, ship.transform.position.y, 3);
            // After Activate the ship is at world y 0 and has joined the active ships.
            Assert.Contains(ship, Gp.activeShips);
            Until(() => ship.layersInitialized, 120);

            animate.spawnedShip = new FsmGameObject(); // nothing spawned: nothing to launch
            var none = Run(null, animate);
            Frames(1);
            Assert.Equal("Done", none.ActiveStateName);
        }

        [Fact]
        public void AWordSetProtectedTakesNoTyping()
        {
            StartMission();
            var ship = FirstShip();
            // Wait for its score, which comes once its layers are set up.
            Until(() => ship.score > 0, 600); // its layers set up in Area1
            var word = ship.GetComponentInChildren<TFEGPWord>();
            var protect = Made<TFEWordAction>();
            protect.stateToSet = WordState.Protected;
            Run(word.gameObject, protect);
            Frames(1);
            // Typing the ship's word in lowercase would target it if the word were not protected.
            EngineHost.TypeText(word.word.ToLower());
            Frames(120); // the player's shots would have destroyed it by now
            Assert.Contains(ship, Gp.activeShips);
            Assert.Equal(WordState.Protected, word.state);
        }

        [Fact]
        public void AShipsShieldPropagatesToItsPartsProtectingTheirWordsUntilItGoesOff()
        {
            StartMission();
            var ship = FirstShip();
            Until(() => ship.score > 0, 600);
            var word = ship.GetComponentInChildren<TFEGPWord>();
            ship.ShieldInteract(true);
            // The shield switches the part's word between Protected and Active right away, with no
            // frame in between.
            Assert.Equal(WordState.Protected, word.state);
            ship.ShieldInteract(false);
            Assert.Equal(WordState.Active, word.state);
        }

        [Fact]
        public void ASkeletonTakesTheSkinOfItsShip()
        {
            StartMission();
            var ship = FirstShip();
            ship.SetSkin(EnemySkin.Gold);
            var turret = Make<Transform>("Turret", ship.transform).gameObject;
            // Inactive while the skeleton and the TFESpineSkeleton are added, so they wake with
            // the skeleton data already set.
            turret.SetActive(false);
            var skeleton = turret.AddComponent<Spine.Unity.SkeletonAnimation>();
            skeleton.skeletonDataAsset = ship.GetComponent<Spine.Unity.SkeletonAnimation>().skeletonDataAsset;
            turret.AddComponent<TFESpineSkeleton>();
            turret.SetActive(true);
            Run(turret, Made<TFESetSpineSkinAction>());
            Frames(1);
            // The turret's skeleton takes the ship's gold skin.
            Assert.Equal("gold", skeleton.Skeleton.Skin.Name);
        }

        [Fact]
        public void ThePartAnimationStepPlaysItsStateAndItsAntiradarOnTheirTracks()
        {
            // Skeleton data built by hand: one root bone and four animations of 0.5 s each.
            var data = new Spine.SkeletonData();
            data.Bones.Add(new Spine.BoneData(0, "root"));
            foreach (var name in new[] { "intercept", "intercept_loop", "antiradar", "antiradar_loop" }) data.Animations.Add(new Spine.Animation(name, 0.5f));
            var asset = ScriptableObject.CreateInstance<Spine.Unity.SkeletonDataAsset>();
            asset.InitializeWithData(data);
            var part = new GameObject("Part");
            part.SetActive(false);
            var skeleton = part.AddComponent<Spine.Unity.SkeletonAnimation>();
            skeleton.skeletonDataAsset = asset;
            part.AddComponent<TFESpineAnimation>();
            var play = Made<TFESpineAnimationAction>();
            play.stateToPlay = TFESpineAnimation.AnimationState.Intercept;
            var jam = Made<TFESpineAnimationAction>();
            jam.action = TFESpineAnimationAction.Action.Antiradar;
            jam.antiradarState = TFESpineAnimation.AntiradarState.Active;
            // The FSM is set up while the part is inactive; activation wakes the skeleton and the
            // TFESpineAnimation with the asset in place.
            Run(part, play, jam);
            part.SetActive(true);
            Frames(2);
            // The animation state plays on track 1, the antiradar on track 2.
            Assert.Equal("intercept", skeleton.AnimationState.GetCurrent(1).Animation.Name);
            Assert.Equal("antiradar", skeleton.AnimationState.GetCurrent(2).Animation.Name);
            Frames(40);
            // Once the 0.5 s intercept has run out, the looping intercept takes its place on track
            // 1.
            Assert.Equal("intercept_loop", skeleton.AnimationState.GetCurrent(1).Animation.Name);
        }

        [Fact]
        public void EnergyAndCrystalsShowThePlayersAndFollowTheirChanges()
        {
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            player.data.Energy = 120;
            var hud = new GameObject("EnergyCrystals");
            // Built inactive so the text fields are set before the component wakes.
            hud.SetActive(false);
            var shown = hud.AddComponent<TFEUIEnergyCrystals>();
            shown.energyTmp = Make<TMPro.TextMeshProUGUI>("Energy"); shown.crystalsTmp = Make<TMPro.TextMeshProUGUI>("Crystals");
            hud.SetActive(true);
            Frames(1);
            Assert.Equal("120", shown.energyTmp.text);
            // The display shows the player's values, and none of its crystals are set yet.
            Assert.Equal("0", shown.crystalsTmp.text);
            player.data.Crystals = 7;
            Frames(1);
            // A change to the player's crystals shows on the next frame.
            Assert.Equal("7", shown.crystalsTmp.text);
        }
    }
}
