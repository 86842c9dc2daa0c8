/*
 * Holds debug overrides for a game's progress and inventory as one settings object: two flags and
 * a serialized player snapshot. The static test and debug properties read and write the inherited
 * shared instance, so a change made through either is seen by every caller. Player stores mission
 * numbers, a medal list and a nested Data block with resource totals plus a level and a count for
 * each of nine power-up types. Its four get and set helpers map a PowerUpTypes value to the
 * matching Data field with a switch, so each one touches exactly one field.
 */
using System;
using UnityEngine;
using WelraNo.Settings;
using System.Collections.Generic;
using static TFE;

/// <summary>
/// Debug overrides for progress and inventory; the static properties forward to the shared
/// instance.
/// </summary>
[SettingsManager]
public class TFEDebugSettings : Settings<TFEDebugSettings>, ISettingsProvider
{
    /// <summary>
    /// SerializeField makes Unity serialize this private field and show it in the inspector even
    /// though it is not public.
    /// </summary>
    [SerializeField]
    bool _test;
    [SerializeField]
    bool _debug;

    /// <summary>
    /// Static shortcut so callers can write TFEDebugSettings.test without going through instance.
    /// </summary>
    public static bool test
    {
		// Reads through the inherited instance rather than a field of its own, so the static form
		// and the instance form always report the same value.
		get { return instance.Test; }
		// Writing here changes the shared object, so the new value is seen by every other reader
		// of test or Test.
		set { instance.Test = value; }
    }

    /// <summary>
    /// Mirrors test: a static shortcut that forwards to instance.Debug.
    /// </summary>
    public static bool debug
    {
	get { return instance.Debug; }
	set { instance.Debug = value; }
    }

    /// <summary>
    /// Plain accessor over the serialized field with no checks; the static test property goes
    /// through it.
    /// </summary>
    public bool Test
    {
	get { return _test; }
	set { _test = value; }
    }

    public bool Debug
    {
	get { return _debug; }
	set { _debug = value; }
    }

    /// <summary>
    /// Serializable lets Unity store Player inside this settings object and draw it nested in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class Player
    {
        [Serializable]
        public class Data
        {
            /// <summary>
            /// The ranges start at -1 so a field can sit one step below zero; every numeric field
            /// here allows it.
            /// </summary>
            [Range(-1, 4)]
            public int lives;
            /// <summary>
            /// Energy and the totals below keep the -1 floor but reach 999999, far above the 4 used
            /// for lives.
            /// </summary>
            [Range(-1, 999999)]
            public int energy;
            [Range(-1, 999999)]
            public int crystals;
            [Range(-1, 999999)]
            public int bullets;
            [Range(-1, 999999)]
            public int mines;
            [Range(-1, 999999)]
            public int rockets;
            [Range(-1, 999999)]
            public int ships;
            [Range(-1, 999999)]
            public int upgrades;
            [Range(-1, 999999)]
            public int weapons;

            /// <summary>
            /// Header only labels this group in the inspector; the level fields take no Range
            /// because they are enum values.
            /// </summary>
            [Header("Power Ups - Levels")]
            public PowerUpLevel aaDefendLevel;
            public PowerUpLevel antiRadarLevel;
            public PowerUpLevel atomBombLevel;
            public PowerUpLevel cannonLevel;
            public PowerUpLevel hqComputerLevel;
            public PowerUpLevel hullLevel;
            public PowerUpLevel laserLevel;
            public PowerUpLevel shieldLevel;
            public PowerUpLevel timeStopLevel;
            
            /// <summary>
            /// Counts share the 4 ceiling with lives, while the resource totals above go up to
            /// 999999.
            /// </summary>
            [Header("Power Ups - Count")]
            [Range(-1, 4)]
            public int aaDefendCount;
            [Range(-1, 4)]
            public int antiRadarCount;
            [Range(-1, 4)]
            public int atomBombCount;
            [Range(-1, 4)]
            public int cannonCount;
            [Range(-1, 4)]
            public int hqComputerCount;
            [Range(-1, 4)]
            public int hullCount;
            [Range(-1, 4)]
            public int laserCount;
            [Range(-1, 4)]
            public int shieldCount;
            [Range(-1, 4)]
            public int timeStopCount;
        }

        /// <summary>
        /// Mission and lastMission allow -1 through 25 in the inspector.
        /// </summary>
        [Range(-1, 25)]
        public int mission;
        [Range(-1, 25)]
        public int lastMission;
        /// <summary>
        /// Every power-up helper below reads or writes through data without a null check, so it
        /// must be set before any of them is called.
        /// </summary>
        public Data data;
        public List<Medails.Medail> medails;

        /// <summary>
        /// Maps each power-up type to its count field; a type with no case returns 0.
        /// </summary>
        public int GetPowerUpCount(PowerUpTypes t) {
            // Example: GetPowerUpCount(PowerUpTypes.Laser) returns data.laserCount, so a
            // laserCount of 3 set in the inspector yields 3.
            switch (t) {
                case PowerUpTypes.AADefend:
                    return data.aaDefendCount;
                case PowerUpTypes.AntiRadar:
                    return data.antiRadarCount;
                case PowerUpTypes.AtomBomb:
                    return data.atomBombCount;
                case PowerUpTypes.Cannon:
                    return data.cannonCount;
                case PowerUpTypes.HQComputer:
                    return data.hqComputerCount;
                case PowerUpTypes.Hull:
                    return data.hullCount;
                case PowerUpTypes.Laser:
                    return data.laserCount;
                case PowerUpTypes.Shield:
                    return data.shieldCount;
                case PowerUpTypes.TimeStop:
                    return data.timeStopCount;
            }
            // Reached only when t matches none of the nine cases, for instance an enum value cast
            // from an integer outside its defined members.
            return 0;
        }

        /// <summary>
        /// A type with no case falls back to PowerUpLevel.One rather than failing.
        /// </summary>
        public PowerUpLevel GetPowerUpLevel(PowerUpTypes t) {
            // Uses the same nine types in the same order as GetPowerUpCount, so a type has a level
            // exactly when it has a count.
            switch (t) {
                case PowerUpTypes.AADefend:
                    return data.aaDefendLevel;
                case PowerUpTypes.AntiRadar:
                    return data.antiRadarLevel;
                case PowerUpTypes.AtomBomb:
                    return data.atomBombLevel;
                case PowerUpTypes.Cannon:
                    return data.cannonLevel;
                case PowerUpTypes.HQComputer:
                    return data.hqComputerLevel;
                case PowerUpTypes.Hull:
                    return data.hullLevel;
                case PowerUpTypes.Laser:
                    return data.laserLevel;
                case PowerUpTypes.Shield:
                    return data.shieldLevel;
                case PowerUpTypes.TimeStop:
                    return data.timeStopLevel;
            }
            return PowerUpLevel.One;
        }

        /// <summary>
        /// A type with no case is ignored and nothing is written. The value is stored as given,
        /// without the inspector's -1 to 4 range.
        /// </summary>
        public void SetPowerUpCount(PowerUpTypes t, int v) {
            // Example: SetPowerUpCount(PowerUpTypes.Shield, 7) stores 7 in shieldCount even though
            // the inspector caps it at 4, and a later GetPowerUpCount(PowerUpTypes.Shield) returns
            // 7.
            switch (t) {
                case PowerUpTypes.AADefend:
                    data.aaDefendCount = v;
                    break;
                case PowerUpTypes.AntiRadar:
                    data.antiRadarCount = v;
                    break;
                case PowerUpTypes.AtomBomb:
                    data.atomBombCount = v;
                    break;
                case PowerUpTypes.Cannon:
                    data.cannonCount = v;
                    break;
                case PowerUpTypes.HQComputer:
                    data.hqComputerCount = v;
                    break;
                case PowerUpTypes.Hull:
                    data.hullCount = v;
                    break;
                case PowerUpTypes.Laser:
                    data.laserCount = v;
                    break;
                case PowerUpTypes.Shield:
                    data.shieldCount = v;
                    break;
                case PowerUpTypes.TimeStop:
                    data.timeStopCount = v;
                    break;
            }
        }

        /// <summary>
        /// Same mapping as GetPowerUpLevel; unmatched types leave data unchanged.
        /// </summary>
        public void SetPowerUpLevel(PowerUpTypes t, PowerUpLevel v) {
            // The level is written as given, so a value cast from an integer with no matching
            // PowerUpLevel member is stored and later returned by GetPowerUpLevel unchanged.
            switch (t) {
                case PowerUpTypes.AADefend:
                    data.aaDefendLevel = v;
                    break;
                case PowerUpTypes.AntiRadar:
                    data.antiRadarLevel = v;
                    break;
                case PowerUpTypes.AtomBomb:
                    data.atomBombLevel = v;
                    break;
                case PowerUpTypes.Cannon:
                    data.cannonLevel = v;
                    break;
                case PowerUpTypes.HQComputer:
                    data.hqComputerLevel = v;
                    break;
                case PowerUpTypes.Hull:
                    data.hullLevel = v;
                    break;
                case PowerUpTypes.Laser:
                    data.laserLevel = v;
                    break;
                case PowerUpTypes.Shield:
                    data.shieldLevel = v;
                    break;
                case PowerUpTypes.TimeStop:
                    data.timeStopLevel = v;
                    break;
            }
        }
    }

    /// <summary>
    /// The one player snapshot on this settings object; its helpers all work on player.data.
    /// </summary>
    public Player player;
}
