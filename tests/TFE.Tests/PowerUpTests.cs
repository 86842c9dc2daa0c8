extern alias game;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static game::TFE;
using static TFE.Tests.ShipTests;

namespace TFE.Tests
{
    public class PowerUpTests : EngineTest
    {
        TFEGPBrainShip bs;
        TFEGPObject enemy;
        TFEGPShip ship { get { return enemy as TFEGPShip; } }
        TFEGPWord word;

        // The mission of ShipTests with the brain ship's power-ups, their FSMs, the HUD's power-up FSMs and the trigger
        // boxes of the brain ship and of its wider shield, then one enemy (a fighter or a bullet) whose word has the
        // given length, ahead of the brain ship. Every power-up has the given level.
        void Start(int wordLength, PowerUpLevel level = PowerUpLevel.One, bool bullet = false)
        {
            EngineHost.Boot(typeof(TFEGPShip).Assembly, null);
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            foreach (var item in player.PowerUps.Values) item.level = level;
            BuildMission();
            PoolManager.Pools.Create("Projectiles");
            Prefab("aadefend", "bs_projectiles", () =>
            {
                var beam = Make<TFEGPBrainShipAADefendLaser>("AADefendLaser");
                beam.laserBGLineRenderer = Make<LineRenderer>("BG", beam.transform); beam.laserLineRenderer = Make<LineRenderer>("Beam", beam.transform);
                beam.shootPS = Make<ParticleSystem>("Shoot", beam.transform); beam.explosionPS = Make<ParticleSystem>("Explosion", beam.transform);
                beam.animator = beam.gameObject.AddComponent<Animator>();
                return beam.gameObject;
            });
            Make<MeshRenderer>("Background").gameObject.AddComponent<TFEGPBackground>();
            bs = TFEGPBrainShip.Instance;
            bs.atomBombFSM = Fsm(bs); bs.coreFSM = Fsm(bs); bs.laserLeftFSM = Fsm(bs); bs.laserRightFSM = Fsm(bs);
            bs.shieldFSM = Fsm(bs); bs.antiRadarFSM = Fsm(bs); bs.aaDefendLeftFSM = Fsm(bs); bs.aaDefendRightFSM = Fsm(bs); bs.cannonFSM = Fsm(bs);
            bs.atomBombFSM.AddState("Idle"); bs.atomBombFSM.AddState("Fire");
            bs.atomBombFSM.AddTransition("Idle", "FIRE", "Fire");
            bs.atomBombPowerUp = Make<TFEGPBrainShipAtomBomb>("AtomBomb", bs.transform);
            bs.timeStopPowerUp = Make<TFEGPBrainShipTimeStop>("TimeStop", bs.transform);
            var laser = bs.laserPowerUp = Make<TFEGPBrainShipLaser>("Laser", bs.transform);
            laser.laserAnimator = laser.gameObject.AddComponent<Animator>();
            laser.leftLaserT = laser.rightLaserT = laser.transform;
            laser.laserBGLineRenderer = Make<LineRenderer>("LaserBG"); laser.laserLineRenderer = Make<LineRenderer>("Laser");
            laser.chargingPS = Make<ParticleSystem>("Charging"); laser.explosionPS = Make<ParticleSystem>("Explosion");
            bs.bsSpine = Make<TFEGPBrainShipSpine>("Spine", bs.transform);
            bs.antiradarPowerUp = Make<TFEGPBrainShipAntiradar>("Antiradar", bs.transform);
            bs.aadefendPowerUp = Make<TFEGPBrainShipAADefend>("AADefend", bs.transform);
            bs.aadefendPowerUp.leftLaserT = bs.aadefendPowerUp.rightLaserT = bs.aadefendPowerUp.transform;
            bs.aadefendPowerUp.shootingDuration = 1;
            bs.shieldPowerUp = Make<TFEGPBrainShipShield>("Shield", bs.transform);
            Trigger(bs, 1); Trigger(bs.shieldPowerUp, 6);
            var left = TFEGPUI.Instance.uiLeft;
            left.atomBombFSM = Fsm(left); left.laserFSM = Fsm(left); left.timeStopFSM = Fsm(left);
            left.atomBombTimerFSM = Fsm(left); left.laserTimerFSM = Fsm(left); left.timeStopTimerFSM = Fsm(left);
            var right = TFEGPUI.Instance.uiRight = Make<TFEGPUIRight>("Right", TFEGPUI.Instance.transform);
            right.antiRadarFSM = Fsm(right); right.aaDefenseFSM = Fsm(right); right.antiradarTimerFSM = Fsm(right); right.aaDefendTimerFSM = Fsm(right);
            TFEGP.Instance.InitBS(); // the intro cinematic hands over to the brain ship
            Frames(2);

            var prefab = bullet ? EnemyPrefab<TFEGPProjectile>(wordLength, p => p.OnWordReady = new UnityEvent()) : ShipPrefab(wordLength);
            enemy = PoolManager.Pools[bullet ? "Projectiles" : "Ships"].Spawn(prefab).GetComponent<TFEGPObject>();
            enemy.transform.position = new Vector3(0, 0, 20);
            if (bullet) TFEGP.Instance.AddActiveProjectile((TFEGPProjectile)enemy);
            else { ship.shipSubType = EnemySubType.Fighter; TFEGP.Instance.activeShips.Add(ship); }
            word = enemy.GetComponentInChildren<TFEGPWord>();
            for (int i = 0; i < 500 && word.wordLength == 0; i++) { Frames(1); System.Threading.Thread.Sleep(10); }
            enemy.InitializeLayers();
            Frames(90);
        }

        static void Trigger(Component owner, float size)
        {
            var box = owner.gameObject.AddComponent<BoxCollider>();
            box.size = Vector3.one * size;
            box.isTrigger = true;
            owner.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        }

        // The enemy flies into the zone collider of that name (Area1..3), as the scene has them in front of the player.
        void Enter(string area)
        {
            var zone = new GameObject(area).AddComponent<BoxCollider>();
            zone.transform.position = enemy.transform.position;
            zone.size = new Vector3(60, 10, 1);
            zone.isTrigger = true;
            Frames(1);
        }

        static PowerUpsItem Charges(PowerUpTypes type, int count)
        {
            var item = gamePlay.PowerUps[type];
            item.count = count;
            return item;
        }

        [Fact]
        public void SpaceSpendsABombChargeAndTheBombFinishesTheWords()
        {
            Start(4);
            var item = Charges(PowerUpTypes.AtomBomb, 1);
            EngineHost.PressKey(KeyCode.Space);
            Frames(1);
            Assert.Equal(0, item.count);
            Assert.True(item.active);
            Assert.Equal("Fire", bs.atomBombFSM.ActiveStateName);

            bs.atomBombPowerUp.StartCooldownTimer(); // the methods the scene's Fire state calls
            bs.atomBombPowerUp.Explode();
            Frames(120);
            Assert.Empty(TFEGP.Instance.activeShips);
            Assert.False(PoolManager.Pools["Ships"].IsSpawned(ship.transform));
        }

        [Fact]
        public void ShiftSpendsATimeStopChargeAndSlowsTheShipsForItsDuration()
        {
            Start(4);
            var item = Charges(PowerUpTypes.TimeStop, 1);
            ship.SetSpeed(10, 1);
            EngineHost.PressKey(KeyCode.LeftShift);
            Frames(60);
            Assert.Equal(0, item.count);
            Assert.True(TFEGP.Instance.timeStoped);
            Assert.Equal(10 * bs.timeStopPowerUp.multiplier, ship.navMeshAgent.speed, 3);

            Frames(60 * (int)bs.timeStopPowerUp.effectDuration);
            Assert.False(TFEGP.Instance.timeStoped);
            Assert.True(item.active); // until its cooldown ends
        }

        [Theory]
        [InlineData(4, true)]
        [InlineData(5, false)] // level one takes ships of up to 4 letters
        public void EnterSpendsALaserChargeOnAFighterWithFewEnoughLetters(int letters, bool fired)
        {
            Start(letters);
            var item = Charges(PowerUpTypes.Laser, 1);
            EngineHost.PressKey(KeyCode.Return);
            Frames(180);
            Assert.Equal(fired ? 0 : 1, item.count);
            Assert.Equal(!fired, PoolManager.Pools["Ships"].IsSpawned(ship.transform));
        }

        [Fact]
        public void ABombCooldownPausesWithTheGameAndItsFsmActionSeesItEnd()
        {
            Start(4);
            var timer = Fsm(bs);
            var wait = new HutongGames.PlayMaker.Actions.TFEBSPowerupCooldownAction { powerUp = HutongGames.PlayMaker.Actions.TFEBSPowerupCooldownAction.PowerUp.AtomBomb, currentCooldown = new HutongGames.PlayMaker.FsmInt(), onCooldownReached = new HutongGames.PlayMaker.FsmEvent("READY") };
            wait.Reset();
            timer.AddState("Cooldown", wait); timer.AddState("Ready");
            timer.AddTransition("Cooldown", "READY", "Ready");
            var item = Charges(PowerUpTypes.AtomBomb, 2);
            EngineHost.PressKey(KeyCode.Space); EngineHost.ReleaseKey(KeyCode.Space);
            Frames(1);
            bs.atomBombPowerUp.StartCooldownTimer();
            bs.atomBombPowerUp.Explode();
            Frames(60);
            float left = bs.atomBombPowerUp.remainingCooldown;
            Assert.Equal(14, left, 0);
            TFEGP.Instance.paused = true;
            Frames(120);
            Assert.Equal(left, bs.atomBombPowerUp.remainingCooldown);
            TFEGP.Instance.paused = false;
            Frames(60 * 15);
            Assert.Equal(0, bs.atomBombPowerUp.remainingCooldown);
            Assert.Equal("Ready", timer.ActiveStateName);
            EngineHost.PressKey(KeyCode.Space); // a second charge goes after the cooldown
            Frames(1);
            Assert.Equal(0, item.count);
        }

        [Fact]
        public void TheTutorialBlocksTheKeysThenGivesABombAndWaitsForThePlayerToUseIt()
        {
            Start(4);
            HutongGames.PlayMaker.Actions.TFETutorialAction Step(HutongGames.PlayMaker.Actions.TFETutorialAction.Action action, bool block = false)
            {
                var step = new HutongGames.PlayMaker.Actions.TFETutorialAction { action = action, blockPowerUps = block, powerUpType = PowerUpTypes.AtomBomb, onPowerUpUsed = new HutongGames.PlayMaker.FsmEvent("USED") };
                step.Reset();
                return step;
            }
            var tutorial = Fsm(TFEGP.Instance);
            tutorial.AddState("Blocked", Step(HutongGames.PlayMaker.Actions.TFETutorialAction.Action.BlockPowerUps, true));
            tutorial.AddState("Give", Step(HutongGames.PlayMaker.Actions.TFETutorialAction.Action.GivePowerUpCharge), Step(HutongGames.PlayMaker.Actions.TFETutorialAction.Action.BlockPowerUps));
            tutorial.AddState("Wait", Step(HutongGames.PlayMaker.Actions.TFETutorialAction.Action.WaitPowerUpUsage));
            tutorial.AddState("Used");
            tutorial.AddTransition("Blocked", "NEXT", "Give");
            tutorial.AddTransition("Give", "FINISHED", "Wait");
            tutorial.AddTransition("Wait", "USED", "Used");
            var item = Charges(PowerUpTypes.AtomBomb, 0);
            Frames(1);
            Assert.True(TFEGP.Instance.powerUpsBlockedByTutorial);

            tutorial.SendEvent("NEXT");
            Frames(2);
            Assert.Equal(1, item.count);
            Assert.Equal("Wait", tutorial.ActiveStateName);
            Assert.True(TFEGP.Instance.waitingForPlayerPowerUp);
            EngineHost.PressKey(KeyCode.Space);
            Frames(2);
            Assert.Equal(0, item.count);
            Assert.Equal("Used", tutorial.ActiveStateName);
            Assert.False(TFEGP.Instance.waitingForPlayerPowerUp);
        }

        [Theory]
        [InlineData(2, 5, 10)] // level one's shield takes a ship of up to 2 letters for one shield
        [InlineData(3, 6, 7)]  // a longer one passes it and costs a life a letter
        public void TheShieldTakesAShipOfFewEnoughLettersAndRefillsAfterItsCooldown(int letters, int shields, int lives)
        {
            Start(letters);
            enemy.transform.position = new Vector3(0, 0, 2.5f); // into the shield's box, not yet the ship's
            Frames(90);
            enemy.transform.position = Vector3.zero;
            Frames(2);
            Assert.Equal(shields, gamePlay.shields);
            Assert.Equal(lives, gamePlay.lives);
            Frames(60 * 10);
            Assert.Equal(6, gamePlay.shields);
        }

        [Fact]
        public void AADefendShootsDownAShortBulletInTheSecondZoneThenCoolsDown()
        {
            Start(2, bullet: true);
            var item = gamePlay.PowerUps[PowerUpTypes.AADefend];
            Enter("Area2");
            Assert.True(item.active);
            Assert.True(PoolManager.Pools["VFX"].IsSpawned(Object.FindObjectOfType<TFEGPBrainShipAADefendLaser>().transform));
            Frames(30);
            Assert.Empty(TFEGP.Instance.activeProjectiles);
            Assert.Equal(1, gamePlay.data.bullets);
            Frames(60 * 15);
            Assert.False(item.active);
        }
    }
}
