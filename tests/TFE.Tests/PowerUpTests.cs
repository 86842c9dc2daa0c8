extern alias game;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using Xunit;
using static game::TFE;
using static TFE.Tests.ShipTests;

namespace TFE.Tests
{
    public class PowerUpTests : EngineTest
    {
        TFEGPBrainShip bs;
        TFEGPShip ship;
        TFEGPWord word;

        // The mission of ShipTests with the brain ship's power-ups, their FSMs and the HUD's power-up FSMs,
        // and one ship whose word has the given length.
        void Start(int wordLength)
        {
            EngineHost.Boot(typeof(TFEGPShip).Assembly, null);
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            BuildMission();
            Make<MeshRenderer>("Background").gameObject.AddComponent<TFEGPBackground>();
            bs = TFEGPBrainShip.Instance;
            bs.atomBombFSM = Fsm(bs); bs.coreFSM = Fsm(bs); bs.laserLeftFSM = Fsm(bs); bs.laserRightFSM = Fsm(bs);
            bs.atomBombFSM.AddState("Idle"); bs.atomBombFSM.AddState("Fire");
            bs.atomBombFSM.AddTransition("Idle", "FIRE", "Fire");
            bs.atomBombPowerUp = Make<TFEGPBrainShipAtomBomb>("AtomBomb", bs.transform);
            bs.timeStopPowerUp = Make<TFEGPBrainShipTimeStop>("TimeStop", bs.transform);
            var laser = bs.laserPowerUp = Make<TFEGPBrainShipLaser>("Laser", bs.transform);
            laser.laserAnimator = laser.gameObject.AddComponent<Animator>();
            laser.leftLaserT = laser.rightLaserT = laser.transform;
            laser.laserBGLineRenderer = Make<LineRenderer>("LaserBG"); laser.laserLineRenderer = Make<LineRenderer>("Laser");
            laser.chargingPS = Make<ParticleSystem>("Charging"); laser.explosionPS = Make<ParticleSystem>("Explosion");
            var left = TFEGPUI.Instance.uiLeft;
            left.atomBombFSM = Fsm(left); left.laserFSM = Fsm(left); left.timeStopFSM = Fsm(left);
            left.atomBombTimerFSM = Fsm(left); left.laserTimerFSM = Fsm(left); left.timeStopTimerFSM = Fsm(left);
            Frames(2);

            ship = PoolManager.Pools["Ships"].Spawn(ShipPrefab(wordLength)).GetComponent<TFEGPShip>();
            ship.shipSubType = EnemySubType.Fighter;
            TFEGP.Instance.activeShips.Add(ship);
            word = ship.GetComponentInChildren<TFEGPWord>();
            for (int i = 0; i < 500 && word.wordLength == 0; i++) { Frames(1); System.Threading.Thread.Sleep(10); }
            ship.InitializeLayers();
            Frames(90);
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
            Charges(PowerUpTypes.AtomBomb, 1);
            EngineHost.PressKey(KeyCode.Space);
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
    }
}
