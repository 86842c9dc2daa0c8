extern alias game;
using System.Collections.Generic;
using System.Linq;
using SRF.Components;
using UnityEngine;
using Xunit;
using static game::TFE;

namespace TFE.Tests
{
    // J7: turrets and their weapons on the example's mission scene (example/MissionScene.cs): the spawning manager mounts a
    // gun or a shield generator from the turret pool on a frigate's socket.
    public class TurretTests : EngineTest
    {
        static TFEGP Gp { get { return SRSingleton<TFEGP>.Instance; } }

        // A new pilot's first mission, its waves held, and a frigate sent in with the given turret.
        static TFEGPShip Frigate(EnemyTurretType turret)
        {
            BootTests.BootGame();
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            player.Mission = 1;
            MissionScene.Build(MissionScene.Mission(1, 30));
            Frames(2);
            TFEGPWaveManager.Instance.Pause(true);
            Random.InitState(1); // the first socket rolls for a shield (one in ten on level 1); this seed keeps its gun
            SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(EnemyType.Droid, EnemySubType.Frigate, EnemyMovement.Seek, new List<EnemyTurretType> { turret }, "One");
            return Gp.activeShips.Single();
        }

        // Frames until the condition holds; words come from the dictionary on a worker thread, so this waits in real time too.
        static void Until(System.Func<bool> condition, int frames = 3000)
        {
            for (int i = 0; i < frames && !condition(); i++) { Frames(1); if (i % 10 == 0) System.Threading.Thread.Sleep(1); }
            Assert.True(condition());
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
            Until(() => bullet.GetComponentInChildren<TFEGPWord>(true).wordLength > 0);
            Assert.Matches("^[A-Z]$", bullet.GetComponentInChildren<TFEGPWord>(true).word);

            // The barrel's angle is the player's bearing from the gun (0 straight down the screen), relative to the ship.
            Frames(30);
            Vector3 to = Gp.BS.transform.position - gun.transform.position;
            float bearing = Mathf.Atan2(to.x, -to.z) * Mathf.Rad2Deg + frigate.transform.localEulerAngles.y;
            Assert.InRange(Mathf.DeltaAngle(bearing, gun.transform.Find("Barrel").localEulerAngles.z), -2f, 2f);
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

            EngineHost.TypeText(generator.word.ToLower());
            Until(() => frigate.turrets[0].destroyed, 300);
            Assert.False(frigate.isShieldOn);
            Assert.Equal(WordState.Active, hull.state);
            EngineHost.TypeText(hull.word.ToLower());
            Until(() => !frigate.active, 300);
            Assert.True(frigate.destroyedByPlayer);
        }
    }
}
