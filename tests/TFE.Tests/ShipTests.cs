extern alias game;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.AI;
using WelraNo.Settings;
using Xunit;
using static game::TFE;
using static TFE.Tests.MissionScene;

namespace TFE.Tests
{
    public class ShipTests : EngineTest
    {

        static MeshRenderer Renderer() { return Make<MeshRenderer>("Renderer"); }

        // The mission scene's parts that a typed word goes through: the mission, the player's ship
        // with its rocket launchers, the HUD, the spawning manager, the effects and the pools.
        internal static void BuildMission()
        {
            Make<Camera>("Main Camera").tag = "MainCamera";
            // The settings asset outlives a test, so its prefab list starts empty here.
            Settings<PrefabSettings>.instance.items.Clear();
            foreach (var pool in new[] { "Ships", "BSProjectiles", "VFX", "TargetLines", "Collectables", "Turrets" })
                PoolManager.Pools.Create(pool);

            Prefab("", "rocket", () => Rocket().gameObject);
            Prefab("vfx_explosions", "explosion", () => Make<Rigidbody>("Explosion").gameObject);
            Prefab("bs_projectiles", "target_line", () => { var l = Make<TFEGPTargetLine>("TargetLine"); l.lineRenderer = l.gameObject.AddComponent<LineRenderer>(); return l.gameObject; });
            Prefab("collectables", "gp_text", () => Fsm(Make<Transform>("Text")).gameObject);

            var bs = Make<TFEGPBrainShip>("BrainShip");
            bs.mainFSM = Fsm(bs); bs.hullFSM = Fsm(Make<Transform>("Hull")); bs.rocketLauncherFSM = Fsm(Make<Transform>("Launcher"));
            bs.engineParticleUtilities = Make<TFEGPParticleUtilities>("Engine");
            bs.cannonT = Make<Transform>("Cannon", bs.transform);
            bs.leftRocketLauncherT = Make<Transform>("LeftLauncher", bs.transform);
            bs.rightRocketLauncherT = Make<Transform>("RightLauncher", bs.transform);
            bs.leftRocket = Rocket();
            bs.rightRocket = Rocket();

            var ui = Make<TFEGPUI>("UI");
            ui.uiLeft = Make<TFEGPUILeft>("Left", ui.transform);
            ui.uiLeft.shotsFSM = Fsm(ui.uiLeft);

            var gp = Make<TFEGP>("GamePlay");
            gp.ui = ui;
            gp.activeShips = new List<TFEGPShip>();
            gp.timeRestrainedShips = new List<TFEGPShip>();
            gp.activeCapsules = new List<TFEGPCapsule>();
            gp.activeProjectiles = new List<TFEGPProjectile>();

            Make<TFEGPSpawningManager>("Spawning").screenRatioRef = 1;

            var vfx = Make<TFEGPVfx>("Vfx");
            vfx.damageFeedbackMR = Renderer();
            vfx.nukeExplosionFeedbackMR = Renderer();
            vfx.laserExplosionFeedbackMR = Renderer();
            vfx.timeStopFeedbackMR = Renderer();
        }

        // A ship with one part whose word has the given length.
        internal static GameObject ShipPrefab(int wordLength)
        {
            return EnemyPrefab<TFEGPShip>(wordLength, ship => ship.navMeshAgent = ship.gameObject.AddComponent<NavMeshAgent>());
        }

        // An enemy of the given class in its trigger box with one part whose word has the given length.
        internal static GameObject EnemyPrefab<T>(int wordLength, System.Action<T> setUp) where T : TFEGPObject
        {
            return EngineHost.Prefab(() =>
            {
                var enemy = Enemy<T>(typeof(T).Name, wordLength, true);
                setUp(enemy);
                return enemy.gameObject;
            });
        }

        [Fact]
        public void TypingAShipsWordDestroysTheShip()
        {
            EngineHost.Boot(typeof(TFEGPShip).Assembly, null);
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            BuildMission();
            Frames(2);

            var ship = PoolManager.Pools["Ships"].Spawn(ShipPrefab(4)).GetComponent<TFEGPShip>();
            SRF.Components.SRSingleton<TFEGP>.Instance.activeShips.Add(ship);
            var destroyed = new List<TFEGPShip>();
            ship.OnShipDestroyed = destroyed.Add;
            var word = ship.GetComponentInChildren<TFEGPWord>();
            // The word comes from the dictionary on a worker thread, so frames wait for it in real time.
            for (int i = 0; i < 500 && word.wordLength == 0; i++) { Frames(1); System.Threading.Thread.Sleep(10); }
            ship.InitializeLayers();
            Frames(90);
            Assert.Equal(4, word.word.Length);

            EngineHost.TypeText(word.word.ToLower());
            Frames(120);

            Assert.Equal(new[] { ship }, destroyed);
            Assert.True(ship.destroyedByPlayer);
            Assert.Empty(SRF.Components.SRSingleton<TFEGP>.Instance.activeShips);
            Assert.Equal(4, gamePlay.data.energy);
            Assert.False(PoolManager.Pools["Ships"].IsSpawned(ship.transform));
        }
    }
}
