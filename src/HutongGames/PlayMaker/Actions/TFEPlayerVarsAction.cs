/*
 * Reads or writes the persistent fields of the current TFE.player from FSM variables in a single
 * pass when the state is entered, then finishes. With write set, each assigned variable overwrites
 * the player field; otherwise player values are copied out, and read mode can also look up the
 * shop cost of the chosen power-up level in TFEShopSettings. In read mode, minusGamePlay subtracts
 * what the running gamePlay holds, giving the player's totals without the current run. Variables
 * left as None are skipped, and power-up fields apply only to the type selected in powerUp.
 */
using WelraNo.Settings;
using static TFE;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TFE")]
    public class TFEPlayerVarsAction : FsmStateAction
    {
        /// <summary>
        /// Sets the direction of the copy: true writes variables into TFE.player, false reads
        /// TFE.player into variables.
        /// </summary>
        public bool write;
        /// <summary>
        /// Read mode only: subtracts the matching gamePlay amount from each counter and from the
        /// power-up count; write mode ignores it.
        /// </summary>
        public bool minusGamePlay;
        /// <summary>
        /// name is only read; write mode never changes the player's name.
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmString name;
        [UIHint(UIHint.FsmEnum), ObjectType(typeof(TFE.Mode))]
        public FsmEnum mode;
        [UIHint(UIHint.FsmEnum), ObjectType(typeof(TFE.Difficulty))]
        public FsmEnum difficulty;
        [UIHint(UIHint.Variable)]
        public FsmBool intro;
        [UIHint(UIHint.Variable)]
        public FsmBool training;
        [UIHint(UIHint.FsmEnum), ObjectType(typeof(TFE.Universe))]
        public FsmEnum universe;
        [UIHint(UIHint.Variable)]
        public FsmInt mission;
        [UIHint(UIHint.Variable)]
        public FsmInt lastMission;
        [UIHint(UIHint.FsmEnum), ObjectType(typeof(PowerUpTypes))]
        public FsmEnum powerUp;
        [UIHint(UIHint.FsmEnum), ObjectType(typeof(PowerUpLevel))]
        public FsmEnum powerUpLevel;
        [UIHint(UIHint.Variable)]
        public FsmInt powerUpCount;
        [UIHint(UIHint.Variable)]
        public FsmColor powerUpColor;
        /// <summary>
        /// These two are read-only lookups into TFEShopSettings for the chosen type at the level in
        /// powerUpLevel; they need powerUp to be set.
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmInt powerUpLevelCrystalCost;
        [UIHint(UIHint.Variable)]
        public FsmInt powerUpLevelScoreRequired;
        [UIHint(UIHint.Variable)]
        public FsmInt score;
        [UIHint(UIHint.Variable)]
        public FsmInt crystals;
        [UIHint(UIHint.Variable)]
        public FsmInt lives;
        [UIHint(UIHint.Variable)]
        public FsmInt bullets;
        [UIHint(UIHint.Variable)]
        public FsmInt mines;
        [UIHint(UIHint.Variable)]
        public FsmInt rockets;
        [UIHint(UIHint.Variable)]
        public FsmInt ships;
        [UIHint(UIHint.Variable)]
        public FsmInt upgrades;
        [UIHint(UIHint.Variable)]
        public FsmInt weapons;
        public override void Reset()
        {
            write = false;
            minusGamePlay = false;
            name = null;
            mode = new FsmEnum { UseVariable = true };
            difficulty = new FsmEnum { UseVariable = true };
            intro = null;
            training = null;
            universe = new FsmEnum { UseVariable = true };
            mission = null;
            lastMission = null;
            lives = null;
            score = null;
            bullets = null;
            crystals = null;
            mines = null;
            rockets = null;
            ships = null;
            upgrades = null;
            weapons = null;

            powerUp = new FsmEnum { UseVariable = true };
            powerUpLevel = new FsmEnum { UseVariable = true };
            powerUpCount = null;
            powerUpColor = null;
        }
        public override void OnEnter()
        {
            if (write)
            {
                // Enum variables are cast back to the TFE enum types named in their ObjectType
                // attributes.
                if (!mode.IsNone) TFE.player.Mode = (TFE.Mode)mode.Value;
                if (!difficulty.IsNone) TFE.player.Difficulty = (TFE.Difficulty)difficulty.Value;
                if (!intro.IsNone) TFE.player.Intro = intro.Value;
                if (!training.IsNone) TFE.player.Training = training.Value;
                if (!universe.IsNone) TFE.player.Universe = (TFE.Universe)universe.Value;
                if (!mission.IsNone) TFE.player.Mission = mission.Value;
                if (!lastMission.IsNone) TFE.player.LastMission = lastMission.Value;
                // Power-up edits are saved with TFE.player.Save right away, but only when level or
                // count was actually written; the save flag keeps a lone powerUp selection from
                // saving.
                if (!powerUp.IsNone)
                {
                    var type = (PowerUpTypes)powerUp.Value;
                    var save = false;
                    if (TFEDebugSettings.debug) Debug.LogFormat("{0} level: {1}", type.ToString(), ((PowerUpLevel)powerUpLevel.Value).ToString());
                    if (!powerUpLevel.IsNone) { TFE.player.PowerUps[type].level = (PowerUpLevel)powerUpLevel.Value; save = true; }
                    if (TFEDebugSettings.debug) Debug.LogFormat("{0} level: {1}", type.ToString(), TFE.player.PowerUps[type].level.ToString());
                    if (!powerUpCount.IsNone) { TFE.player.PowerUps[type].count = powerUpCount.Value; ; save = true; }
                    if (save) TFE.player.Save();
                }

                // As in the read branch, score maps to the player's Energy.
                if (!score.IsNone) TFE.player.data.Energy = score.Value;
                if (!crystals.IsNone) TFE.player.data.Crystals = crystals.Value;
                // Lives is written to player.data, while gamePlay keeps its own lives outside
                // data.
                if (!lives.IsNone) TFE.player.data.Lives = lives.Value;
                if (!bullets.IsNone) TFE.player.data.Bullets = bullets.Value;
                if (!mines.IsNone) TFE.player.data.Mines = mines.Value;
                if (!rockets.IsNone) TFE.player.data.Rockets = rockets.Value;
                if (!ships.IsNone) TFE.player.data.Ships = ships.Value;
                if (!upgrades.IsNone) TFE.player.data.Upgrades = upgrades.Value;
                if (!weapons.IsNone) TFE.player.data.Weapons = weapons.Value;

                if (TFEDebugSettings.debug) Debug.LogFormat("Saving called from: {0} / {1}", Fsm.Name, Fsm.ActiveStateName);
            }
            else
            {
                if (!name.IsNone) name.Value = TFE.player.Name;
                if (!mode.IsNone) mode.Value = TFE.player.Mode;
                if (!difficulty.IsNone) difficulty.Value = TFE.player.Difficulty;
                if (!intro.IsNone) intro.Value = TFE.player.Intro;
                if (!training.IsNone) training.Value = TFE.player.Training;
                if (!universe.IsNone) universe.Value = TFE.player.Universe;
                if (!mission.IsNone) mission.Value = TFE.player.Mission;
                if (!lastMission.IsNone) lastMission.Value = TFE.player.LastMission;
                if (!powerUp.IsNone)
                {
                    var type = (TFE.PowerUpTypes)powerUp.Value;
                    // When powerUpLevel is assigned, the level is read before the cost lookups
                    // below, which index by powerUpLevel.Value, so the costs are for the player's
                    // current level of this type.
                    if (!powerUpLevel.IsNone) powerUpLevel.Value = TFE.player.PowerUps[type].level;
                    // Example with minusGamePlay: a player count of 5 with 2 in gamePlay gives 3;
                    // without it, the full 5.
                    if (!powerUpCount.IsNone) powerUpCount.Value = TFE.player.PowerUps[type].count - (minusGamePlay ? gamePlay.PowerUps[type].count : 0);
                    if (!powerUpColor.IsNone) powerUpColor.Value = TFE.player.PowerUps[type].color;
                    // Costs are found by power-up type as an index into powerUpCosts, then by
                    // level as an index into powerUpCostsPerLevel.
                    if (!powerUpLevelCrystalCost.IsNone) powerUpLevelCrystalCost.Value = TFEShopSettings.instance.powerUpCosts[(int)type].powerUpCostsPerLevel[(int)(PowerUpLevel)powerUpLevel.Value].crystalCost;
                    if (!powerUpLevelScoreRequired.IsNone) powerUpLevelScoreRequired.Value = TFEShopSettings.instance.powerUpCosts[(int)type].powerUpCostsPerLevel[(int)(PowerUpLevel)powerUpLevel.Value].scoreRequired;
                }
                // Example: player Crystals 50 with 12 collected in gamePlay gives 38 when
                // minusGamePlay is set.
                if (!crystals.IsNone) crystals.Value = TFE.player.data.Crystals - (minusGamePlay ? gamePlay.data.crystals : 0);
                if (!score.IsNone) score.Value = TFE.player.data.Energy - (minusGamePlay ? gamePlay.data.energy : 0);
                // Lives subtract gamePlay.lives, not a gamePlay.data field.
                if (!lives.IsNone) lives.Value = TFE.player.data.Lives - (minusGamePlay ? gamePlay.lives : 0);
                if (!bullets.IsNone) bullets.Value = TFE.player.data.Bullets - (minusGamePlay ? gamePlay.data.bullets : 0);
                if (!mines.IsNone) mines.Value = TFE.player.data.Mines - (minusGamePlay ? gamePlay.data.mines : 0);
                if (!rockets.IsNone) rockets.Value = TFE.player.data.Rockets - (minusGamePlay ? gamePlay.data.rockets : 0);
                if (!ships.IsNone) ships.Value = TFE.player.data.Ships - (minusGamePlay ? gamePlay.data.ships : 0);
                if (!upgrades.IsNone) upgrades.Value = TFE.player.data.Upgrades - (minusGamePlay ? gamePlay.data.upgrades : 0);
                if (!weapons.IsNone) weapons.Value = TFE.player.data.Weapons - (minusGamePlay ? gamePlay.data.weapons : 0);
            }

            // Finishes in the same frame in both modes; there is no per-frame option here.
            Finish();
        }
        public override void OnExit()
        {

        }
    }
}
