/*
 * Holds the editable setup of one mission as a ScriptableObject asset: its type, background blend,
 * spawn ranges for crystals, asteroids and capsules, allowed rocket and mine IDs, scripted and
 * boss waves, timer and target-ship settings, a weighted pool of random ships, and music IDs. The
 * nested TFEWaveSpawnShip describes one entry to spawn and derives its id string and movement from
 * its type, subtype and per-kind ID enums. TFEWaveSpawn groups ship entries with timing values,
 * and TFEChanceSpawn pairs an entry with a weight. ShipsToSpawnValueChanged marks the pool weights
 * dirty, and NormalizeChancesToSpawn rescales them to fractions of their total and clears that
 * mark.
 */
using UnityEngine;
using static TFE;

using System;
using System.Collections.Generic;
using WelraNo.Extensions;
using DG.Tweening;

using MoreLinq;

using PathologicalGames;

using MoreLinq.Extensions;

public class TFEGPMission : ScriptableObject
{
    public enum MissionType
    {
        Boss,
        Counter,
        Timer
    }

    [Serializable]
    public class TFEWaveSpawnShip
    {
        /// <summary>
        /// Random means no fixed fighter: for it, id returns an empty string instead of the member
        /// name.
        /// </summary>
        public enum FighterIds
        {
            Random,
            BomberMine,
            BomberRocket,
            Drone,
            Fighter,
            FighterRocket,
            Fortress,
            Miner,
        }

        public enum FighterUFOIds
        {
            Random,
            BomberMine,
            BomberRocket,
            Bomber,
            DroneDefender,
            DroneMini,
            FighterTurtle,
            Fighter,
            Scout
        }

        public enum BattleshipIds
        {
            Frigate
        }

        public enum CarrierIds
        {
            Frigate
        }

        public enum FrigateIds
        {
            One,
            Two,
            Three,
            Four
        }

        public TFE.EnemyType shipType;
        public TFE.EnemySubType subType;

        public int amount = 1;

        /// <summary>
        /// When set, movement returns movementOverwriting as is and skips the per-subtype defaults.
        /// </summary>
        public bool overwriteMovement;
        public TFE.EnemyMovement movementOverwriting;

        public List<TFE.EnemyTurretType> turrets;

        public TFEWaveSpawnShip.FighterIds fighterId;
        public TFEWaveSpawnShip.BattleshipIds battleshipId;
        public TFEWaveSpawnShip.CarrierIds carrierId;
        public TFEWaveSpawnShip.FrigateIds frigateId;
        public TFEWaveSpawnShip.FighterUFOIds fighterUFOId;
        public bool initializeLayersManually;
        public bool addToTimeRestrainedList;

        /// <summary>
        /// Yields the enum member name of the ID field that matches the type and subtype. For
        /// example, a Droid Frigate with frigateId Three gives "Three". Random fighters, Droid
        /// flying turrets and every other type/subtype pair fall through to an empty string.
        /// </summary>
        [HideInInspector]
        public string id
        {
            get
            {
                switch (shipType)
                {
                    case EnemyType.Droid:
                        switch (subType)
                        {
                            case EnemySubType.Fighter:
                                if (fighterId != TFEWaveSpawnShip.FighterIds.Random)
                                {
                                    return fighterId.ToString();
                                }
                                else
                                {
                                    return "";
                                }
                            case EnemySubType.FlyingTurret:
                                return "";
                            case EnemySubType.BattleShip:
                                return battleshipId.ToString();
                            case EnemySubType.Carrier:
                                return carrierId.ToString();
                            case EnemySubType.Frigate:
                                return frigateId.ToString();
                        }
                        break;
                    case EnemyType.UFO:
                        switch (subType)
                        {
                            case EnemySubType.Fighter:
                                if (fighterUFOId != TFEWaveSpawnShip.FighterUFOIds.Random)
                                {
                                    return fighterUFOId.ToString();
                                }
                                else
                                {
                                    return "";
                                }
                        }
                        break;
                }

                return "";
            }
        }

        /// <summary>
        /// Fighters get a fresh coin flip on every read: a Random.value above 0.5 gives Forward,
        /// otherwise Seek, so two reads for the same entry can differ. Flying turrets move forward
        /// and then wave horizontally; every other subtype moves forward and then horizontally.
        /// </summary>
        public EnemyMovement movement
        {
            get
            {
                if (overwriteMovement)
                {
                    return movementOverwriting;
                }

                switch (subType)
                {
                    case EnemySubType.Fighter:
                        if (!(UnityEngine.Random.value > 0.5f))
                            return EnemyMovement.Seek;

                        return EnemyMovement.Forward;

                    case EnemySubType.FlyingTurret:
                        return EnemyMovement.ForwardThenWavingHorizontal;

                    default:
                        return EnemyMovement.ForwardThenHorizontal;
                }
            }
        }

        /// <summary>
        /// True for every subtype except Drone; the ship type is not considered.
        /// </summary>
        bool HasTurrets()
        {
            return subType != EnemySubType.Drone;
        }

        /// <summary>
        /// Each Is check below needs both the type and the subtype to match, so a UFO Fighter
        /// satisfies IsUFOFighter but not IsFighter.
        /// </summary>
        bool IsFighter()
        {
            return shipType == EnemyType.Droid && subType == EnemySubType.Fighter;
        }

        bool IsBattleship()
        {
            return shipType == EnemyType.Droid && subType == EnemySubType.BattleShip;
        }

        bool IsCarrier()
        {
            return shipType == EnemyType.Droid && subType == EnemySubType.Carrier;
        }

        bool IsFrigate()
        {
            return shipType == EnemyType.Droid && subType == EnemySubType.Frigate;
        }


        bool IsUFOFighter()
        {
            return shipType == EnemyType.UFO && subType == EnemySubType.Fighter;
        }

        bool IsUFOBattleship()
        {
            return shipType == EnemyType.UFO && subType == EnemySubType.BattleShip;
        }

        bool IsUFOCarrier()
        {
            return shipType == EnemyType.UFO && subType == EnemySubType.Carrier;
        }

        bool IsUFOFrigate()
        {
            return shipType == EnemyType.UFO && subType == EnemySubType.Frigate;
        }
    }

    [Serializable]
    public class TFEWaveSpawn
    {
        public float timeBetweenShips;
        public float clearingTime;

        public List<TFEWaveSpawnShip> ships;
    }

    public enum ProjectileIDs
    {
        One,
        Two,
        Three,
        Four
    }

    /// <summary>
    /// Pairs a ship entry with its weight in the random pool; NormalizeChancesToSpawn rewrites that
    /// weight in place as a fraction of the pool total.
    /// </summary>
    [Serializable]
    public class TFEChanceSpawn
    {
        public TFEWaveSpawnShip ship;
        public float chanceToBeSpawned;
    }


    public MissionType missionType;
    public Texture currentBackgroundTex;
    public Texture nextBackgroundTex;
    /// <summary>
    /// The Range attribute limits this to 0–1 only in the Inspector; assignments made from code are
    /// not clamped.
    /// </summary>
    [Range(0f, 1f)]
    public float nextBackgroundAmount;

    public int crystalsToSpawnMin;
    public int crystalsToSpawnMax;

    public int asteroidsToSapwnMin;
    public int asteroidsToSapwnMax;

    public int capsulesToSapwnMin;
    public int capsulesToSapwnMax;

    public TFEGPMission.ProjectileIDs[] rocketIDsAllowed;
    public TFEGPMission.ProjectileIDs[] mineIDsAllowed;

    public List<TFEWaveSpawn> waves;
    public List<TFEWaveSpawn> bossWave;

    public float timerValue;

    public float allShipsSpawnDuration;

    public int numberOfMissionTargets;
    public int numberOfTargetsToSpawnBosses;
    public TFEChanceSpawn targetShip;

    public float timeBetweenTargetShipsMin;
    public float timeBetweenTargetShipsMax;
    public int shipsBetweenTargetShipsMin;
    public int shipsBetweenTargetShipsMax;

    public float timeBetweenShipsMin;
    public float timeBetweenShipsMax;

    public List<TFEChanceSpawn> shipsToSpawn;
    /// <summary>
    /// Set by ShipsToSpawnValueChanged and cleared only by NormalizeChancesToSpawn, so it tells
    /// whether the weights in shipsToSpawn may no longer be fractions of their total.
    /// </summary>
    private bool shipsToSpawnChancesNeedNormalization;

    public string gameMusicId;
    public string bossMusicId;

    bool IsBossType()
    {
        return missionType == MissionType.Boss;
    }

    bool IsCounterType()
    {
        return missionType == MissionType.Counter;
    }

    bool IsTimerType()
    {
        return missionType == MissionType.Timer;
    }

    /// <summary>
    /// True for both Timer and Counter missions, which is every type except Boss.
    /// </summary>
    bool IsCounterOrTimerType()
    {
        return missionType == MissionType.Timer || missionType == MissionType.Counter;
    }

    /// <summary>
    /// Sums all weights in a first pass, then divides each one by that sum in a second pass.
    /// Weights 2, 1 and 1 become 0.5, 0.25 and 0.25. Running it again leaves them essentially
    /// unchanged, since the total is then about one.
    /// </summary>
    private void NormalizeChancesToSpawn()
    {
        float totalChance = 0f;
        for (int i = 0; i < shipsToSpawn.Count; i++)
        {
            totalChance += shipsToSpawn[i].chanceToBeSpawned;
        }

        for (int i = 0; i < shipsToSpawn.Count; i++)
        {
            shipsToSpawn[i].chanceToBeSpawned = shipsToSpawn[i].chanceToBeSpawned / totalChance;
        }

        shipsToSpawnChancesNeedNormalization = false;
    }

    /// <summary>
    /// Only raises the dirty flag; the weights stay as entered until NormalizeChancesToSpawn runs.
    /// </summary>
    private void ShipsToSpawnValueChanged()
    {
        shipsToSpawnChancesNeedNormalization = true;
    }
}
