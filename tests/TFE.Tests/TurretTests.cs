extern alias game;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using PathologicalGames;
using SRF.Components;
using UnityEngine;
using Xunit;
using static game::TFE;

namespace TFE.Tests
{
    // Turrets and their weapons on the example's mission scene (example/MissionScene.cs): the spawning manager mounts a
    // gun or a shield generator from the turret pool on a frigate's socket.
    public class TurretTests : EngineTest
    {
        // A new pilot's first mission, its waves held.
        static void Scene(Difficulty difficulty = Difficulty.Easy)
        {
            MissionTests.StartMission(MissionScene.Mission(1, 30), difficulty: difficulty);
            TFEGPWaveManager.Instance.Pause(true);
        }

        // A frigate sent in with the given turret.
        static TFEGPShip Frigate(EnemyTurretType turret, Difficulty difficulty = Difficulty.Easy, string id = "One")
        {
            Scene(difficulty);
            Random.InitState(1); // the first socket rolls for a shield (one in ten on level 1); this seed keeps its gun
            SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(EnemyType.Droid, EnemySubType.Frigate, EnemyMovement.Seek, new List<EnemyTurretType> { turret }, id);
            return Gp.activeShips.Single();
        }

        [Fact]
        public void AFrigatesGunAimsAtThePlayerAndFiresABulletCarryingAWord()
        {
            var frigate = Frigate(EnemyTurretType.Cannon);
            var gun = frigate.GetComponentInChildren<TFEGPGunWeapon>();
            Assert.Same(frigate.turrets[0], gun.objectTurret);
            Until(() => Gp.activeProjectiles.Count > 0);
            Assert.Equal(TFEZone.Zones.Zone2, frigate.currentZone);
            var bullet = Gp.activeProjectiles[0];

            // The barrel's angle is the player's bearing from the gun (0 straight down the screen), relative to the ship.
            Frames(5);
            Vector3 to = Gp.BS.transform.position - gun.transform.position;
            float bearing = Mathf.Atan2(to.x, -to.z) * Mathf.Rad2Deg + frigate.transform.localEulerAngles.y;
            Assert.InRange(Mathf.DeltaAngle(bearing, gun.transform.Find("Barrel").localEulerAngles.z), -2f, 2f);

            Until(() => bullet.GetComponentInChildren<TFEGPWord>(true).wordLength > 0);
            Assert.Matches("^[A-Z]$", bullet.GetComponentInChildren<TFEGPWord>(true).word);
        }

        [Fact]
        public void AShieldGeneratorProtectsItsShipsWordUntilItsPartIsDestroyed()
        {
            var frigate = Frigate(EnemyTurretType.Shield);
            Assert.NotNull(frigate.GetComponentInChildren<TFEGPShieldWeapon>());
            var hull = frigate.layersRef[0].parts[0].word;
            var generator = frigate.turrets[0].word;
            Until(() => hull.state == WordState.Protected && generator.wordLength > 0); // the words show as the layer opens
            EngineHost.TypeText(hull.word.ToLower());
            Frames(60);
            Assert.Equal(WordState.Protected, hull.state);
            EngineHost.PressKey(KeyCode.Backspace); // the generator's word may have taken its first letters
            Frames(1);
            EngineHost.ReleaseKey(KeyCode.Backspace);

            EngineHost.TypeText(generator.word.ToLower());
            Until(() => frigate.turrets[0].destroyed, 300);
            Assert.False(frigate.isShieldOn);
            Assert.Equal(WordState.Active, hull.state);
            EngineHost.TypeText(hull.word.ToLower());
            Until(() => !frigate.active, 300);
            Assert.True(frigate.destroyedByPlayer);
        }
    
        // A medium shield generator's two batteries take a hit each: the shield drops (its ship's word open to typing) while one
        // recharges and comes back after the recharge time, a new word on the generator; the third hit destroys it.
        [Fact]
        public void AShieldGeneratorsBatteriesTakeAHitEachThenTheNextDestroysIt()
        {
            var frigate = Frigate(EnemyTurretType.Shield, Difficulty.Medium);
            var shield = frigate.GetComponentInChildren<TFEGPShieldWeapon>();
            var hull = frigate.layersRef[0].parts[0].word;
            var generator = frigate.turrets[0].word;
            for (int hit = 1; hit <= 3; hit++)
            {
                Until(() => hull.state == WordState.Protected && generator.gameObject.activeInHierarchy && generator.tmp.text.Length > 0);
                EngineHost.TypeText(generator.word.ToLower());
                Until(() => !frigate.isShieldOn, 300);
                Assert.Equal(WordState.Active, hull.state);
                if (hit == 3) break;
                Assert.Equal(2 - hit, shield.activeBatteries);
                Frames(30);
                Assert.False(frigate.isShieldOn);
            }
            Until(() => frigate.turrets[0].destroyed, 120);
        }

        // A gun turret's shield battery takes one hit: the gun's light turns on at its mounting and shows the battery consumed,
        // the turret's word comes back a second later with a new word, and the next hit destroys the turret.
        [Fact]
        public void AGunTurretsShieldBatteryTakesAHitThenTheNextDestroysIt()
        {
            var frigate = Frigate(EnemyTurretType.Cannon, id: "Two");
            var turret = frigate.turrets[0];
            var light = frigate.GetComponentInChildren<TFEGPGunWeapon>().shildFSM;
            Frames(1);
            Assert.Equal("On", light.ActiveStateName);
            Until(() => turret.active && turret.word.tmp.text.Length > 0);
            EngineHost.TypeText(turret.word.word.ToLower());
            Until(() => light.ActiveStateName == "Consumed", 300);
            Assert.False(turret.word.gameObject.activeSelf);
            Until(() => turret.word.gameObject.activeSelf && turret.word.tmp.text.Length > 0, 120);
            Assert.False(turret.destroyed);
            EngineHost.TypeText(turret.word.word.ToLower());
            Until(() => turret.destroyed, 300);
        }

        // A turret part's FSM: the animation action plays the part's animation on the ship's skeleton while the part stands;
        // the state action tells it destroyed once its word is typed (the easy shield generator has no batteries); a destroyed
        // part plays its destroy animation and nothing more.
        [Fact]
        public void ATurretPartsActionsPlayItsAnimationAndTellItsStateUntilItsWordDestroysIt()
        {
            var turret = Frigate(EnemyTurretType.Shield).turrets[0];
            var fsm = MissionScene.Fsm(turret);
            fsm.AddState("Idle");
            fsm.AddState("Fire", new TFEObjectPartAnimationAction { animation = TFESpineAnimation.AnimationState.Function1 });
            fsm.AddState("Check", new TFEObjectPartStateAction { targetState = EnemyState.Destroyed, equal = new FsmEvent("GONE"), different = new FsmEvent("ALIVE") });
            fsm.AddState("Alive");
            fsm.AddState("Gone");
            fsm.AddGlobalTransition("FIRE", "Fire");
            fsm.AddGlobalTransition("CHECK", "Check");
            fsm.AddTransition("Check", "ALIVE", "Alive");
            fsm.AddTransition("Check", "GONE", "Gone");
            var skeleton = turret.GetComponentInParent<Spine.Unity.SkeletonAnimation>();
            string Playing() => skeleton.AnimationState.GetCurrent(1)?.Animation.Name;
            Until(() => turret.active && turret.word.wordLength > 0);

            fsm.SendEvent("FIRE");
            Frames(2);
            Assert.Equal("turret/function1", Playing());
            fsm.SendEvent("CHECK");
            Frames(2);
            Assert.Equal("Alive", fsm.ActiveStateName);

            EngineHost.TypeText(turret.word.word.ToLower());
            Until(() => turret.destroyed, 300);
            Assert.Equal("turret/destroy", Playing()); // its layer plays the part's destroy animation
            fsm.SendEvent("CHECK");
            Frames(2);
            Assert.Equal("Gone", fsm.ActiveStateName);
            fsm.SendEvent("FIRE");
            Frames(2);
            Assert.Equal("turret/destroy", Playing());
        }

        // A shield generator's FSM turns on the shield of a mothership that has none, its words protected, then finds none left.
        [Fact]
        public void TheShieldGeneratorActionShieldsAMothershipThatHasNone()
        {
            Scene();
            SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(EnemyType.Droid, EnemySubType.Mothership, EnemyMovement.Seek, null);
            var mothership = Gp.activeShips.Single();
            var part = mothership.GetComponentInChildren<TFEGPObjectPart>();
            Until(() => part.active && part.word.wordLength > 0);
            var fsm = MissionScene.Fsm(new GameObject("Generator").transform);
            fsm.AddState("Evaluate", new TFEShieldGeneratorAction { shipsAvailable = new FsmEvent("SHIPS"), noShipsAvailable = new FsmEvent("NONE") });
            fsm.AddState("Generate", new TFEShieldGeneratorAction { action = TFEShieldGeneratorAction.Action.Generate });
            fsm.AddState("Idle");
            fsm.AddTransition("Evaluate", "SHIPS", "Generate");
            fsm.AddTransition("Generate", "FINISHED", "Evaluate");
            fsm.AddTransition("Evaluate", "NONE", "Idle");
            Frames(5);
            Assert.Equal("Idle", fsm.ActiveStateName);
            Assert.True(mothership.isShieldOn);
            Assert.Equal(WordState.Protected, part.word.state);
        }

        // The explosion action waits its delay, then spawns an explosion of its scale at its object.
        [Fact]
        public void TheExplosionActionSpawnsAnExplosionAtItsObjectAfterItsDelay()
        {
            Scene();
            var wreck = new GameObject("Wreck");
            wreck.transform.position = new Vector3(2, 0, 5);
            MissionScene.Fsm(wreck.transform).AddState("Explode", new TFEExplosionAction { explosionPosition = wreck, explosionScale = 2f, delay = 0.5f });
            Rigidbody[] Explosions() => PoolManager.Pools["VFX"].GetComponentsInChildren<Rigidbody>();
            Frames(24);
            Assert.Empty(Explosions());
            Frames(12);
            var explosion = Explosions().Single().transform;
            Assert.Equal(wreck.transform.position, explosion.position);
            Assert.Equal(Vector3.one * 2, explosion.localScale);
        }
    }
}
