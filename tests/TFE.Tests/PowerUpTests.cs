/*
 * Drives the brain ship's power-ups through the example mission scene with simulated keys and
 * frames. Start builds the scene for a pilot whose power-ups all share one level and holds the
 * waves. It then spawns a single fighter or bullet from its pool, registers it with Gp and keeps
 * it in enemy and its word in word. Every test calls Start first and then acts on bs, enemy and
 * word, with Enter and Charges supplying the zone trigger or charge count a power-up needs. Frame
 * counts are written at 60 a second, so 60 * 15 is a fifteen-second cooldown.
 */
extern alias game;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Xunit;
using static game::TFE;
using static TFE.Tests.MissionScene;

namespace TFE.Tests
{
    public class PowerUpTests : EngineTest
    {
        TFEGPBrainShip bs;
        TFEGPObject enemy;
        /// <summary>
        /// Null when Start spawned a bullet, since a projectile is not a TFEGPShip; the bullet
        /// cases only go through enemy.
        /// </summary>
        TFEGPShip ship { get { return enemy as TFEGPShip; } }
        TFEGPWord word;

        // The example's mission scene for a new pilot whose power-ups all have the given level, its waves held, then one enemy
        // (a fighter or a bullet) whose word has the given length, ahead of the brain ship.
        void Start(int wordLength, PowerUpLevel level = PowerUpLevel.One, bool bullet = false)
        {
            EngineHost.Boot(typeof(TFEGPShip).Assembly, null);
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            player.Mission = 1;
            // Every power-up gets the same level, which the level theories rely on when they pass
            // a single level in.
            foreach (var item in player.PowerUps.Values) item.level = level;
            Build(Mission(1, 30));
            Frames(2);
            // The waves are held so the scene adds no enemies of its own and the tests see only
            // the one made below.
            TFEGPWaveManager.Instance.Pause(true);
            bs = TFEGPBrainShip.Instance;

            // setUp gives a bullet an empty OnWordReady event and a ship a NavMeshAgent, whose
            // speed the time-stop test later reads.
            var prefab = bullet ? EnemyPrefab<TFEGPProjectile>(wordLength, p => p.OnWordReady = new UnityEvent())
                : EnemyPrefab<TFEGPShip>(wordLength, s => s.navMeshAgent = s.gameObject.AddComponent<NavMeshAgent>());
            // Spawned through the pool of its kind, so later IsSpawned checks on "Ships" tell a
            // removed ship from a live one.
            enemy = PoolManager.Pools[bullet ? "Projectiles" : "Ships"].Spawn(prefab).GetComponent<TFEGPObject>();
            enemy.transform.position = new Vector3(0, 0, 20);
            // Registered with Gp the way a spawned enemy would be; a ship is made a Fighter, the
            // only subtype the laser accepts.
            if (bullet) Gp.AddActiveProjectile((TFEGPProjectile)enemy);
            else { ship.shipSubType = EnemySubType.Fighter; Gp.activeShips.Add(ship); }
            word = enemy.GetComponentInChildren<TFEGPWord>();
            // Once the words are in place the layers are set and 90 frames pass, so the enemy has
            // settled before a test acts.
            MissionTests.AwaitWords(enemy);
            enemy.InitializeLayers();
            Frames(90);
        }

        // An enemy of the given class in its trigger box with one part whose word has the given length.
        static GameObject EnemyPrefab<T>(int wordLength, System.Action<T> setUp) where T : TFEGPObject
        {
            // Enemy<T> names the object after the type, e.g. "TFEGPShip", and setUp finishes it
            // before its GameObject becomes the prefab.
            return EngineHost.Prefab(() =>
            {
                var enemy = Enemy<T>(typeof(T).Name, wordLength, true);
                setUp(enemy);
                return enemy.gameObject;
            });
        }

        // The enemy flies into the zone collider of that name (Area1..3), as the scene has them in front of the player.
        void Enter(string area)
        {
            // A fresh trigger centred on the enemy, 60 wide and 1 deep on z, so the enemy is
            // inside it at once; one frame lets the trigger callbacks run.
            var zone = new GameObject(area).AddComponent<BoxCollider>();
            zone.transform.position = enemy.transform.position;
            zone.size = new Vector3(60, 10, 1);
            zone.isTrigger = true;
            Frames(1);
        }

        /// <summary>
        /// Sets a power-up's charge count in gamePlay and returns the item, so tests can watch its
        /// count and active flag.
        /// </summary>
        static PowerUpsItem Charges(PowerUpTypes type, int count)
        {
            var item = gamePlay.PowerUps[type];
            item.count = count;
            return item;
        }

        [Fact]
        public void ABombCooldownPausesWithTheGameAndItsFsmActionSeesItEnd()
        {
            Start(4);
            var timer = Fsm(bs);
            // A cooldown action on the brain ship's FSM that should send READY when the atom
            // bomb's cooldown reaches zero, moving the FSM to Ready.
            var wait = Made<HutongGames.PlayMaker.Actions.TFEBSPowerupCooldownAction>(w => { w.powerUp = HutongGames.PlayMaker.Actions.TFEBSPowerupCooldownAction.PowerUp.AtomBomb; w.currentCooldown = new HutongGames.PlayMaker.FsmInt(); w.onCooldownReached = new HutongGames.PlayMaker.FsmEvent("READY"); });
            timer.AddState("Cooldown", wait); timer.AddState("Ready");
            timer.AddTransition("Cooldown", "READY", "Ready");
            var item = Charges(PowerUpTypes.AtomBomb, 2);
            // Space spends the first of the two charges and starts the cooldown.
            EngineHost.PressKey(KeyCode.Space); EngineHost.ReleaseKey(KeyCode.Space);
            // About one second has run, so the fifteen-second cooldown has 14 left, compared to
            // the nearest whole number.
            Frames(61);
            float left = bs.atomBombPowerUp.remainingCooldown;
            Assert.Equal(14, left, 0);
            // While Gp.paused is set, 120 frames leave the cooldown exactly where it was.
            Gp.paused = true;
            Frames(120);
            Assert.Equal(left, bs.atomBombPowerUp.remainingCooldown);
            Gp.paused = false;
            // Fifteen more seconds take it to zero whatever was left.
            Frames(60 * 15);
            Assert.Equal(0, bs.atomBombPowerUp.remainingCooldown);
            Assert.Equal("Ready", timer.ActiveStateName);
            EngineHost.PressKey(KeyCode.Space); // a second charge goes after the cooldown
            Frames(1);
            // Two charges minus the two presses leaves 0.
            Assert.Equal(0, item.count);
        }

        [Fact]
        public void TheTutorialBlocksTheKeysThenGivesABombAndWaitsForThePlayerToUseIt()
        {
            Start(4);
            // Builds one TFETutorialAction for the atom bomb; USED is the event it sends when the
            // power-up is used.
            HutongGames.PlayMaker.Actions.TFETutorialAction Step(HutongGames.PlayMaker.Actions.TFETutorialAction.Action action, bool block = false)
            {
                return Made<HutongGames.PlayMaker.Actions.TFETutorialAction>(s => { s.action = action; s.blockPowerUps = block; s.powerUpType = PowerUpTypes.AtomBomb; s.onPowerUpUsed = new HutongGames.PlayMaker.FsmEvent("USED"); });
            }
            var tutorial = Fsm(Gp);
            tutorial.AddState("Blocked", Step(HutongGames.PlayMaker.Actions.TFETutorialAction.Action.BlockPowerUps, true));
            // Give holds two actions: one grants a charge, the other runs BlockPowerUps with block
            // false; FINISHED then moves on to Wait.
            tutorial.AddState("Give", Step(HutongGames.PlayMaker.Actions.TFETutorialAction.Action.GivePowerUpCharge), Step(HutongGames.PlayMaker.Actions.TFETutorialAction.Action.BlockPowerUps));
            tutorial.AddState("Wait", Step(HutongGames.PlayMaker.Actions.TFETutorialAction.Action.WaitPowerUpUsage));
            tutorial.AddState("Used");
            tutorial.AddTransition("Blocked", "NEXT", "Give");
            tutorial.AddTransition("Give", "FINISHED", "Wait");
            tutorial.AddTransition("Wait", "USED", "Used");
            // No charges at first, so the single charge seen later can only come from the Give
            // state.
            var item = Charges(PowerUpTypes.AtomBomb, 0);
            Frames(1);
            // The first state, Blocked, has already run and set the block flag.
            Assert.True(Gp.powerUpsBlockedByTutorial);

            tutorial.SendEvent("NEXT");
            Frames(2);
            Assert.Equal(1, item.count);
            Assert.Equal("Wait", tutorial.ActiveStateName);
            Assert.True(Gp.waitingForPlayerPowerUp);
            // Space spends the granted charge, which the Wait state reports as USED.
            EngineHost.PressKey(KeyCode.Space);
            Frames(2);
            Assert.Equal(0, item.count);
            Assert.Equal("Used", tutorial.ActiveStateName);
            Assert.False(Gp.waitingForPlayerPowerUp);
        }

        [Fact]
        public void AADefendShootsDownAShortBulletInTheSecondZoneThenCoolsDown()
        {
            // A two-letter bullet at power-up level One.
            Start(2, bullet: true);
            var item = gamePlay.PowerUps[PowerUpTypes.AADefend];
            // Entering Area2 triggers AADefend with no key press; it turns active and its laser is
            // spawned from the VFX pool.
            Enter("Area2");
            Assert.True(item.active);
            Assert.True(PoolManager.Pools["VFX"].IsSpawned(Object.FindObjectOfType<TFEGPBrainShipAADefendLaser>().transform));
            Frames(30);
            // Half a second later the bullet is gone and has been counted once in
            // gamePlay.data.bullets.
            Assert.Empty(Gp.activeProjectiles);
            Assert.Equal(1, gamePlay.data.bullets);
            // After the fifteen-second cooldown the power-up is inactive again.
            Frames(60 * 15);
            Assert.False(item.active);
        }

        [Theory]
        [InlineData(false)] // a rocket from the launcher to a ship's word
        [InlineData(true)]  // a laser from the cannon to a bullet's word
        public void ATypedWordSendsAShotAlongItsPathToTheWordsPart(bool bullet)
        {
            Start(4, bullet: bullet);
            // A bullet's shot aims at the part's transform and a ship's at the word's
            // partPositionT; the shot is found among all brain ship projectiles by that target.
            var part = word.GetComponentInParent<TFEGPObjectPart>();
            var target = bullet ? part.transform : word.partPositionT;
            // Typing the whole word in lower case completes it and fires the shot.
            EngineHost.TypeText(word.word.ToLower());
            Frames(1);
            var shot = System.Array.Find(Object.FindObjectsOfType<TFEGPBrainShipProjectile>(), p => p.targetT == target);
            var path = new List<Vector3>();
            // Positions are recorded each frame until the part is destroyed, capped at 120 frames,
            // so a shot that never arrives ends the loop.
            while (path.Count < 120 && !part.destroyed) { path.Add(shot.transform.position); Frames(1); }

            Assert.True(part.destroyed);
            // The path must start within 1 unit of the right cannon for a bullet or the right
            // rocket launcher for a ship, end within 2 of the target, and rise on z every frame
            // toward the enemy ahead.
            Assert.True(Vector3.Distance(path[0], (bullet ? bs.rightCannonT : bs.rightRocketLauncherT).position) < 1);
            Assert.True(Vector3.Distance(path[path.Count - 1], target.position) < 2);
            for (int i = 1; i < path.Count; i++) Assert.True(path[i].z > path[i - 1].z);
            // Two more seconds let the destroyed enemy go inactive.
            Frames(120);
            Assert.False(enemy.active);
        }

        [Fact]
        public void TheBrainShipSkinsFollowThePowerUpLevels()
        {
            // Level Three on every power-up should give the "_3_" skin path for each part and
            // level 3 in the hull FSM.
            Start(4, PowerUpLevel.Three);
            var skins = bs.mainFSM.FsmVariables;
            Assert.Equal("hull/hull_3_skin", skins.GetFsmString("hullSkin").Value);
            Assert.Equal("motor/motor_3_skin", skins.GetFsmString("motorSkin").Value);
            Assert.Equal("cannon/cannon_3_skin", skins.GetFsmString("cannonSkin").Value);
            Assert.Equal("aa_defend/aa_defend_3_skin", skins.GetFsmString("aaDefendSkin").Value);
            Assert.Equal(3, bs.hullFSM.FsmVariables.GetFsmInt("level").Value);
        }

        [Fact]
        public void TheCannonTurnsToTheWordBeingTyped()
        {
            Start(4);
            // The enemy is placed 20 to the left of and 20 ahead of the brain ship; typing its
            // first letter makes it the target, and ten frames later the cannon's local z angle
            // must read 135 to the nearest degree.
            enemy.transform.position = bs.transform.position + new Vector3(-20, 0, 20);
            Frames(2);
            EngineHost.TypeText(word.word.Substring(0, 1).ToLower());
            Frames(10);
            Assert.Equal(135, bs.cannonT.localEulerAngles.z, 0);
        }

        [Fact]
        public void TheBrainShipDriftsAroundItsPlaceUntilTheMissionEnds()
        {
            Start(4);
            // Amplitude 1 on x at speed 2 and 0.5 at speed 3 for the Y amount, which shows up on
            // world z while y never changes; within four seconds x must pass both +0.9 and -0.9.
            bs.idleMovementAmountX = 1; bs.idleSpeedX = 2; bs.idleMovementAmountY = 0.5f; bs.idleSpeedY = 3;
            var place = bs.transform.position;
            bs.InitIdleMovement(); // as the scene's intro does when the ship is in place
            var drift = new List<Vector3>();
            for (int i = 0; i < 240; i++) { Frames(1); drift.Add(bs.transform.position - place); }
            Assert.Contains(drift, d => d.x > 0.9f);
            Assert.Contains(drift, d => d.x < -0.9f);
            Assert.All(drift, d => Assert.True(Mathf.Abs(d.x) <= 1 && Mathf.Abs(d.z) <= 0.5f && d.y == 0));

            // After MissionCompleted, 70 frames bring the ship back to within 1e-4 of its place,
            // and the next 60 frames must not move it at all.
            bs.MissionCompleted();
            Frames(70);
            var settled = bs.transform.position;
            Frames(60);
            Assert.True(Vector3.Distance(place, settled) < 1e-4f);
            Assert.Equal(settled, bs.transform.position);
        }

        [Theory]
        [InlineData(6, 4, 10)] // shields take the damage
        [InlineData(0, 0, 8)]  // without shields the ship loses lives
        public void TFEBSShipActionDamagesThePlayer(int shields, int shieldsLeft, int lives)
        {
            Start(4);
            gamePlay.shields = shields;
            // DamagePlayer with damage 2: with 6 shields it leaves 6 - 2 = 4 and the 10 lives
            // untouched; with none, both points come off lives, 10 - 2 = 8.
            var hit = Made<HutongGames.PlayMaker.Actions.TFEBSShipAction>(h => { h.action = HutongGames.PlayMaker.Actions.TFEBSShipAction.Action.DamagePlayer; h.gameObject = new HutongGames.PlayMaker.FsmOwnerDefault(); h.damage = new HutongGames.PlayMaker.FsmInt { Value = 2 }; });
            Fsm(bs).AddState("Hit", hit);
            Frames(1);
            Assert.Equal(shieldsLeft, gamePlay.shields);
            Assert.Equal(lives, gamePlay.lives);
        }

        [Fact]
        public void ANewChargeAddsToAnActivePowerUpUpToThreeAndShowsItsIcon()
        {
            Start(4);
            // Two charges plus two NewPowerUpCharge calls stop at the cap of three, and an icon
            // FSM shows the laser icon code followed by " +1".
            var laser = Charges(PowerUpTypes.Laser, 2);
            bs.NewPowerUpCharge(PowerUpTypes.Laser);
            bs.NewPowerUpCharge(PowerUpTypes.Laser);
            Assert.Equal(3, laser.count);
            Assert.Contains(Object.FindObjectsOfType<PlayMakerFSM>(), f => f.FsmVariables.GetFsmString("textString").Value == gamePlay.laserIconCode + " +1");
        }

        // The keys and rules of the power-ups, by level (Start gives every power-up the level).

        [Theory]
        [InlineData(PowerUpLevel.One, 9, false, 8)] // level one takes 1 letter
        [InlineData(PowerUpLevel.Two, 5, false, 3)] // level two takes 2 letters off
        [InlineData(PowerUpLevel.Two, 2, false, 0)] // and finishes a word no longer than that
        [InlineData(PowerUpLevel.Seven, 4, true, 4)] // a protected word keeps its letters
        public void SpaceSpendsABombChargeThatTakesLettersByLevel(PowerUpLevel level, int letters, bool protectedWord, int left)
        {
            Start(letters, level);
            if (protectedWord) word.state = WordState.Protected;
            var item = Charges(PowerUpTypes.AtomBomb, 1);
            EngineHost.PressKey(KeyCode.Space);
            Frames(1);
            Assert.Equal(0, item.count);
            Assert.True(item.active);
            // Letters come off over time, so the test waits for the expected count and then checks
            // it holds for 90 more frames, e.g. level Two takes 5 letters to 3 and 2 letters to 0.
            Until(() => enemy.GetTotalCharactersLeft() == left, 500, 10);
            Frames(90);
            Assert.Equal(left, enemy.GetTotalCharactersLeft());
            // A word brought to 0 letters removes the ship from Gp.activeShips and returns it to
            // the pool; a word with letters left keeps both.
            Assert.Equal(left > 0, Gp.activeShips.Contains(ship));
            Assert.Equal(left > 0, PoolManager.Pools["Ships"].IsSpawned(ship.transform));
        }

        [Theory]
        [InlineData(PowerUpLevel.One, 1, 4, EnemySubType.Fighter, true)] // level one takes up to 4 letters
        [InlineData(PowerUpLevel.One, 1, 5, EnemySubType.Fighter, false)]
        [InlineData(PowerUpLevel.Four, 1, 7, EnemySubType.Fighter, true)] // level four up to 7
        [InlineData(PowerUpLevel.One, 1, 4, EnemySubType.FlyingTurret, false)] // fighters only
        [InlineData(PowerUpLevel.One, 0, 9, EnemySubType.Fighter, true)] // game level 0 takes up to 20 at any level
        public void EnterSpendsALaserChargeOnAFighterOfFewEnoughLetters(PowerUpLevel level, int gameLevel, int letters, EnemySubType type, bool fired)
        {
            Start(letters, level);
            // gamePlay.level is set after Start; at game level 0 the limit is 20 letters whatever
            // the power-up level, so 9 letters are taken at level One.
            gamePlay.level = gameLevel;
            ship.shipSubType = type;
            var item = Charges(PowerUpTypes.Laser, 1);
            // Return fires a laser charge; after three seconds the charge is spent and the ship
            // despawned only if it qualified, otherwise the count stays 1.
            EngineHost.PressKey(KeyCode.Return);
            Frames(180);
            Assert.Equal(fired ? 0 : 1, item.count);
            Assert.Equal(!fired, PoolManager.Pools["Ships"].IsSpawned(ship.transform));
        }

        [Theory]
        [InlineData(PowerUpLevel.One, 2, false, true, true)] // level one jams up to 2 letters
        [InlineData(PowerUpLevel.One, 3, false, true, false)]
        [InlineData(PowerUpLevel.Two, 3, false, true, true)] // level two up to 3
        [InlineData(PowerUpLevel.Two, 4, false, true, false)]
        [InlineData(PowerUpLevel.One, 2, false, false, false)] // a fighter not after the player is left
        [InlineData(PowerUpLevel.One, 2, true, false, false)] // levels one to four leave mines
        [InlineData(PowerUpLevel.Two, 2, true, false, false)]
        [InlineData(PowerUpLevel.Five, 2, true, false, true)]
        public void AntiradarJamsATargetOfFewEnoughLettersInTheThirdZoneThenCoolsDown(PowerUpLevel level, int letters, bool mine, bool targetsPlayer, bool jammed)
        {
            // For a mine, Start spawns a bullet whose type is then set to Mine; otherwise the
            // fighter's targetsPlayer decides whether it can be jammed.
            Start(letters, level, mine);
            var item = gamePlay.PowerUps[PowerUpTypes.AntiRadar];
            if (mine) ((TFEGPProjectile)enemy).projectileType = EnemyProjectile.Mine;
            else ship.targetsPlayer = targetsPlayer;
            // Area3 triggers the antiradar; a second later the enemy is jammed or not, and the
            // power-up is active only when it jammed.
            Enter("Area3");
            Frames(60);
            Assert.Equal(jammed, enemy.affectedByAntiradar);
            Assert.Equal(jammed, item.active);
            Assert.Equal(letters, word.CharactersLeft()); // its word stays whole
            // Fourteen more seconds, fifteen in all, leave the power-up inactive either way.
            Frames(60 * 14);
            Assert.False(item.active);
        }

        [Theory]
        [InlineData(PowerUpLevel.One, 2, true, 30)] // level one's shield takes a ship of up to 2 letters for one shield
        [InlineData(PowerUpLevel.One, 3, false, 30)] // a longer one passes it and costs a life a letter
        [InlineData(PowerUpLevel.Two, 3, true, 27)] // level two's up to 3
        [InlineData(PowerUpLevel.Two, 4, false, 27)]
        [InlineData(PowerUpLevel.Six, 7, true, 16)] // level six's up to 7
        [InlineData(PowerUpLevel.Six, 8, false, 16)]
        public void TheShieldTakesAShipOfFewEnoughLettersAndRefillsAfterItsCooldown(PowerUpLevel level, int letters, bool covered, int cooldown)
        {
            Start(letters, level);
            int lives = gamePlay.lives;
            // 3.2 ahead is in the shield's box but not yet the brain ship's; a short enough ship
            // spends one of six shields and is taken, a longer one stays active.
            enemy.transform.position = bs.transform.position + new Vector3(0, 0, 3.2f); // into the shield's box, not yet the ship's
            Frames(2);
            Assert.Equal(covered ? 5 : 6, gamePlay.shields);
            Assert.Equal(!covered, ship.active);
            Frames(88); // a taken ship is gone by now
            // Moving the enemy onto the brain ship: an uncovered ship costs one life a letter,
            // e.g. 3 letters at level One take 3 lives.
            enemy.transform.position = bs.transform.position;
            Frames(2);
            Assert.Equal(covered ? lives : lives - letters, gamePlay.lives);
            // With the 92 frames already run since the hit, the first wait ends about half a
            // second before the cooldown and the second about 1.5 seconds after it; uncovered, the
            // shields stay 6 throughout.
            Frames(60 * cooldown - 120);
            Assert.Equal(covered ? 5 : 6, gamePlay.shields); // not before its cooldown
            Frames(120);
            Assert.Equal(6, gamePlay.shields);
        }

        [Theory]
        [InlineData(PowerUpLevel.One, 0.7f, 4)]
        [InlineData(PowerUpLevel.Two, 0.65f, 5)]
        [InlineData(PowerUpLevel.Three, 0.6f, 6)]
        [InlineData(PowerUpLevel.Seven, 0.35f, 10)]
        public void ShiftSpendsATimeStopChargeThatSlowsTheShipsByItsLevelsMultiplierForItsSeconds(PowerUpLevel level, float multiplier, int seconds)
        {
            Start(4, level);
            var item = Charges(PowerUpTypes.TimeStop, 1);
            // Speed 10 on the ship, so level One's 0.7 gives 7 and level Seven's 0.35 gives 3.5,
            // checked to three decimals.
            ship.SetSpeed(10, 1);
            EngineHost.PressKey(KeyCode.LeftShift);
            Frames(60);
            Assert.Equal(0, item.count);
            Assert.Equal(10 * multiplier, ship.navMeshAgent.speed, 3);
            // One second has already run, so this wait ends 10 frames before the stop's last
            // second is over and the next 20 frames pass it, e.g. for level One's 4 seconds the
            // end falls between frames 230 and 250.
            Frames(60 * (seconds - 1) - 10);
            Assert.True(Gp.timeStoped);
            Frames(20);
            Assert.False(Gp.timeStoped);
            Assert.True(item.active); // until its cooldown ends
        }
    }
}
