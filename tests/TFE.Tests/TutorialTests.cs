/*
 * Drives the tutorial's steps and the test spawning panel through a built mission scene, then
 * checks what they do to the game state. Each test starts a fresh easy game on mission 0 through
 * StartTutorial. It then builds a PlayMaker FSM whose states hold TFETutorialAction steps made by
 * Step, runs frames or sends events, and asserts on the gameplay objects reached through the game
 * alias.
 */
extern alias game;
using HutongGames.PlayMaker.Actions;
using PathologicalGames;
using SRF.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WelraNo.Settings;
using Xunit;
using static game::TFE;
using static TFE.Tests.MissionScene;

namespace TFE.Tests
{
    // The example's mission scene on the tutorial level (mission 0, where no wave spawns ships): the tutorial's steps
    // and the test scene's spawner.
    public class TutorialTests : EngineTest
    {
        /// <summary>
        /// Order matters here: the game is booted and a new game made before the mission number is
        /// set and the scene built. The two frames run the built scene before a test adds its own
        /// objects.
        /// </summary>
        static void StartTutorial()
        {
            BootTests.BootGame(); // ship words come from the dictionary
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            // Mission 0 is the tutorial level, where no wave spawns ships, so the only ships are
            // the ones a test spawns itself.
            player.Mission = 0;
            MissionScene.Build(MissionScene.Mission(1, 1));
            Frames(2);
        }

        public override void Dispose()
        {
            gamePlay = new GamePlay(); // the tutorial's level, mission end and invulnerability are not the next test's
            base.Dispose();
        }

        /// <summary>
        /// Wraps one TFETutorialAction with its action and pause flag. For Action.Pause the flag
        /// chooses the direction: true pauses the game and the default false resumes it, as the
        /// Pause and Resume states below use.
        /// </summary>
        static TFETutorialAction Step(TFETutorialAction.Action action, bool pause = false)
        {
            return Made<TFETutorialAction>(s => { s.action = action; s.pause = pause; });
        }

        [Fact]
        public void TheAsteroidStepSendsTheTutorialAsteroidAtThePlayerAndThePauseStepHoldsIt()
        {
            StartTutorial();
            // The asteroid prefab has to be in the settings before any frame runs the Asteroid
            // state.
            Settings<PrefabSettings>.instance.items.Add(new PrefabItem { id = "tutorialAsteroid", category = "collectables", prefab = EngineHost.Prefab(() => Make<Rigidbody>("TutorialAsteroid").gameObject) });
            var tutorial = Fsm(Make<Transform>("Tutorial"));
            tutorial.AddState("Asteroid", Step(TFETutorialAction.Action.SpawnTutorialObject));
            // Watch has no action, so the FSM waits there until PAUSE is sent.
            tutorial.AddState("Watch"); tutorial.AddState("Pause", Step(TFETutorialAction.Action.Pause, true)); tutorial.AddState("Resume", Step(TFETutorialAction.Action.Pause));
            tutorial.AddTransition("Asteroid", "FINISHED", "Watch");
            tutorial.AddTransition("Watch", "PAUSE", "Pause");
            tutorial.AddTransition("Pause", "RESUME", "Resume");
            // The 25 asserted below is 5 units of travel at 5 a second, so these 61 frames cover
            // about one second.
            Frames(61);
            var asteroid = Gp.asteroidTutorial;
            Assert.True(PoolManager.Pools["Ships"].IsSpawned(asteroid));
            // The asteroid comes straight down the centre line, so only z changes.
            Assert.Equal(0, asteroid.position.x);
            Assert.InRange(asteroid.position.z, 24.9f, 25.1f); // from the spawning line (30), 5 a second towards the player

            tutorial.SendEvent("PAUSE");
            // While the game is paused, 60 frames leave z at 25.
            Frames(60);
            Assert.True(Gp.paused);
            Assert.InRange(asteroid.position.z, 24.9f, 25.1f);
            tutorial.SendEvent("RESUME");
            // After resuming, another 60 frames carry the asteroid 5 more units, from 25 to 20.
            Frames(60);
            Assert.False(Gp.paused);
            Assert.InRange(asteroid.position.z, 19.9f, 20.1f);
        }

        [Fact]
        public void TheClosingStepsCountTheShipsContinueTheTvShowSuccessAndEndTheMission()
        {
            StartTutorial();
            // The TV FSM gets a Continue state reached by CONTINUE from Idle, so the continue step
            // shows up as a state change.
            var tv = Gp.ui.uiTV.tvFSM;
            tv.AddState("Continue");
            tv.AddTransition("Idle", "CONTINUE", "Continue");
            // The mission status FSM is replaced by one whose Success state records that
            // MISSION_SUCCESS arrived.
            var status = Gp.ui.uiDisplay.missionStatusFSM = Fsm(Make<Transform>("MissionStatus"));
            status.AddState("Idle"); status.AddState("Success");
            status.AddTransition("Idle", "MISSION_SUCCESS", "Success");
            var tutorial = Fsm(Make<Transform>("Tutorial"));
            var count = Step(TFETutorialAction.Action.GetData);
            // Count writes the figures into the tutorial FSM's ints destroyed and active on every
            // frame, so they stay current as ships spawn.
            count.everyFrame = true;
            count.totalShipsDestroyed = tutorial.FsmVariables.GetFsmInt("destroyed");
            count.currentActiveShips = tutorial.FsmVariables.GetFsmInt("active");
            tutorial.AddState("Count", count);
            // Close runs the continue and completed steps together before FINISHED leads on to
            // End.
            tutorial.AddState("Close", Step(TFETutorialAction.Action.TutorialContinue), Step(TFETutorialAction.Action.TutorialCompleted));
            tutorial.AddState("End", Step(TFETutorialAction.Action.EndMission));
            tutorial.AddState("Done");
            tutorial.AddTransition("Count", "NEXT", "Close");
            tutorial.AddTransition("Close", "FINISHED", "End");
            tutorial.AddTransition("End", "FINISHED", "Done");
            Frames(2);
            // One fighter is spawned and none destroyed, and the tutorial level spawns no others,
            // so the counts must read 1 and 0.
            SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(EnemyType.Droid, EnemySubType.Fighter, EnemyMovement.Seek, null);
            Frames(2);
            Assert.Equal(1, count.currentActiveShips.Value);
            Assert.Equal(0, count.totalShipsDestroyed.Value);

            tutorial.SendEvent("NEXT");
            // No frames run after NEXT: the Close, End and Done transitions and their effects on
            // the TV, the status and the mission all happen within SendEvent.
            Assert.Equal("Done", tutorial.ActiveStateName);
            Assert.Equal("Continue", tv.ActiveStateName);
            Assert.Equal("Success", status.ActiveStateName);
            Assert.True(Gp.missionCompleted);
            Assert.Equal(GamePlay.Mission.Completed, gamePlay.mission);
        }

        [Fact]
        public void TestSpawningSpawnsTheChosenShipAndGivesChargesAndInvulnerability()
        {
            StartTutorial();
            var go = new GameObject("TestSpawning");
            // Components are added while the object is inactive, so every field of TestSpawning is
            // set before it wakes on SetActive(true).
            go.SetActive(false);
            var test = go.AddComponent<TestSpawning>();
            test.subTypeDP = go.AddComponent<TMP_Dropdown>(); test.skinDP = go.AddComponent<TMP_Dropdown>(); test.movementDP = go.AddComponent<TMP_Dropdown>();
            test.isUFOToggle = go.AddComponent<Toggle>(); test.initializeManuallyToggle = go.AddComponent<Toggle>();
            test.addToTimeRestrainedListToggle = go.AddComponent<Toggle>(); test.isPlayerInvulnerableToggle = go.AddComponent<Toggle>();
            test.shipIdIF = go.AddComponent<TMP_InputField>();
            test.spawnButton = go.AddComponent<Button>(); test.spawnAsteroidButton = go.AddComponent<Button>();
            test.atomPowerUpButton = go.AddComponent<Button>(); test.timeStopPowerUpButton = go.AddComponent<Button>(); test.laserPowerUpButton = go.AddComponent<Button>();
            go.SetActive(true);
            Frames(1);

            // The dropdown holds the skin as its integer index.
            test.skinDP.value = (int)EnemySkin.Black;
            test.addToTimeRestrainedListToggle.isOn = true;
            test.spawnButton.onClick.Invoke();
            Frames(180);
            var ship = Assert.Single(Gp.activeShips);
            Assert.Equal(EnemySkin.Black, ship.objectSkin);
            Assert.Equal(new[] { ship }, Gp.timeRestrainedShips);
            Assert.True(ship.transform.position.z < 22); // past the entry, seeking the player

            // Both controls take effect at once, with no frames run: one press gives one laser
            // charge and the toggle sets invulnerability.
            test.laserPowerUpButton.onClick.Invoke();
            test.isPlayerInvulnerableToggle.isOn = true;
            Assert.Equal(1, gamePlay.PowerUps[PowerUpTypes.Laser].count);
            Assert.True(gamePlay.isPlayerInvulnerable);
        }
    }
}
