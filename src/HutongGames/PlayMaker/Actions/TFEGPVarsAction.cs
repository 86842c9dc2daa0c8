/*
 * Moves values between FSM variables and the shared gamePlay state of the running game. With write
 * set, each assigned variable overwrites the matching gamePlay field; otherwise gamePlay is read
 * into the variables. OnEnter does one pass through UpdateVars and finishes, unless everyFrame is
 * set; then OnUpdate repeats the pass each frame and the action never finishes on its own. A
 * variable left as None is skipped in both directions, so one action can touch any subset of
 * fields. The power-up fields act on the single power-up type chosen in powerUp.
 */
using static TFE;
using static TFE.Medails;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TFE")]
    public class TFEGPVarsAction : FsmStateAction
    {
        /// <summary>
        /// Sets the direction for UpdateVars: true copies variables into gamePlay, false copies
        /// gamePlay into variables.
        /// </summary>
        public bool write;
        [UIHint(UIHint.FsmEnum), ObjectType(typeof(TFE.GamePlay.Mission))]
        public FsmEnum mission;
        [UIHint(UIHint.Variable)]
        public FsmInt level;
        [UIHint(UIHint.Variable)]
        public FsmInt lives;
        [UIHint(UIHint.Variable)]
        public FsmInt shields;
        [UIHint(UIHint.FsmEnum), ObjectType(typeof(Medail))]
        public FsmEnum reward;
        [UIHint(UIHint.FsmEnum), ObjectType(typeof(TFE.PowerUpTypes))]
        public FsmEnum powerUp;
        [UIHint(UIHint.FsmEnum), ObjectType(typeof(PowerUpLevel))]
        public FsmEnum powerUpLevel;
        [UIHint(UIHint.Variable)]
        public FsmInt powerUpCount;
        [UIHint(UIHint.Variable)]
        public FsmColor powerUpColor;
        [UIHint(UIHint.Variable)]
        public FsmInt score;
        [UIHint(UIHint.Variable)]
        public FsmInt crystals;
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
        /// <summary>
        /// The three bonus counts are read-only: only the read branch fills them, so with write set
        /// they stay unchanged.
        /// </summary>
        [ActionSection("BONUS")]
        [UIHint(UIHint.Variable)]
        public FsmInt atomBombBonus;
        [UIHint(UIHint.Variable)]
        public FsmInt laserBonus;
        [UIHint(UIHint.Variable)]
        public FsmInt timeStopBonus;
        /// <summary>
        /// Filled in both modes, but only while a TFEGP instance exists; otherwise it keeps its
        /// previous value.
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmBool timeSlowed;

        /// <summary>
        /// When true, OnEnter skips Finish and OnUpdate re-runs UpdateVars every frame, keeping the
        /// variables in step with live values.
        /// </summary>
        public bool everyFrame;

        public override void Reset()
        {
            write = false;
            mission = new FsmEnum { UseVariable = true };
            level = null;
            lives = null;
            shields = null;
            reward = new FsmEnum { UseVariable = true };
            powerUp = new FsmEnum { UseVariable = true };
            powerUpLevel = new FsmEnum { UseVariable = true };

            powerUpCount = null;
            powerUpColor = null;

            score = null;
            crystals = null;
            bullets = null;
            mines = null;
            rockets = null;
            ships = null;
            upgrades = null;
            weapons = null;
            atomBombBonus = null;
            laserBonus = null;
            timeStopBonus = null;
            timeSlowed = null;

            everyFrame = false;
        }
        public override void OnEnter()
        {
            UpdateVars();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            if (everyFrame)
            {
                UpdateVars();
            }
        }

        /// <summary>
        /// Makes one pass over every field in the direction set by write; each line checks IsNone
        /// first, so unassigned variables are neither read nor written.
        /// </summary>
        private void UpdateVars()
        {
            if (write)
            {
                // Enum variables are cast back to their game enum types before assignment.
                if (!mission.IsNone) gamePlay.mission = (TFE.GamePlay.Mission)mission.Value;
                if (!level.IsNone) gamePlay.level = level.Value;
                if (!lives.IsNone) gamePlay.lives = lives.Value;
                if (!shields.IsNone) gamePlay.shields = shields.Value;
                if (!reward.IsNone) gamePlay.medail = (Medail)reward.Value;
                // powerUp picks the entry in gamePlay.PowerUps; level and count for that type are
                // written only when powerUp itself is set, so without it they are ignored.
                if (!powerUp.IsNone)
                {
                    var type = (TFE.PowerUpTypes)powerUp.Value;
                    if (!powerUpLevel.IsNone) gamePlay.PowerUps[type].level = (PowerUpLevel)powerUpLevel.Value;
                    if (!powerUpCount.IsNone) gamePlay.PowerUps[type].count = powerUpCount.Value;
                    // Color is only ever read from the power-up, even in write mode, so it always
                    // reflects the chosen type.
                    if (!powerUpColor.IsNone) powerUpColor.Value = gamePlay.PowerUps[type].color;
                }

                // The score variable maps to gamePlay.data.energy, not to a field named score.
                if (!score.IsNone) gamePlay.data.energy = score.Value;
                if (!crystals.IsNone) gamePlay.data.crystals = crystals.Value;
                if (!bullets.IsNone) gamePlay.data.bullets = bullets.Value;
                if (!mines.IsNone) gamePlay.data.mines = mines.Value;
                if (!rockets.IsNone) gamePlay.data.rockets = rockets.Value;
                if (!ships.IsNone) gamePlay.data.ships = ships.Value;
                if (!upgrades.IsNone) gamePlay.data.upgrades = upgrades.Value;
                if (!weapons.IsNone) gamePlay.data.weapons = weapons.Value;
            }
            else
            {
                if (!mission.IsNone) mission.Value = gamePlay.mission;
                if (!level.IsNone) level.Value = gamePlay.level;
                if (!lives.IsNone) lives.Value = gamePlay.lives;
                if (!shields.IsNone) shields.Value = gamePlay.shields;
                if (!reward.IsNone) reward.Value = gamePlay.medail;
                if (!powerUp.IsNone)
                {
                    var type = (TFE.PowerUpTypes)powerUp.Value;
                    if (!powerUpLevel.IsNone) powerUpLevel.Value = gamePlay.PowerUps[type].level;
                    if (!powerUpCount.IsNone) powerUpCount.Value = gamePlay.PowerUps[type].count;
                    if (!powerUpColor.IsNone) powerUpColor.Value = gamePlay.PowerUps[type].color;
                }
                if (!score.IsNone) score.Value = gamePlay.data.energy;
                if (!crystals.IsNone) crystals.Value = gamePlay.data.crystals;
                if (!bullets.IsNone) bullets.Value = gamePlay.data.bullets;
                if (!mines.IsNone) mines.Value = gamePlay.data.mines;
                if (!rockets.IsNone) rockets.Value = gamePlay.data.rockets;
                if (!ships.IsNone) ships.Value = gamePlay.data.ships;
                if (!upgrades.IsNone) upgrades.Value = gamePlay.data.upgrades;
                if (!weapons.IsNone) weapons.Value = gamePlay.data.weapons;
                // Bonus values come from fixed power-up types, independent of the powerUp
                // selection.
                if (!atomBombBonus.IsNone) atomBombBonus.Value = gamePlay.PowerUps[PowerUpTypes.AtomBomb].Bonus;
                if (!laserBonus.IsNone) laserBonus.Value = gamePlay.PowerUps[PowerUpTypes.Laser].Bonus;
                if (!timeStopBonus.IsNone) timeStopBonus.Value = gamePlay.PowerUps[PowerUpTypes.TimeStop].Bonus;
            }

            // TFEGP.HasInstance is checked first, so reading timeStoped is skipped when no TFEGP
            // instance is present.
            if (!timeSlowed.IsNone && TFEGP.HasInstance)
            {
                timeSlowed.Value = TFEGP.Instance.timeStoped;
            }
        }
        public override void OnExit()
        {

        }
    }
}
