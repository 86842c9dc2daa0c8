/*
 * Holds the state of one mission and the saved player profile, and joins them when a mission ends.
 * GamePlay.Init copies the profile's difficulty and power-ups into per-mission fields, then sets
 * lives from the Hull level and active charges from the HQComputer level; the damage, heal and
 * crystal methods then change only that mission state. MissionCompleted or MissionFailed records
 * the outcome and calls Player.ProcessMission, which switches on the static gamePlay, and
 * Player.Add folds a finished GamePlay into the profile and saves it. Player, Player.Data and
 * PowerUpsItem read and write through PlayerManager.player with a nullable cache per value, or
 * through TFEDebugSettings when test mode is on. Settings keeps device-wide quality and volume
 * levels in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using WelraNo.Extensions;
using WelraNo.Settings;
using Newtonsoft.Json;
using SRF;
using SRF.Components;
using UnityEngine;
using PlayerPrefs = WelraNo.PlayerPrefs;

public static partial class TFE
{
    /// <summary>
    /// Per-mission state, held in the static TFE.gamePlay field. The field initializers give usable
    /// values before Init runs. Init overwrites data, difficulty, shields, shieldsRecharge, the
    /// power-up copies, lives and maxLives, but it leaves mission, medail, level, levelPlayed and
    /// isPlayerInvulnerable as they were.
    /// </summary>
    public class GamePlay
    {
        /// <summary>
        /// Counters gathered during the mission. Player.Add passes them to Data.Add, which adds
        /// them to the profile totals.
        /// </summary>
        public Data data = new Data();
        /// <summary>
        /// Stays Undefined until MissionCompleted or MissionFailed sets it. Init does not reset it,
        /// and ProcessMission does nothing for Undefined.
        /// </summary>
        public Mission mission = Mission.Undefined;
        /// <summary>
        /// The defaults are replaced in Init by SetLives, using the Hull power-up level.
        /// </summary>
        public int maxLives = 14;
        public int lives = 14;
        /// <summary>
        /// Shields run from 0 to 6. The number 6 is the cap written out in HealPlayerShield,
        /// DamagePlayer and ResetShield.
        /// </summary>
        public int shields = 6;
        public float shieldsRecharge = 1;
        /// <summary>
        /// While this is true, DamagePlayerShip, DamagePlayerShields and DamagePlayer return before
        /// they change anything.
        /// </summary>
        public bool isPlayerInvulnerable;
        /// <summary>
        /// Player.Add stores this into the medal slot of the current mission.
        /// </summary>
        public Medails.Medail medail = Medails.Medail.Undefined;
        /// <summary>
        /// Copied from player.Difficulty in Init. It is not read back into the profile.
        /// </summary>
        public Difficulty difficulty;
        public int level = 1;
        public bool levelPlayed;
        /// <summary>
        /// Glyph codes for an icon font, used as the text prefix of floating gameplay numbers.
        /// </summary>
        public string shieldIconCode = "\uF3ED";
        public string hearthIconCode = "\uF004";
        public string crystalIconCode = "\uF3A5";
        public string scoreIconCode = "\uF0DE";
        public string atomBombIconCode = "\uF5D2";
        public string laserIconCode = "\uF0E7";
        public string timeStopIconCode = "\uF252";
        /// <summary>
        /// Lets indexing by any type work before Init has run. Init replaces this dictionary with
        /// copies of the profile's power-ups.
        /// </summary>
        public Dictionary<PowerUpTypes, PowerUpsItem> PowerUps = new Dictionary<PowerUpTypes, PowerUpsItem>()
        {
            {PowerUpTypes.AADefend, new PowerUpsItem(PowerUpTypes.AADefend, false)},
            {PowerUpTypes.AntiRadar, new PowerUpsItem(PowerUpTypes.AntiRadar, false)},
            {PowerUpTypes.AtomBomb, new PowerUpsItem(PowerUpTypes.AtomBomb, false)},
            {PowerUpTypes.Cannon, new PowerUpsItem(PowerUpTypes.Cannon, false)},
            {PowerUpTypes.HQComputer, new PowerUpsItem(PowerUpTypes.HQComputer, false)},
            {PowerUpTypes.Hull, new PowerUpsItem(PowerUpTypes.Hull, false)},
            {PowerUpTypes.Laser, new PowerUpsItem(PowerUpTypes.Laser, false)},
            {PowerUpTypes.Shield, new PowerUpsItem(PowerUpTypes.Shield, false)},
            {PowerUpTypes.TimeStop, new PowerUpsItem(PowerUpTypes.TimeStop, false)}
        };

        /// <summary>
        /// Plain counters with no persistence. Nothing in this class writes to PlayerManager.
        /// </summary>
        public class Data
        {
            public int energy;
            public int crystals;
            public int bullets;
            public int mines;
            public int rockets;
            public int ships;
            public int upgrades;
            public int weapons;
        }

        /// <summary>
        /// ProcessMission handles only Completed and Failed, so Undefined leads to no profile
        /// change there.
        /// </summary>
        public enum Mission
        {
            Completed,
            Failed,
            Undefined = Int32.MaxValue
        }

        /// <summary>
        /// Resets the per-mission state. The power-ups are copied with save=false, so charges spent
        /// during a mission change only this copy, not the stored player profile.
        /// </summary>
        public void Init()
        {
            // A fresh Data sets every mission counter back to zero.
            data = new Data();
            difficulty = player.Difficulty;
            shields = 6;
            shieldsRecharge = 1;
            // Replacing the list drops every word left from an earlier mission, so Words.OnChar
            // starts this mission with nothing to match.
            TFE.Words.words = new List<TFEGPWord>();
            // Only keys present in player.PowerUps are copied. The lookups in
            // SetActivePowerUpCharges and SetLives then need Hull, HQComputer, AtomBomb, Laser and
            // TimeStop to be among them.
            PowerUps = new Dictionary<PowerUpTypes, PowerUpsItem>();
            foreach (var pu in player.PowerUps)
            {
                PowerUps.Add(pu.Key, pu.Value.Duplicate(false));
            }

            // Must run after the copies exist, because it overwrites the copied counts of Atom
            // Bomb, Laser and Time Stop. For these three, the profile's counts do not carry into
            // the mission. The HQComputer level decides them instead.
            SetActivePowerUpCharges();
            SetLives();
        }

        /// <summary>
        /// Hull level sets the starting and maximum lives: One through Six give 10 plus 2 per level
        /// (10, 12, … 20), and Seven gives 25. Any other value keeps the previous numbers.
        /// </summary>
        private void SetLives()
        {
            // Reads the mission copy that Init has just filled, not the profile item. For example,
            // Hull at Four gives 16 lives and 16 max lives.
            switch (PowerUps[PowerUpTypes.Hull].level)
            {
                case PowerUpLevel.One:
                    maxLives = 10;
                    lives = 10;
                    break;
                case PowerUpLevel.Two:
                    maxLives = 12;
                    lives = 12;
                    break;
                case PowerUpLevel.Three:
                    maxLives = 14;
                    lives = 14;
                    break;
                case PowerUpLevel.Four:
                    maxLives = 16;
                    lives = 16;
                    break;
                case PowerUpLevel.Five:
                    maxLives = 18;
                    lives = 18;
                    break;
                case PowerUpLevel.Six:
                    maxLives = 20;
                    lives = 20;
                    break;
                case PowerUpLevel.Seven:
                    // The top level breaks the two-per-level step: 20 goes to 25 instead of 22.
                    maxLives = 25;
                    lives = 25;
                    break;
            }
        }

        /// <summary>
        /// HQComputer level sets how many mission charges there are for Atom Bomb, Laser and Time
        /// Stop. For example, Three gives 2, 1 and 1. The count setter clamps each value to 0 to 3.
        /// </summary>
        private void SetActivePowerUpCharges()
        {
            // These are the mission copies. Each count set below replaces the count copied from
            // the profile and is the charge total for this mission only.
            var atomBomb = PowerUps[PowerUpTypes.AtomBomb];
            var laser = PowerUps[PowerUpTypes.Laser];
            var timeStop = PowerUps[PowerUpTypes.TimeStop];

            // An HQComputer level of One leaves all three active power-ups without charges.
            switch (PowerUps[PowerUpTypes.HQComputer].level)
            {
                case PowerUpLevel.One:
                    atomBomb.count = 0;
                    laser.count = 0;
                    timeStop.count = 0;
                    break;

                case PowerUpLevel.Two:
                    atomBomb.count = 1;
                    laser.count = 1;
                    timeStop.count = 1;
                    break;

                case PowerUpLevel.Three:
                    atomBomb.count = 2;
                    laser.count = 1;
                    timeStop.count = 1;
                    break;

                case PowerUpLevel.Four:
                    atomBomb.count = 2;
                    laser.count = 2;
                    timeStop.count = 2;
                    break;

                case PowerUpLevel.Five:
                    // Atom Bomb reaches the cap of 3 first, at Five. Laser reaches it at Six, and
                    // Time Stop at Seven.
                    atomBomb.count = 3;
                    laser.count = 2;
                    timeStop.count = 2;
                    break;

                case PowerUpLevel.Six:
                    atomBomb.count = 3;
                    laser.count = 3;
                    timeStop.count = 2;
                    break;

                case PowerUpLevel.Seven:
                    atomBomb.count = 3;
                    laser.count = 3;
                    timeStop.count = 3;
                    break;
            }
        }

        /// <summary>
        /// The outcome is stored before ProcessMission runs, because ProcessMission reads
        /// gamePlay.mission to pick its branch. That read goes to the static TFE.gamePlay, not to
        /// this instance.
        /// </summary>
        public void MissionCompleted()
        {
            mission = Mission.Completed;
            player.ProcessMission();
        }

        /// <summary>
        /// Same order as MissionCompleted, so ProcessMission sees Failed.
        /// </summary>
        public void MissionFailed()
        {
            mission = Mission.Failed;
            player.ProcessMission();
        }

        /// <summary>
        /// Reports only the amount actually healed. For example, lives 9 of 10 healed by 5 goes to
        /// 10 and shows "+1".
        /// </summary>
        public void HealPlayerShip(int amount)
        {
            // At full hull, no text is shown at all, not even "+0".
            if (lives == maxLives) return;
            // healed is computed before lives changes, so it measures only the gap that is
            // actually filled.
            int healed = Mathf.Min(amount, maxLives - lives);
            lives = Mathf.Min(maxLives, lives + amount);
            // The floating text spawns 1.5 units along z from the ship singleton's current
            // position.
            SRSingleton<TFEGPSpawningManager>.Instance.SpawnGPText(hearthIconCode + " +"+ healed, Color.green, SRSingleton<TFEGPBrainShip>.Instance.transform.position + new Vector3(0, 0, 1.5f));
        }

        /// <summary>
        /// Shields are capped at 6. When they are already full, the amount is passed to the
        /// fallback, so the caller can, for example, heal the hull instead. When shields are at 0,
        /// the shield visual is reactivated before the value rises.
        /// </summary>
        public void HealPlayerShield(int amount, Action<int> fallback = null)
        {
            // The fallback gets the whole amount, because none of it was used on shields.
            if (shields == 6)
            {
                fallback?.Invoke(amount);
                return;
            }

            // The shield is switched back on only from 0. That is the state in which DamagePlayer
            // sent DESTROY.
            if (shields == 0)
            {
                SRSingleton<TFEGPBrainShip>.Instance.SetShieldState(TFEGPBrainShip.ShieldState.ACTIVATE);
            }
            
            // For example, shields 4 healed by 5 gives healed 2 and shields 6, and the text reads
            // "+2".
            int healed = Mathf.Min(amount, 6 - shields);
            shields = Mathf.Min(6, shields + amount);
            
            SRSingleton<TFEGPSpawningManager>.Instance.SpawnGPText(shieldIconCode + " +" + healed, Color.green, SRSingleton<TFEGPBrainShip>.Instance.transform.position + new Vector3(0, 0, 1.5f));
        }

        /// <summary>
        /// Skips shields entirely and goes straight to lives.
        /// </summary>
        public void DamagePlayerShip(int damage)
        {
            if (isPlayerInvulnerable) return;
            DamageLives(damage);
        }
        
        /// <summary>
        /// Ignores the damage value and always removes exactly one shield, with no lower bound and
        /// no shield-destroy visual.
        /// </summary>
        public void DamagePlayerShields(int damage)
        {
            if (isPlayerInvulnerable) return;
            shields --;
        }
        
        /// <summary>
        /// Shields absorb the whole hit while any remain, and damage beyond the remaining shields
        /// is not passed to lives. When doFullDamage is true, a shielded hit costs only one shield.
        /// </summary>
        public void DamagePlayer(int damage, bool doFullDamage = false)
        {
            if (isPlayerInvulnerable) return;
            
            if (shields > 0)
            {
                // For example, with shields 3 and damage 5, doFullDamage leaves 2 shields. Without
                // it, shields drop to 0 and the extra 2 damage is dropped.
                if (doFullDamage)
                {
                    damage = 1;
                }
                
                // The clamp keeps shields at 0 or above. The next hit then takes the else branch
                // and goes to lives.
                shields = Mathf.Clamp(shields - damage, 0, 6);
                
                if (shields == 0)
                {
                    // DESTROY is sent on the hit that brings shields to 0. Later hits take the
                    // else branch, so it is not sent again.
                    SRSingleton<TFEGPBrainShip>.Instance.SetShieldState(TFEGPBrainShip.ShieldState.DESTROY);
                }
            }
            else
            {
                DamageLives(damage);
            }
        }

        /// <summary>
        /// The hit effect plays even at zero lives. MissionFailed fires only on the hit that takes
        /// lives from above zero down to 0, so it triggers once.
        /// </summary>
        private void DamageLives(int damage)
        {
            SRSingleton<TFEGPBrainShip>.Instance.SetCoreState(TFEGPBrainShip.CoreState.HIT);

            if (lives == 0)
            {
                return;
            }

            // For example, lives 3 with damage 5 gives 0, not -2.
            lives = Mathf.Max(0, lives - damage);

            if (lives == 0)
            {
                // This goes through the TFEGP scene singleton, not through this class's
                // MissionFailed.
                SRSingleton<TFEGP>.Instance.MissionFailed();
            }
        }

        /// <summary>
        /// Sets shields straight to 6 and always shows "+6". It does not show the gain actually
        /// made, as HealPlayerShield does.
        /// </summary>
        public void ResetShield()
        {
            shields = 6;
            SRSingleton<TFEGPVfx>.Instance.ActivateDamageFeedbackShield();
            SRSingleton<TFEGPSpawningManager>.Instance.SpawnGPText(shieldIconCode + " +6", Color.green, SRSingleton<TFEGPBrainShip>.Instance.transform.position + new Vector3(0, 0, 1.5f));
        }

        /// <summary>
        /// Adds to the mission counter only. The profile's Crystals total changes when Player.Add
        /// folds data into it.
        /// </summary>
        public void ConsumeCrystal(int amount)
        {
            data.crystals += amount;
            SRSingleton<TFEGPUI>.Instance.ConsumeCrystal();
        }
    }

    public partial class Player
    {
        /// <summary>
        /// Returns null for an unknown enum value. Properties that read from it, such as
        /// PowerUp2EnergyMultiplier, would then throw.
        /// </summary>
        public TFEDifficultySettings DifficultySettings
        {
            get
            {
                switch (Difficulty)
                {
                    case Difficulty.Easy:
                        return Settings<TFESettings>.instance.easy;
                    case Difficulty.Medium:
                        return Settings<TFESettings>.instance.medium;
                    case Difficulty.Hard:
                        return Settings<TFESettings>.instance.hard;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// PowerUpsItem.Bonus reads this through the global player, so every bonus follows the
        /// current profile's difficulty.
        /// </summary>
        public int PowerUp2EnergyMultiplier
        {
            get { return DifficultySettings.powerUp2EnergyMultiplier; }
        }

        /// <summary>
        /// Each persisted property caches its value in a nullable field on first read. The setter
        /// writes to PlayerManager only when the value changes. Mode defaults to ARC.
        /// </summary>
        public Mode Mode
        {
            set
            {
                Debug.LogError("TFE | Someting is setting MODE : " + value);

                // The cache is nullable, so before the first read mode is null. Any value then
                // counts as a change and is written to the profile. The other persisted properties
                // compare the same way.
                if (mode != value)
                {
                    mode = value;
                    PlayerManager.player.SetInt("MODE", (int)value);
                }
            }
            get
            {
                // The value is cached after the first read. A new Player object, such as the one
                // LoadGame creates, is needed to see a different profile's MODE.
                if (mode == null)
                {
                    mode = (Mode)PlayerManager.player.GetInt("MODE", (int)Mode.ARC);
                }

                return mode.Value;
            }
        }

        public Difficulty Difficulty
        {
            set
            {
                if (difficulty != value)
                {
                    difficulty = value;
                    PlayerManager.player.SetInt("DIFFICULTY", (int)value);
                }
            }
            get
            {
                if (difficulty == null)
                {
                    // A profile without a DIFFICULTY value starts on Easy.
                    difficulty = (Difficulty)PlayerManager.player.GetInt("DIFFICULTY", (int)Difficulty.Easy);
                }

                return difficulty.Value;
            }
        }

        public bool Intro
        {
            set
            {
                if (intro != value)
                {
                    intro = value;
                    PlayerManager.player.SetBool("INTRO", value);
                }
            }
            get
            {
                if (intro == null)
                {
                    // Read once per Player object and then served from the cache.
                    intro = PlayerManager.player.GetBool("INTRO");
                }

                return intro.Value;
            }
        }
        
        public bool Training
        {
            set
            {
                if (training != value)
                {
                    training = value;
                    PlayerManager.player.SetBool("TRAINING", value);
                }
            }
            get
            {
                if (training == null)
                {
                    training = PlayerManager.player.GetBool("TRAINING");
                }

                return training.Value;
            }
        }

        public Universe Universe
        {
            set
            {
                if (universe != value)
                {
                    universe = value;
                    PlayerManager.player.SetInt("UNIVERSE", (int)value);
                }
            }
            get
            {
                if (universe == null)
                {
                    // A profile without a UNIVERSE value starts with Droids.
                    universe = (Universe)PlayerManager.player.GetInt("UNIVERSE", (int)Universe.Droids);
                }

                return universe.Value;
            }
        }

        /// <summary>
        /// Stored values are capped at 24, matching the 25 medal slots (indices 0 to 24). The cap
        /// applies to the saved profile but not in test mode. LastMission only ever increases to
        /// follow Mission.
        /// </summary>
        public int Mission
        {
            set
            {
                // In test mode, the debug settings are the only store. Nothing is written to
                // PlayerManager.
                if (TFEDebugSettings.test)
                {
                    Settings<TFEDebugSettings>.instance.player.mission = value;
                    
                    // Both sides go through the getters, which in test mode return the debug
                    // values just set.
                    if (LastMission < Mission)
                    {
                        LastMission = Mission;
                    }
                    return;
                }

                // For example, setting 30 stores 24 both in the cache and under MISSION.
                if (mission != value)
                {
                    mission = value > 24 ? 24 : value;
                    PlayerManager.player.SetInt("MISSION", value > 24 ? 24 : value);
                }

                // Uses the getter, so LastMission follows the capped value. After setting 30, it
                // becomes 24 if it was lower.
                if (LastMission < Mission)
                {
                    LastMission = Mission;
                }
            }
            get
            {
                if (TFEDebugSettings.test)
                {
                    return Settings<TFEDebugSettings>.instance.player.mission;
                }
                
                if (mission == null)
                {
                    // A new profile starts at mission 0, which is also the first medal slot.
                    mission = PlayerManager.player.GetInt("MISSION", 0);
                }

                return mission.Value;
            }
        }
        
        public int LastMission
        {
            set
            {
                if (TFEDebugSettings.test)
                {
                    Settings<TFEDebugSettings>.instance.player.lastMission = value;
                    return;
                }

                // Unlike Mission, this setter applies no cap.
                if (lastMission != value)
                {
                    lastMission = value;
                    PlayerManager.player.SetInt("LAST_MISSION", value);
                }
            }
            get
            {
                if (TFEDebugSettings.test)
                {
                    return Settings<TFEDebugSettings>.instance.player.lastMission;
                }
                
                if (lastMission == null)
                {
                    // A profile without LAST_MISSION starts at 0.
                    lastMission = PlayerManager.player.GetInt("LAST_MISSION", 0);
                }

                return lastMission.Value;
            }
        }

        public string Name
        {
            // Read straight from PlayerManager with no cache, so it always names the profile
            // selected at that moment.
            get { return PlayerManager.player.name; }
        }

        public void ProcessMission()
        {
            // Reads the static gamePlay. Undefined matches no case, so nothing happens for it.
            switch (gamePlay.mission)
            {
                case GamePlay.Mission.Completed:
                    MissionCompleted();
                    break;

                case GamePlay.Mission.Failed:
                    MissionFailed();
                    break;
            }
        }

        private void MissionFailed()
        {

        }

        /// <summary>
        /// Folds mission results into the profile: power-up counts, energy bonuses from the three
        /// active power-ups, leftover lives, and the medal for the current mission. It then saves.
        /// The medal index is the mission number, clamped to 0..24.
        /// </summary>
        public void Add(GamePlay gp)
        {
            // Runs over the mission copies and adds each one's remaining count to the profile item
            // of the same type. For example, 2 left in the mission plus 2 in the profile gives 3
            // after the clamp.
            foreach (var pu in gp.PowerUps)
            {
                // The count setter clamps to 3, so the profile never holds more than 3 charges of
                // any type.
                PowerUps[pu.Key].count += pu.Value.count;
            }

            // The bonuses are added to gp.data before data.Add below, so they reach the profile's
            // Energy. They use the mission copies' levels and remaining counts.
            gp.data.energy += gp.PowerUps[PowerUpTypes.AtomBomb].Bonus;
            gp.data.energy += gp.PowerUps[PowerUpTypes.Laser].Bonus;
            gp.data.energy += gp.PowerUps[PowerUpTypes.TimeStop].Bonus;
            // Lives left at the end of each mission add up in the profile's LIVES value.
            data.Lives += gp.lives;
            // Mission is read through its getter, which in test mode gives the debug value. For
            // example, mission 3 puts gp.medail into slot 3. Reading Medails first makes sure the
            // list has 25 entries.
            Medails[Mathf.Clamp(Mission, 0, 24)] = gp.medail;
            // Each Data setter persists its own key, so these totals are stored before Save runs.
            data.Add(gp.data);
            
            // Persists the medal list and power-up dictionary changed above.
            Save();
        }

        /// <summary>
        /// Only medals and power-ups are written here. The scalar values are already persisted by
        /// their own setters.
        /// </summary>
        public void Save()
        {
            // Serializes the backing fields directly, so the lazy loading in the Medails and
            // PowerUps getters does not run here.
            PlayerManager.player.SetString("MEDAILS", JsonConvert.SerializeObject(_medails));
            PlayerManager.player.SetString("POWERUPS", JsonConvert.SerializeObject(powerUps));
            PlayerManager.Save();
        }
        
        /// <summary>
        /// A missing or empty saved dictionary is replaced by a full set of all nine types and
        /// saved at once, so indexing by any PowerUpTypes key always succeeds.
        /// </summary>
        public Dictionary<PowerUpTypes, PowerUpsItem> PowerUps
        {
            get
            {
                if (powerUps == null)
                {
                    powerUps = JsonConvert.DeserializeObject<Dictionary<PowerUpTypes, PowerUpsItem>>(
                        PlayerManager.player.GetString("POWERUPS"));
                }

                if (powerUps == null || powerUps.Count == 0)
                {
                    // Each new item starts with _level One and _count 0.
                    powerUps = new Dictionary<PowerUpTypes, PowerUpsItem>()
                    {
                        {PowerUpTypes.AADefend, new PowerUpsItem(PowerUpTypes.AADefend, true)},
                        {PowerUpTypes.AntiRadar, new PowerUpsItem(PowerUpTypes.AntiRadar, true)},
                        {PowerUpTypes.AtomBomb, new PowerUpsItem(PowerUpTypes.AtomBomb, true)},
                        {PowerUpTypes.Cannon, new PowerUpsItem(PowerUpTypes.Cannon, true)},
                        {PowerUpTypes.HQComputer, new PowerUpsItem(PowerUpTypes.HQComputer, true)},
                        {PowerUpTypes.Hull, new PowerUpsItem(PowerUpTypes.Hull, true)},
                        {PowerUpTypes.Laser, new PowerUpsItem(PowerUpTypes.Laser, true)},
                        {PowerUpTypes.Shield, new PowerUpsItem(PowerUpTypes.Shield, true)},
                        {PowerUpTypes.TimeStop, new PowerUpsItem(PowerUpTypes.TimeStop, true)}
                    };

                    // Saving right away keeps the stored POWERUPS in step with this default set.
                    Save();
                }

                return powerUps;
            }
        }

        public List<Medails.Medail> Medails
        {
            get
            {
                if (TFEDebugSettings.test)
                {
                    // In test mode, the debug list replaces the cache on every read, so changes to
                    // the debug settings show up at once.
                    _medails = Settings<TFEDebugSettings>.instance.player.medails;
                }

                if (_medails == null)
                {
                    _medails = JsonConvert.DeserializeObject<List<Medails.Medail>>(
                        PlayerManager.player.GetString("MEDAILS"));
                }

                // Any stored list whose length is not 25 is discarded and rebuilt with Undefined
                // in every slot.
                if (_medails == null || _medails.Count != 25)
                {
                    _medails = new List<Medails.Medail>();
                    for (int i = 0; i < 25; i++)
                    {
                        _medails.Add(TFE.Medails.Medail.Undefined);
                    }

                    Save();
                }

                return _medails;
            }
        }

        /// <summary>
        /// Profile totals. Each property uses a nullable cache backed by a PlayerManager key, and
        /// in test mode it redirects to the debug player data instead. Score alone has no test-mode
        /// branch.
        /// </summary>
        public class Data
        {
            public int Lives
            {
                set
                {
                    if (TFEDebugSettings.test)
                    {
                        Settings<TFEDebugSettings>.instance.player.data.lives = value;
                        return;
                    }

                    if (lives != value)
                    {
                        lives = value;
                        PlayerManager.player.SetInt("LIVES", value);
                    }
                }
                get
                {
                    if (TFEDebugSettings.test)
                    {
                        return Settings<TFEDebugSettings>.instance.player.data.lives;
                    }

                    if (lives == null)
                    {
                        // A profile without LIVES starts at 1. Bullets, Mines, Rockets, Ships,
                        // Upgrades and Weapons also default to 1, while Score, Energy and Crystals
                        // default to 0.
                        lives = PlayerManager.player.GetInt("LIVES", 1);
                    }

                    return lives.Value;
                }
            }

            public int Score
            {
                set
                {
                    if (score != value)
                    {
                        score = value;
                        PlayerManager.player.SetInt("SCORE", value);
                    }
                }
                get
                {
                    if (score == null)
                    {
                        score = PlayerManager.player.GetInt("SCORE", 0);
                    }

                    return score.Value;
                }
            }

            public int Energy
            {
                set
                {
                    if (TFEDebugSettings.test)
                    {
                        Settings<TFEDebugSettings>.instance.player.data.energy = value;
                        return;
                    }

                    if (energy != value)
                    {
                        energy = value;
                        PlayerManager.player.SetInt("ENERGY", value);
                    }
                }
                get
                {
                    if (TFEDebugSettings.test)
                    {
                        return Settings<TFEDebugSettings>.instance.player.data.energy;
                    }

                    if (energy == null)
                    {
                        energy = PlayerManager.player.GetInt("ENERGY", 0);
                    }

                    return energy.Value;
                }
            }

            public int Crystals
            {
                set
                {
                    if (TFEDebugSettings.test)
                    {
                        Settings<TFEDebugSettings>.instance.player.data.crystals = value;
                        return;
                    }

                    if (crystals != value)
                    {
                        crystals = value;
                        PlayerManager.player.SetInt("CRYSTALS", value);
                    }
                }
                get
                {
                    if (TFEDebugSettings.test)
                    {
                        return Settings<TFEDebugSettings>.instance.player.data.crystals;
                    }

                    if (crystals == null)
                    {
                        crystals = PlayerManager.player.GetInt("CRYSTALS", 0);
                    }

                    return crystals.Value;
                }
            }

            public int Bullets
            {
                set
                {
                    if (TFEDebugSettings.test)
                    {
                        Settings<TFEDebugSettings>.instance.player.data.bullets = value;
                        return;
                    }

                    if (bullets != value)
                    {
                        bullets = value;
                        PlayerManager.player.SetInt("BULLETS", value);
                    }
                }
                get
                {
                    if (TFEDebugSettings.test)
                    {
                        return Settings<TFEDebugSettings>.instance.player.data.bullets;
                    }

                    if (bullets == null)
                    {
                        bullets = PlayerManager.player.GetInt("BULLETS", 1);
                    }

                    return bullets.Value;
                }
            }

            public int Mines
            {
                set
                {
                    if (TFEDebugSettings.test)
                    {
                        Settings<TFEDebugSettings>.instance.player.data.mines = value;
                        return;
                    }

                    if (mines != value)
                    {
                        mines = value;
                        PlayerManager.player.SetInt("MINES", value);
                    }
                }
                get
                {
                    if (TFEDebugSettings.test)
                    {
                        return Settings<TFEDebugSettings>.instance.player.data.mines;
                    }

                    if (mines == null)
                    {
                        mines = PlayerManager.player.GetInt("MINES", 1);
                    }

                    return mines.Value;
                }
            }

            public int Rockets
            {
                set
                {
                    if (TFEDebugSettings.test)
                    {
                        Settings<TFEDebugSettings>.instance.player.data.rockets = value;
                        return;
                    }

                    if (rockets != value)
                    {
                        rockets = value;
                        PlayerManager.player.SetInt("ROCKETS", value);
                    }
                }
                get
                {
                    if (TFEDebugSettings.test)
                    {
                        return Settings<TFEDebugSettings>.instance.player.data.rockets;
                    }

                    if (rockets == null)
                    {
                        rockets = PlayerManager.player.GetInt("ROCKETS", 1);
                    }

                    return rockets.Value;
                }
            }

            public int Ships
            {
                set
                {
                    if (TFEDebugSettings.test)
                    {
                        Settings<TFEDebugSettings>.instance.player.data.ships = value;
                        return;
                    }

                    if (ships != value)
                    {
                        ships = value;
                        PlayerManager.player.SetInt("SHIPS", value);
                    }
                }
                get
                {
                    if (TFEDebugSettings.test)
                    {
                        return Settings<TFEDebugSettings>.instance.player.data.ships;
                    }

                    if (ships == null)
                    {
                        ships = PlayerManager.player.GetInt("SHIPS", 1);
                    }

                    return ships.Value;
                }
            }

            public int Upgrades
            {
                set
                {
                    if (TFEDebugSettings.test)
                    {
                        Settings<TFEDebugSettings>.instance.player.data.upgrades = value;
                        return;
                    }

                    if (upgrades != value)
                    {
                        upgrades = value;
                        PlayerManager.player.SetInt("UPGRADES", value);
                    }
                }
                get
                {
                    if (TFEDebugSettings.test)
                    {
                        return Settings<TFEDebugSettings>.instance.player.data.upgrades;
                    }

                    if (upgrades == null)
                    {
                        upgrades = PlayerManager.player.GetInt("UPGRADES", 1);
                    }

                    return upgrades.Value;
                }
            }

            public int Weapons
            {
                set
                {
                    if (TFEDebugSettings.test)
                    {
                        Settings<TFEDebugSettings>.instance.player.data.weapons = value;
                        return;
                    }

                    if (weapons != value)
                    {
                        weapons = value;
                        PlayerManager.player.SetInt("WEAPONS", value);
                    }
                }
                get
                {
                    if (TFEDebugSettings.test)
                    {
                        return Settings<TFEDebugSettings>.instance.player.data.weapons;
                    }

                    if (weapons == null)
                    {
                        weapons = PlayerManager.player.GetInt("WEAPONS", 1);
                    }

                    return weapons.Value;
                }
            }

            /// <summary>
            /// Each += reads through the getter and writes through the setter, so every changed
            /// total is saved under its own key at once. Score is not changed here.
            /// </summary>
            public void Add(GamePlay.Data data)
            {
                Energy += data.energy;
                Crystals += data.crystals;
                Bullets += data.bullets;
                Mines += data.mines;
                Rockets += data.rockets;
                Ships += data.ships;
                Upgrades += data.upgrades;
                Weapons += data.weapons;
            }

            /// <summary>
            /// null means the value has not been read from the profile yet.
            /// </summary>
            private int? lives = null;
            private int? score = null;
            private int? energy = null;
            private int? crystals = null;
            private int? bullets = null;
            private int? mines = null;
            private int? rockets = null;
            private int? ships = null;
            private int? upgrades = null;
            private int? weapons = null;
        }

        private Mode? mode = null;
        private Difficulty? difficulty = null;
        private bool? intro = null;
        private bool? training = null;
        private Universe? universe = null;
        private int? mission = null;
        private int? lastMission = null;
        /// <summary>
        /// Each Player object gets its own Data, so the new Player made by LoadGame reads every
        /// total again.
        /// </summary>
        public Data data = new Data();
        /// <summary>
        /// Filled lazily by the PowerUps getter and serialized by Save.
        /// </summary>
        private Dictionary<PowerUpTypes, PowerUpsItem> powerUps;
        private List<Medails.Medail> _medails;
    }

    /// <summary>
    /// The level and charge count of one power-up type. The profile holds one per type, and
    /// GamePlay.Init makes mission copies of them. available and active are marked JsonIgnore and
    /// are left out of the saved POWERUPS string.
    /// </summary>
    public class PowerUpsItem
    {
        public readonly PowerUpTypes powerUpType;
        public PowerUpLevel _level;
        public int _count;
        /// <summary>
        /// Set to false for mission copies made by Duplicate(false). Nothing reads this field.
        /// </summary>
        [JsonIgnore] private readonly bool save;
        private bool _active;

        public PowerUpsItem(PowerUpTypes powerUpType, bool save)
        {
            this.powerUpType = powerUpType;
            this.save = save;
        }

        public PowerUpsItem Duplicate(bool save)
        {
            // Goes through the property setters, so count passes the 0 to 3 clamp. In test mode,
            // both values go to the debug settings.
            return new PowerUpsItem(powerUpType, save) {level = level, count = count};
        }

        /// <summary>
        /// Energy bonus is level index times remaining count times the difficulty multiplier. For
        /// example, level Three (2), with 1 charge left and a multiplier of 10, gives 20.
        /// </summary>
        public int Bonus
        {
            // Level One is index 0, so a level-One power-up never earns a bonus, however many
            // charges it has left.
            get { return (int) level * count * player.PowerUp2EnergyMultiplier; }
        }

        public PowerUpLevel level
        {
            set
            {
                // In test mode, every item of one type shares a single debug value, so a mission
                // copy and the profile item read and write the same level.
                if (TFEDebugSettings.test)
                {
                    Settings<TFEDebugSettings>.instance.player.SetPowerUpLevel(powerUpType, value);
                    return;
                }

                // Unlike count, the level is stored without a clamp.
                _level = value;
            }
            get
            {
                if (TFEDebugSettings.test)
                {
                    return Settings<TFEDebugSettings>.instance.player.GetPowerUpLevel(powerUpType);
                }

                return _level;
            }
        }

        public Color color
        {
            get { return level.ToColor(); }
        }

        public int count
        {
            set
            {
                // In test mode, the count is shared by type. A charge spent from a mission copy
                // also changes what the profile item reports.
                if (TFEDebugSettings.test)
                {
                    Settings<TFEDebugSettings>.instance.player.SetPowerUpCount(powerUpType, value);
                    return;
                }

                // For example, setting 5 stores 3, and setting -1 stores 0.
                _count = Mathf.Clamp(value, 0, 3);
            }
            get
            {
                if (TFEDebugSettings.test)
                {
                    return Settings<TFEDebugSettings>.instance.player.GetPowerUpCount(powerUpType);
                }

                return _count;
            }
        }

        [JsonIgnore]
        public bool available = true;

        [JsonIgnore]
        public bool active
        {
            get { return _active; }
        }

        /// <summary>
        /// The only place _active changes, since the active property has no setter.
        /// </summary>
        public void SetActive(bool active)
        {
            _active = active;
        }
    }

    /// <summary>
    /// Device-wide settings stored in PlayerPrefs, not per player. The first read of each property
    /// also applies its value to QualitySettings or the audio mixer.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// null means the value has not been read from PlayerPrefs yet. The first get loads it and
        /// applies it.
        /// </summary>
        private int? quality = null;
        private float? musicVolume = null;
        private float? sfxVolume = null;
        private float? uiVolume = null;
        private float? voiceVolume = null;

        public static void Init()
        {
            
        }
        
        public int Quality
        {
            set
            {
                // Before the first get, the cache is null, so the first set always counts as a
                // change and is applied.
                if (quality != value)
                {
                    quality = value;
                    PlayerPrefs.SetInt("QUALITY", value);
                    // Applies the new level at once. Passing true lets Unity also apply the
                    // expensive changes, such as anti-aliasing.
                    QualitySettings.SetQualityLevel(value, true);
                }
            }
            get
            {
                if (quality == null)
                {
                    // Level 1 is used when QUALITY was never stored, and it is applied right away.
                    quality = PlayerPrefs.GetInt("QUALITY", 1);
                    QualitySettings.SetQualityLevel(quality.Value, true);
                }

                return quality.Value;
            }
        }

        public float SFXVolume
        {
            set
            {
                if (sfxVolume != value)
                {
                    sfxVolume = value;
                    PlayerPrefs.SetFloat("SFX", value);
                    // The mixer takes decibels, so the stored linear 0..1 value is converted
                    // first. The default of 1 is full volume.
                    Settings<TFESettings>.instance.audioMixer.SetFloat("SFX", value.ToDecibel());
                }
            }
            get
            {
                if (sfxVolume == null)
                {
                    sfxVolume = PlayerPrefs.GetFloat("SFX", 1);
                    Settings<TFESettings>.instance.audioMixer.SetFloat("SFX", sfxVolume.Value.ToDecibel());
                }

                return sfxVolume.Value;
            }
        }
        
        public float MusicVolume
        {
            set
            {
                if (musicVolume != value)
                {
                    musicVolume = value;
                    PlayerPrefs.SetFloat("MUSIC", value);
                    Settings<TFESettings>.instance.audioMixer.SetFloat("MUSIC", value.ToDecibel());
                }
            }
            get
            {
                if (musicVolume == null)
                {
                    // Reading a volume also pushes it to the mixer, so reading the getters once
                    // restores the saved levels.
                    musicVolume = PlayerPrefs.GetFloat("MUSIC", 1);
                    Settings<TFESettings>.instance.audioMixer.SetFloat("MUSIC", musicVolume.Value.ToDecibel());
                }

                return musicVolume.Value;
            }
        }
        
        public float VoiceVolume
        {
            set
            {
                if (voiceVolume != value)
                {
                    voiceVolume = value;
                    PlayerPrefs.SetFloat("VOICE", value);
                    Settings<TFESettings>.instance.audioMixer.SetFloat("VOICE", value.ToDecibel());
                }
            }
            get
            {
                if (voiceVolume == null)
                {
                    voiceVolume = PlayerPrefs.GetFloat("VOICE", 1);
                    Settings<TFESettings>.instance.audioMixer.SetFloat("VOICE", voiceVolume.Value.ToDecibel());
                }

                return voiceVolume.Value;
            }
        }
        
        public float UIVolume
        {
            set
            {
                if (uiVolume != value)
                {
                    uiVolume = value;
                    // Each volume uses the same name for its PlayerPrefs key and its exposed mixer
                    // parameter.
                    PlayerPrefs.SetFloat("UI", value);
                    Settings<TFESettings>.instance.audioMixer.SetFloat("UI", value.ToDecibel());
                }
            }
            get
            {
                if (uiVolume == null)
                {
                    uiVolume = PlayerPrefs.GetFloat("UI", 1);
                    Settings<TFESettings>.instance.audioMixer.SetFloat("UI", uiVolume.Value.ToDecibel());
                }

                return uiVolume.Value;
            }
        }
    }
}
