extern alias game;
using System.Linq;
using PathologicalGames;
using SRF.Components;
using UnityEngine;
using Xunit;
using static game::TFE;

namespace TFE.Tests
{
    // A mission plays from the start through the game's classes, on the example's scene (example/MissionScene.cs).
    public class MissionTests : EngineTest
    {
        // A new pilot on mission 1 with the given fighters in the wave (mission 1 adds one black ship).
        internal static void StartMission(int fighters, float timeBetweenShips = 1, bool fightersShoot = false)
        {
            StartMission(MissionScene.Mission(fighters, timeBetweenShips), fightersShoot);
        }

        internal static void StartMission(TFEGPMission mission, bool fightersShoot = false, Difficulty difficulty = Difficulty.Easy)
        {
            BootTests.BootGame(); // words come from the dictionary, which opens on a worker thread
            NewGame("Pilot", difficulty, Mode.ARC);
            player.Mission = 1;
            MissionScene.Build(mission, fightersShoot);
            Frames(2);
        }

        // A mission of target ships (mission 1 copies one of its ships as a black ship, and a copied target is a target too).
        static TFEGPMission Targets(TFEGPMission.MissionType type, float timerValue = 0)
        {
            var mission = MissionScene.Mission(0, 0);
            mission.missionType = type;
            mission.numberOfMissionTargets = 1;
            mission.numberOfTargetsToSpawnBosses = 2; // no boss stage before the second target
            var target = MissionScene.Fighter();
            target.fighterId = TFEGPMission.TFEWaveSpawnShip.FighterIds.Fighter; // the scene's fighter, by name
            mission.targetShip = new TFEGPMission.TFEChanceSpawn { ship = target };
            mission.shipsToSpawn = new System.Collections.Generic.List<TFEGPMission.TFEChanceSpawn> { new TFEGPMission.TFEChanceSpawn { ship = MissionScene.Fighter(), chanceToBeSpawned = 1 } };
            mission.timeBetweenShipsMin = mission.timeBetweenShipsMax = 1;
            mission.timerValue = timerValue;
            return mission;
        }

        // An enemy's words come from the dictionary on a worker thread, so frames wait for them in real time, as the engine's
        // would (its score is read from them once its layers are set up).
        internal static void AwaitWords(TFEGPObject enemy)
        {
            Until(() => enemy.GetComponentInChildren<TFEGPWord>(true).wordLength > 0, 500, 10);
        }

        static void HoldWaves()
        {
            TFEGPWaveManager.Instance.Pause(true); // no ship comes, so the only word shown is the test's
        }

        static TFEGPWord ShownWord() { return Words.words.FirstOrDefault(w => !string.IsNullOrEmpty(w.word) && w.gameObject.activeInHierarchy); }

        static void TypeShownWords(int ships)
        {
            // Two ships may carry the same word, and one typing then takes both.
            while (Gp.totalShipsDestroyed < ships)
            {
                Until(() => Gp.totalShipsDestroyed >= ships || (ShownWord() != null && ShownWord().GetComponentInParent<TFEGPShip>().inArea1));
                if (Gp.totalShipsDestroyed >= ships) break;
                EngineHost.TypeText(ShownWord().word.ToLower());
                Frames(5);
            }
        }

        [Fact]
        public void AWaveSpawnsShipsCarryingDictionaryWords()
        {
            StartMission(2);
            Until(() => Gp.activeShips.Count == 3 && Gp.activeShips.All(s => s.GetComponentInChildren<TFEGPWord>().word.Length == 4));
            Assert.All(Gp.activeShips, s => Assert.Matches("^[A-Z]{4}$", s.GetComponentInChildren<TFEGPWord>().word));
            Assert.Equal(3, Gp.totalShipsSpawned);
        }

        [Fact]
        public void TypingAShipsWordDestroysItAndAddsItsScoreToEnergy()
        {
            StartMission(1, 30);
            Until(() => Gp.activeShips.Count > 0);
            var ship = Gp.activeShips[0];
            AwaitWords(ship);
            Until(() => ship.score > 0); // its layers set up in Area1
            EngineHost.TypeText(ship.GetComponentInChildren<TFEGPWord>().word.ToLower());
            Until(() => !PoolManager.Pools["Ships"].IsSpawned(ship.transform), 200); // back in the pool
            Assert.DoesNotContain(ship, Gp.activeShips);
            Assert.True(ship.destroyedByPlayer);
            Assert.Equal(4, gamePlay.data.energy);
            Assert.Equal(10, gamePlay.lives);
        }

        // A crash is no kill: it pays no score and counts for no medal, and it lights the HUD's hit lights.
        [Fact]
        public void AShipThatReachesThePlayerCostsALifeALetterAndPaysNothing()
        {
            StartMission(1, 30);
            Until(() => Gp.activeShips.Count > 0);
            var ship = Gp.activeShips[0];
            AwaitWords(ship);
            Assert.Equal("Off", Gp.ui.uiLeft.redLightsFSM.ActiveStateName);
            Until(() => gamePlay.lives < 10);
            Assert.Equal(6, gamePlay.lives);
            Assert.Single(Gp.activeShips);
            Assert.False(ship.destroyedByPlayer);
            Assert.Equal((0, 0), (gamePlay.data.energy, Gp.totalShipsDestroyed));
            Assert.Equal("Hit", Gp.ui.uiLeft.redLightsFSM.ActiveStateName);
        }

        // A wave's entries are drawn each as many times as its amount says.
        [Fact]
        public void AWaveDrawsEachShipItsAmountOfTimes()
        {
            var mission = MissionScene.Mission(1, 30);
            var frigates = MissionScene.Fighter(9);
            frigates.subType = EnemySubType.Frigate;
            mission.waves[0].ships.Add(frigates);
            StartMission(mission);
            Until(() => TFEGPWaveManager.Instance.spawnItems != null);
            var drawn = TFEGPWaveManager.Instance.spawnItems.ToList();
            drawn.Remove(drawn.First(i => i.isBlackShip)); // the black ship is an item marked and copied
            Assert.Equal((1, 9), (drawn.Count(i => i.subType == EnemySubType.Fighter), drawn.Count(i => i.subType == EnemySubType.Frigate)));
        }

        // A ship back from the pool hears none of its last spawn's handlers (a counter mission's filler ship is no target).
        [Fact]
        public void APooledShipKeepsNoDestroyedHandlerFromItsLastSpawn()
        {
            StartMission(1, 30);
            HoldWaves();
            var spawning = SRSingleton<TFEGPSpawningManager>.Instance;
            int heard = 0;
            spawning.SpawnShip(EnemyType.Droid, EnemySubType.Fighter, EnemyMovement.Seek, null, OnDestroyed: s => heard++);
            var ship = Gp.activeShips.Last();
            ship.DestroyObject(byPlayer: false);
            Frames(90); // back in the pool
            spawning.SpawnShip(EnemyType.Droid, EnemySubType.Fighter, EnemyMovement.Seek, null);
            Assert.Same(ship, Gp.activeShips.Last());
            ship.DestroyObject(byPlayer: false);
            Assert.Equal(1, heard);
        }

        // An enemy's inner layer opens once its outer layer is down, in each life the pool gives it, and its last part down
        // destroys the enemy.
        [Fact]
        public void AnInnerLayerOpensOnceTheOuterIsDownInEachLife()
        {
            StartMission(1, 30);
            HoldWaves();
            var enemy = Object.Instantiate(EngineHost.Prefab(() =>
            {
                var outer = MissionScene.Enemy<TFEGPObject>("Enemy", 3, true);
                var inner = MissionScene.Enemy<TFEGPObject>("Inner", 3, true).layersRef[0];
                inner.parts[0].transform.SetParent(outer.transform, false);
                outer.layersRef[0].hasLayersBlockedByLayers = true;
                outer.layersRef[0].layersBlockedByLayersIds = new System.Collections.Generic.List<int> { 1 };
                outer.layersRef.Add(inner);
                return outer.gameObject;
            })).GetComponent<TFEGPObject>();
            var (outerPart, innerPart) = (enemy.layersRef[0].parts[0], enemy.layersRef[1].parts[0]);
            Until(() => Dictionary.initialized);
            for (int life = 1; life <= 2; life++)
            {
                enemy.InitializeLayers();
                Frames(70); // its layers set up a second on
                outerPart.OnProjectileCollision();
                Frames(2);
                Assert.True(innerPart.active);
                innerPart.OnProjectileCollision();
                Frames(2);
                Assert.False(enemy.layersInitialized);
            }
        }

        [Fact]
        public void TheLastShipDestroyedCompletesTheMissionAndSavesProgressAndMedal()
        {
            StartMission(1);
            TypeShownWords(2);
            Until(() => gamePlay.mission == GamePlay.Mission.Completed, 300);
            Assert.Equal(2, player.Mission);
            Assert.Equal(Medails.Medail.Gold, player.Medails[1]);
            Assert.Equal(gamePlay.data.energy, player.data.Energy); // the mission's energy folded into the new profile
            Assert.Equal(2, PlayerManager.player.GetInt("MISSION", 0));
        }

        // The medal is the share of spawned ships and projectiles that were destroyed (two ships each way here): 0.9 and up
        // is gold, 0.8 or less bronze, silver in between.
        [Theory]
        [InlineData(16, Medails.Medail.Gold)]   // 18 / 20
        [InlineData(15, Medails.Medail.Silver)] // 17 / 20
        [InlineData(14, Medails.Medail.Bronze)] // 16 / 20
        public void TheMedalFollowsTheShareOfSpawnedThatWasDestroyed(int projectilesDestroyed, Medails.Medail medal)
        {
            StartMission(1);
            Until(() => Gp.totalShipsSpawned > 0);
            Gp.totalProjectilesSpawned = 18;
            Gp.totalProjectilesDestroyed = projectilesDestroyed;
            TypeShownWords(2);
            Until(() => gamePlay.mission == GamePlay.Mission.Completed, 300);
            Assert.Equal(medal, player.Medails[1]);
        }

        [Fact]
        public void LosingEveryLifeFailsTheMission()
        {
            StartMission(3, 30);
            gamePlay.lives = 4; // the first ship to reach the player takes them all
            Until(() => gamePlay.mission == GamePlay.Mission.Failed);
            Assert.Equal(0, gamePlay.lives);
            Assert.True(Gp.paused);
            Assert.Equal(1, player.Mission);
        }

        [Fact]
        public void EscapePausesAndResumes()
        {
            StartMission(1, 30);
            Until(() => Gp.activeShips.Count > 0 && Gp.activeShips[0].navMeshAgent.enabled);
            EngineHost.PressKey(KeyCode.Escape);
            Frames(60);
            EngineHost.ReleaseKey(KeyCode.Escape);
            var ship = Gp.activeShips[0].transform;
            Vector3 at = ship.position;
            Frames(60);
            Assert.True(Gp.paused);
            Assert.Equal(at, ship.position);
            EngineHost.PressKey(KeyCode.Escape);
            Frames(60);
            Assert.False(Gp.paused);
            Assert.NotEqual(at, ship.position);
        }

        [Fact]
        public void AnAsteroidCarriesAWordTypingDestroysItForItsScoreAndItsCrystalIsConsumed()
        {
            StartMission(1, 30);
            HoldWaves();
            SRSingleton<TFEGPSpawningManager>.Instance.SpawnAsteroid(true);
            var asteroid = Object.FindObjectOfType<TFEGPAsteroid>();
            AwaitWords(asteroid);
            Until(() => asteroid.score > 0); // its layers set up in Area1
            string word = ShownWord().word;
            EngineHost.TypeText(word.ToLower());
            Until(() => gamePlay.data.crystals > 0, 300);
            Assert.False(asteroid.active);
            Assert.Equal(word.Length, gamePlay.data.energy);
            Assert.InRange(gamePlay.data.crystals, 12, 15); // a small or medium crystal from an asteroid
        }

        [Fact]
        public void ACapsuleDestroyedGivesWhatThePlayerLacks()
        {
            StartMission(1, 30);
            HoldWaves();
            gamePlay.lives = 3; // shields full, and full power-up charges leave only the hull to mend
            foreach (var type in new[] { PowerUpTypes.AtomBomb, PowerUpTypes.Laser, PowerUpTypes.TimeStop }) gamePlay.PowerUps[type].count = 3;
            SRSingleton<TFEGPSpawningManager>.Instance.SpawnCapsule();
            var capsule = Gp.activeCapsules.Single();
            Assert.Equal(TFEGPCapsule.CapsuleType.HULL, capsule.capsuleType);
            AwaitWords(capsule);
            Until(() => capsule.score > 0);
            EngineHost.TypeText(ShownWord().word.ToLower());
            Until(() => gamePlay.lives > 3, 300);
            Assert.Equal(8, gamePlay.lives);
            Assert.Equal(3, gamePlay.data.energy);
            Assert.Empty(Gp.activeCapsules);
        }

        [Fact]
        public void AFighterShootsABulletThatFliesAtThePlayerAndCostsALifeALetter()
        {
            StartMission(1, 30, fightersShoot: true);
            gamePlay.PowerUps[PowerUpTypes.AADefend].available = false; // else the player's anti-air beam shoots it down in Area2
            gamePlay.shields = 0; // and the shield takes a word this short
            Until(() => Gp.activeProjectiles.Count > 0);
            AwaitWords(Gp.activeProjectiles[0]);
            Assert.Equal(TFEZone.Zones.Zone2, Gp.activeShips[0].currentZone);
            Until(() => gamePlay.lives < 10);
            Assert.Equal(9, gamePlay.lives); // a bullet's word is one letter on the first levels
            Assert.Empty(Gp.activeProjectiles);
            Assert.Equal(1, Gp.totalProjectilesSpawned);
        }

        [Fact]
        public void ACounterMissionCompletesOnceItsTargetsAreDown()
        {
            StartMission(Targets(TFEGPMission.MissionType.Counter));
            Until(() => Gp.activeShips.Count == 2);
            Gp.activeShips.ForEach(AwaitWords);
            var first = Gp.activeShips[0];
            Until(() => first.score > 0);
            EngineHost.TypeText(first.GetComponentInChildren<TFEGPWord>().word.ToLower());
            Until(() => Gp.totalShipsDestroyed == 1, 300);
            Frames(30);
            Assert.Equal(GamePlay.Mission.Undefined, gamePlay.mission);
            TypeShownWords(2);
            Until(() => gamePlay.mission == GamePlay.Mission.Completed, 300);
            Assert.Equal(2, TFEGPWaveManager.Instance.targetShipsDestroyed);
        }

        [Fact]
        public void ACounterMissionFailsWhenATargetGetsAway()
        {
            StartMission(Targets(TFEGPMission.MissionType.Counter));
            Until(() => Gp.activeShips.Count > 0);
            new GameObject("Boundary", typeof(TFEGPBoundaries), typeof(BoxCollider)).GetComponent<BoxCollider>().isTrigger = true;
            GameObject.Find("Boundary").transform.position = Gp.activeShips[0].transform.position;
            Frames(2);
            Assert.Equal(GamePlay.Mission.Failed, gamePlay.mission);
        }

        // The target ships of a timer mission are held, their layers not set up, until the timer (24 on the mission's clock,
        // which runs twice as fast on Easy); the mission completes once they are down too.
        [Fact]
        public void ATimerMissionHoldsItsTargetsUntilItsTime()
        {
            StartMission(Targets(TFEGPMission.MissionType.Timer, 24));
            Until(() => Gp.activeShips.Count == 3);
            var target = Gp.activeShips.Single(s => s.isTarget);
            Gp.activeShips.ForEach(AwaitWords);
            foreach (var ship in Gp.activeShips.Where(s => s != target).ToList())
            {
                Until(() => ship.score > 0);
                EngineHost.TypeText(ship.GetComponentInChildren<TFEGPWord>().word.ToLower());
                Frames(5);
            }
            Until(() => Gp.totalShipsDestroyed == 2, 300);
            Assert.Contains(target, Gp.timeRestrainedShips);
            Assert.False(target.layersInitialized);
            Assert.False(TFEGPWaveManager.Instance.reachedTimer);
            Until(() => TFEGPWaveManager.Instance.reachedTimer);
            Assert.Empty(Gp.timeRestrainedShips);
            Assert.Equal(GamePlay.Mission.Undefined, gamePlay.mission);
            TypeShownWords(3);
            Until(() => gamePlay.mission == GamePlay.Mission.Completed, 300);
        }

        // A timer mission's filler ships are drawn by their chances; a draw past chances that add up to just under one (three
        // ships at 0.33) takes the last ship.
        [Fact]
        public void AFillerDrawPastChancesJustUnderOneTakesTheLastShip()
        {
            var mission = Targets(TFEGPMission.MissionType.Timer, 24);
            var fighter = mission.shipsToSpawn[0];
            fighter.chanceToBeSpawned = 0.33f;
            mission.shipsToSpawn.AddRange(new[] { fighter, fighter });
            mission.allShipsSpawnDuration = 1000; // a thousand draws, some past 0.99
            StartMission(mission);
            Until(() => Gp.activeShips.Count > 0);
        }

        [Fact]
        public void LivesFollowTheHullLevel()
        {
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            gamePlay.Init();
            Assert.Equal(10, gamePlay.maxLives);
            player.PowerUps[PowerUpTypes.Hull].level = PowerUpLevel.Seven;
            gamePlay.Init();
            Assert.Equal(25, gamePlay.lives);
        }

        [Fact]
        public void ZonesTellTheShipWhereItIsAndTheBoundaryRemovesItWithoutScore()
        {
            StartMission(1, 30);
            Until(() => Gp.activeShips.Count > 0);
            var ship = Gp.activeShips[0];
            Until(() => ship.currentZone == TFEZone.Zones.Zone3);
            Assert.True(ship.inArea1);
            new GameObject("Boundary", typeof(TFEGPBoundaries), typeof(BoxCollider)).GetComponent<BoxCollider>().isTrigger = true;
            GameObject.Find("Boundary").transform.position = ship.transform.position;
            Frames(2);
            Assert.DoesNotContain(ship, Gp.activeShips);
            Assert.False(ship.destroyedByPlayer);
            Assert.Equal(0, gamePlay.data.energy);
        }
    }
}
