/*
 * Spawns pooled ships, turrets, projectiles, collectables, floating texts and the player ship's
 * rockets and lasers, then places and configures each one and registers it with the TFEGP
 * singleton's lists and counters. Prefab choice goes through the PrefabSettings cached in Start,
 * keyed by an id and a lowercased category such as "droid_fighter", and random rolls scale with
 * gamePlay.level and difficulty. SpawnShip sets up a ship's skin, turrets and projectile ids, then
 * ActivateMovement starts a coroutine that swaps in a fresh BehaviorTree on the next frame.
 * Formations share the formationShips list, which OnShipDespawned rebuilds when a leader leaves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using WelraNo.Settings;
using PathologicalGames;
using Spine.Unity;
using SRF.Components;
using static TFE;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

/// <summary>
/// Scene-wide singleton; other gameplay code reaches it through
/// SRSingleton&lt;TFEGPSpawningManager&gt;.Instance to request spawns.
/// </summary>
public class TFEGPSpawningManager : SRSingleton<TFEGPSpawningManager>
{    
    /// <summary>
    /// Cached in Start; every prefab lookup below goes through it, so spawn calls made before Start
    /// runs have nothing to look up.
    /// </summary>
    private PrefabSettings prefabSettings;
    
    /// <summary>
    /// Ships, asteroids, capsules, tutorial objects and the edge of the gizmo are all placed at
    /// this Z when spawned.
    /// </summary>
    [Tooltip("Represents the point in the Z axis where the ships and asteroids are first going to be spawned, in world coordinates")]
    public float zSpawningPoint;

    /// <summary>
    /// Passed to TFEGPShip.EnterScreen together with enteringScreenTime; also drawn as a green
    /// gizmo line.
    /// </summary>
    [Tooltip("Represents the point in the Z axis where the ships and asteroids start their movement behaviour, in world coordinates")]
    public float zMovementStartingPoint;
    
    [Tooltip("Time in seconds it takes to go from the spawning point to the movement starting point")]
    public float enteringScreenTime;
    
    /// <summary>
    /// Only drawn as a gizmo here; no spawn position in this class reads it.
    /// </summary>
    [Tooltip("Represents the maximum ammount in the Y axis a ship or asteroid will first be positioned in, in world coordinates")]
    public float yOffset;
    
    /// <summary>
    /// Reference aspect ratio; Start divides the camera aspect by it to rescale
    /// halfHorizontalSizeRef.
    /// </summary>
    public float screenRatioRef;
    
    [Tooltip("Represents the horizontal areas in which Ships will be spawned, in world coordinates")]
    public float halfHorizontalSizeRef;

    /// <summary>
    /// Overwritten in Start with the player ship's transform, so a value set in the Inspector does
    /// not survive.
    /// </summary>
    public Transform playerT;
    
    /// <summary>
    /// Wrapper tree given to every ship as ExternalBehavior; the real formation or movement tree is
    /// injected into its BehaviorTreeReference task.
    /// </summary>
    public ExternalBehaviorTree btreference;

    [Tooltip("The Formations need to be organized Triangle0 Grid1 V2 Wedge3 Echelon4 Row4 Circle5 ")]
    public ExternalBehaviorTree[] ExternalFormationBehaviorTrees;
    
    [Tooltip("The Movements need to be organized Triangle0 Grid1 V2 Wedge3 Echelon4 Row4 Circle5 ")]
    public ExternalBehaviorTree[] ExternalMovementBehaviorTrees;

    
    /// <summary>
    /// One inner list per active formation. The outer index is the formation id that is stored on
    /// the leader, and the leader is element 0 of its list.
    /// </summary>
    public List<List<TFEGPShip>> formationShips;
    
    
    void Start()
    {
        this.prefabSettings = Settings<PrefabSettings>.instance;
        
        // Scales the horizontal spawn width by screen shape. For example, with screenRatioRef
        // 0.5625 and a camera aspect of 0.75, the width is multiplied by about 1.333. Because the
        // field is mutated, this must run exactly once.
        this.halfHorizontalSizeRef *= Camera.main.aspect / this.screenRatioRef;
        
        this.playerT = SRSingleton<TFEGP>.Instance.BS.transform;
    }

    /// <summary>
    /// Fire-and-forget wrapper; the coroutine runs on this manager, so it stops if this object is
    /// disabled.
    /// </summary>
    void ActivateFormation(List<TFEGPShip> ships, ExternalBehaviorTree ebt)
    {
        StartCoroutine(ActivateFormationCo(ships,ebt));
    }

    public void ActivateMovement(TFEGPShip ship, EnemyMovement movement, float speedOverwrite = 0f)
    {
        StartCoroutine(ActivateMovementCO(ship,movement, speedOverwrite));
    }
    
    
    /// <summary>
    /// Replaces the ship's behaviour tree with a new component driven by the requested movement
    /// tree. The new tree is configured while disabled, then enabled a frame later.
    /// </summary>
    IEnumerator ActivateMovementCO(TFEGPShip ship, EnemyMovement movement, float speedOverwrite = 0f)
    {
        var ebt = this.ExternalMovementBehaviorTrees[(int)movement];
        ship.ebt = ebt;
        
        if (ship.behaviorTree != null)
        {
            // Destroy only takes effect at the end of the frame, which is one reason the new tree
            // is enabled after the yield below.
            Destroy(ship.behaviorTree);
        }

        // Only Seek movement marks the ship as chasing the player.
        ship.targetsPlayer = movement == EnemyMovement.Seek;
        
        ship.behaviorTree = ship.gameObject.AddComponent<BehaviorTree>();
        
        // Kept off so the tree does not start before its variables and injected behaviour are in
        // place.
        ship.behaviorTree.StartWhenEnabled = false;
        ship.behaviorTree.enabled = false;
        ship.behaviorTree.ExternalBehavior = btreference;
       
        // A speedOverwrite of 0 means "use ShipSpeed". The second argument is the time-stop
        // multiplier while time is stopped and 1 otherwise.
        ship.SetSpeed(speedOverwrite == 0? this.ShipSpeed(ship):speedOverwrite, SRSingleton<TFEGP>.Instance.timeStoped? SRSingleton<TFEGP>.Instance.BS.timeStopPowerUp.multiplier:1);
        
        ship.behaviorTree.SetVariableValue("PlayerTargetGO", this.playerT.gameObject);
        
        if (movement == EnemyMovement.ForwardThenHorizontal)
        {
            ship.behaviorTree.SetVariableValue("Waypoints", SRSingleton<WalkableAreaHandler>.Instance.horizontalMovementWaypoints);
        }
        else if(movement == EnemyMovement.ForwardThenWavingHorizontal)
        {
            //NOTE: Here i want to set the horizontal limiters for the "waving" movement, but be careful, it can cause unwanted behaviour
            ship.behaviorTree.SetVariableValue("leftLimitT", SRSingleton<WalkableAreaHandler>.Instance.leftLimitT);
            ship.behaviorTree.SetVariableValue("rightLimitT", SRSingleton<WalkableAreaHandler>.Instance.rightLimitT);
        }
        
        // The wrapper tree's BehaviorTreeReference task runs whatever external behaviour is listed
        // here, so this line decides the actual movement.
        ship.behaviorTree.FindTask<BehaviorTreeReference>().externalBehaviors = new ExternalBehavior[1]{ebt};
        // Waits one frame before starting, so the old component is gone and the new one has been
        // set up.
        yield return null;
        ship.behaviorTree.EnableBehavior();
        ship.behaviorTree.Start();
    }

    
    
    /// <summary>
    /// Turns already-spawned ships into one formation led by ships[0]. Every ship is reconfigured
    /// while disabled, and all of them start together after one frame. Each ship must already have
    /// a behaviorTree component.
    /// </summary>
    IEnumerator ActivateFormationCo(List<TFEGPShip> ships, ExternalBehaviorTree ebt)
    {
        if (formationShips == null)
        {
            this.formationShips = new List<List<TFEGPShip>>();
        }

        this.formationShips.Add(new List<TFEGPShip>());
        // The new formation's id is its index in formationShips. OnShipDespawned renumbers these
        // ids when a formation is removed.
        var index = this.formationShips.Count - 1;

        for(int i=0; i< ships.Count; i++)
        {
            ships[i].behaviorTree.DisableBehavior();
        
            ships[i].behaviorTree.ExternalBehavior = btreference;
            
            // Unlike single-ship movement, formations set speed through the tree variable and
            // always use the computed ShipSpeed.
            ships[i].behaviorTree.SetVariableValue("Speed", ShipSpeed(ships[i]));
        
            ships[i].behaviorTree.SetVariableValue("PlayerTarget", this.playerT);
            ships[i].behaviorTree.SetVariableValue("PlayerTargetGO", this.playerT.gameObject);
            
            if (i != 0)
            {
                // Followers track the leader's GameObject through the tree variable "Leader".
                ships[i].behaviorTree.SetVariableValue("Leader", ships[0].behaviorTree.gameObject);
                ships[i].isFormationLeader = false;
            }
            else
            {
                ships[i].isFormationLeader = true;
                // Only the leader stores formationId; followers are found through the leader's
                // list.
                ships[i].formationId = index;
            }
            this.formationShips[index].Add(ships[i]);
            ships[i].behaviorTree.FindTask<BehaviorTreeReference>().externalBehaviors = new ExternalBehavior[1]{ebt};
        }

        yield return null;

        // Second pass after the yield: starts every tree and only then registers the ships as
        // active.
        for(int i=0; i< ships.Count; i++)
        {
            ships[i].behaviorTree.EnableBehavior();
            ships[i].behaviorTree.Start();
            SRSingleton<TFEGP>.Instance.activeShips.Add(ships[i]);
        }
    }

    /// <summary>
    /// Speed is shipsBaseSpeed times a difficulty factor (Easy 1, Medium 1.05, any other value 1.1)
    /// times a skin factor. Flying turrets use twice the regular skin factors. For example, with a
    /// base of 4, a Red fighter on Medium gets 4 × 1.05 × 1.5 = 6.3.
    /// </summary>
    float ShipSpeed(TFEGPShip ship)
    {
        var difficultyMultiplier = TFE.gamePlay.difficulty == Difficulty.Easy? 1f: TFE.gamePlay.difficulty == Difficulty.Medium? 1.05f:1.1f;
        
        if (ship.shipSubType == EnemySubType.FlyingTurret)
        {
            switch (ship.objectSkin)
            {
                case EnemySkin.Green:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 2f;

                case EnemySkin.Blue:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 2.5f;

                case EnemySkin.Red:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 3f;
                
                case EnemySkin.Gold:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 3.5f;
                
                case EnemySkin.Black:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 4f;
                
                default:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 2f;
            }
            
        }
        else
        {
            switch (ship.objectSkin)
            {
                case EnemySkin.Green:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 1f;

                case EnemySkin.Blue:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 1.25f;

                case EnemySkin.Red:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 1.5f;
                
                case EnemySkin.Gold:
                    return Settings<TFESettings>.instance.shipsBaseSpeed *difficultyMultiplier * 1.75f;
                
                case EnemySkin.Black:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 2f;

                default:
                    return Settings<TFESettings>.instance.shipsBaseSpeed * difficultyMultiplier * 1f;
            }
        }
    }

    /// <summary>
    /// Rolls one random value and maps it to a skin using thresholds for the current level. For
    /// example, on level 6 a roll of 0.3 falls past 0.25 but within 0.5 and gives Blue, so the
    /// split there is 25% Green, 25% Blue and 50% Red. Levels below 1 or above 9 hit the default
    /// and are always Red.
    /// </summary>
    private EnemySkin GetLevelSkin()
    {
        float value = Random.value;
        
        switch (gamePlay.level)
        {
            case 1:
                return EnemySkin.Green;
            case 2:
                return value <= 0.9f ? EnemySkin.Green : EnemySkin.Blue;
            case 3:
                return value <= 0.8f ? EnemySkin.Green : EnemySkin.Blue;
            case 4:
                return value <= 0.5f ? EnemySkin.Green : EnemySkin.Blue;
            
            case 5:
                return value <= 0.4f ? EnemySkin.Green : EnemySkin.Blue;
            case 6:
                return value <= 0.25f ? EnemySkin.Green :value <= 0.5 ? EnemySkin.Blue : EnemySkin.Red ;
            
            case 7:
                return value <= 0.1f ? EnemySkin.Green :value <= 0.5 ? EnemySkin.Blue : EnemySkin.Red ;
            case 8:
                return value <= 0.2f ? EnemySkin.Blue :  EnemySkin.Red ;
            case 9:
                return value <= 0.1f ? EnemySkin.Blue :  EnemySkin.Red ;
            default:
                return EnemySkin.Red;
        }
        
    }
    
    /// <summary>
    /// Picks a prefab, takes an instance from the "Ships" pool, places it on the NavMesh, and sets
    /// its skin, turrets, movement, projectile ids and callbacks. It then registers the ship with
    /// TFEGP. Callers choose the prefab with shipType, shipSubType and an optional shipID that
    /// falls back to a random item when the lookup finds nothing.
    /// </summary>
    public void SpawnShip(EnemyType shipType, EnemySubType shipSubType, EnemyMovement movement, List<EnemyTurretType> turrets, string shipID = null, bool isBlack = false, 
        System.Action<TFEGPShip> OnDespawned = null, System.Action<TFEGPShip> OnDestroyed =null, 
        bool spawnCrystal = false, bool initializeLayersManually = false, bool addToTimeRestrainedList = false, 
        string[] rocketIDsAllowed = null, string[] mineIDsAllowed = null, bool excludePlayerPosition = false, bool ignoreZoneEvents = false, 
        float speedOverwrite = 0f, float overwriteXRelativePosition = -1f, bool isTarget=false ,bool useGivenSkin = false, EnemySkin skin=EnemySkin.Green)
    {
        // Precedence is isBlack, then useGivenSkin, then isTarget (Gold), then a level roll. The
        // roll only consumes a random value when the earlier flags are all false.
        var skinToSpawn = isBlack ? EnemySkin.Black : useGivenSkin? skin: isTarget ? EnemySkin.Gold : this.GetLevelSkin();
        
        Transform creatureToSpawn = null;

        if (shipSubType == EnemySubType.Frigate)
        {
            if (shipType == EnemyType.Droid)
            {
                if(String.IsNullOrEmpty(shipID))
                {
                    // Frigate "biome" ids come from the level: 1 to 3 give "One", 4 to 6 give
                    // "Two", 7 to 9 give "Three", and anything higher gives "Four". The category
                    // is, for example, "droid_frigate".
                    var frigateBiome = gamePlay.level <= 3 ? "One" : gamePlay.level <= 6 ? "Two" : gamePlay.level <= 9 ? "Three" : "Four";
                    creatureToSpawn = this.prefabSettings.FindPrefabItem(frigateBiome, $"{shipType}_{shipSubType}".ToLower()).prefab.transform;
                }
                else
                {
                    var prefab = this.prefabSettings.FindPrefabItem(shipID, $"{shipType}_{shipSubType}".ToLower());
                    if (prefab != null)
                    {
                        creatureToSpawn = prefab.prefab.transform;
                    }
                    else
                    {
                        var frigateBiome = gamePlay.level <= 3 ? "One" : gamePlay.level <= 6 ? "Two" : gamePlay.level <= 9 ? "Three" : "Four";
                        creatureToSpawn = this.prefabSettings.FindPrefabItem(frigateBiome, $"{shipType}_{shipSubType}".ToLower()).prefab.transform;
                    }
                }

            }
            else
            {
                creatureToSpawn = this.prefabSettings.RandomPrefabItem($"{shipType}_{shipSubType}".ToLower()).prefab.transform;
            }
        }
        else if (shipSubType == EnemySubType.FlyingTurret)
        {
            //In this case, ship type and movement has no repercution, as this is a spawn outside the normal flow
            creatureToSpawn = this.prefabSettings.FindPrefabItem("base","droid_turret").prefab.transform;
        }
        else if(String.IsNullOrEmpty(shipID))
        {
            creatureToSpawn =  this.prefabSettings.RandomPrefabItem($"{shipType}_{shipSubType}".ToLower()).prefab.transform;
        }
        else
        {
            var prefab = this.prefabSettings.FindPrefabItem(shipID, $"{shipType}_{shipSubType}".ToLower());
            if (prefab != null)
            {
                creatureToSpawn = prefab.prefab.transform;
            }
            else
            {
                creatureToSpawn =  this.prefabSettings.RandomPrefabItem($"{shipType}_{shipSubType}".ToLower()).prefab.transform;
            }
        }
        
        Transform creature = PoolManager.Pools[ "Ships" ].Spawn( creatureToSpawn );

        TFEGPShip tfeShip = creature.GetComponent<TFEGPShip>();
        
        Vector3 randomstartPos = new Vector3( 0f, 0f, 0f );
        
        if (shipSubType == EnemySubType.Boss)
        {
            // Bosses are always centred: 0.5 maps to x = 0 in the formula below.
            overwriteXRelativePosition = 0.5f;
        }
        
        // -1 means "no fixed X". With excludePlayerPosition set, X is drawn from either [-h, -3]
        // or [3, h] with equal chance, keeping it at least 3 units from the centre.
        if (overwriteXRelativePosition == -1)
        {
            randomstartPos = excludePlayerPosition? new Vector3( Random.value > 0.5f ? Random.Range(-halfHorizontalSizeRef, -3f): Random.Range(3f, halfHorizontalSizeRef), 0f, zSpawningPoint ):
                new Vector3( Random.Range(-halfHorizontalSizeRef, halfHorizontalSizeRef), 0f, zSpawningPoint );
        }
        else
        {
            var fullSize = halfHorizontalSizeRef * 2;
            // Maps a 0..1 fraction across the full width. For example, with h = 10 and a fraction
            // of 0.25, x = -10 + 20 × 0.25 = -5.
            randomstartPos = new Vector3(-halfHorizontalSizeRef + (fullSize*overwriteXRelativePosition), 0f, zSpawningPoint );
        }

        // Searches up to 100 units on all areas (mask -1) for the nearest NavMesh point. Warp
        // moves the agent there without pathing.
        if (NavMesh.SamplePosition(randomstartPos, out NavMeshHit closestHit, 100f, -1))
        {
            tfeShip.navMeshAgent.Warp(closestHit.position);
        }
        else
        {
            // On a miss the ship is left wherever the pool put it, and setup continues.
            Debug.LogError("#agent# No close point found on NavMesh");
        }

        // Pooled instances may keep an old rotation, so the prefab's rotation is copied back.
        creature.rotation = creatureToSpawn.rotation;
        tfeShip.spawnCrystal = spawnCrystal;
        tfeShip.isFormationLeader = false;
        tfeShip.shipType = shipType;
        tfeShip.shipSubType = shipSubType;
        tfeShip.ignoreZoneEvents = ignoreZoneEvents;

        if (tfeShip.shipSubType != EnemySubType.Boss)
        {
            // Bosses keep the skin of their prefab; the chosen skin is used only for other
            // subtypes.
            tfeShip.SetSkin(skinToSpawn);
        }

        tfeShip.AdjustDifficulty();
        tfeShip.isTarget = isTarget;

        // The turret types passed in overwrite the prefab's settings in order, up to the shorter
        // of the two lists. Extra entries on either side are ignored.
        if (tfeShip.turrets != null)
        {
            if (turrets != null)
            {
                var minCount = Mathf.Min(tfeShip.turrets.Count, turrets.Count);
                
                for(int i = 0; i < minCount; i++)
                {
                    tfeShip.turrets[i].turretType = turrets[i];
                }
            }

            var shieldSpawned = false;
            
            for (int i = 0; i < tfeShip.turrets.Count; i++)
            {
                // Turrets whose parent object is inactive are skipped and get no gun. The first
                // active one gets the shield roll; skipped ones do not use it up.
                if (tfeShip.turrets[i].transform.parent.gameObject.activeSelf)
                {
                    if (!shieldSpawned)
                    {
                        // The shield chance comes from the level. If the roll fails, the turret
                        // keeps its configured type, which may itself be Shield.
                        this.SpawnTurretGun(tfeShip.turrets[i], Random.value <= this.ShieldSpawnChance() ? EnemyTurretType.Shield : tfeShip.turrets[i].turretType, tfeShip);
                        shieldSpawned = true;
                    }
                    else
                    {
                        if (tfeShip.turrets[i].turretType == EnemyTurretType.Shield)
                        {
                            // Turrets after the first that are configured as Shield are re-rolled
                            // through Random instead, so extra shields are not placed directly
                            // from configuration.
                            this.SpawnTurretGun(tfeShip.turrets[i], EnemyTurretType.Random, tfeShip);
                        }
                        else
                        {
                            this.SpawnTurretGun(tfeShip.turrets[i], tfeShip.turrets[i].turretType, tfeShip);
                        }
                    }
                }
            }
        }

        tfeShip.EnterScreen(zMovementStartingPoint, enteringScreenTime);
        
        // Must run after SetSkin, because ShipSpeed reads the skin set above.
        this.ActivateMovement(tfeShip, movement,speedOverwrite);

        tfeShip.initializeLayersManually = initializeLayersManually;
        
        if (rocketIDsAllowed == null)
        {
            //default rocket ids are common ones
            rocketIDsAllowed = new[]
            {
                TFEGPMission.ProjectileIDs.One.ToString(),
                TFEGPMission.ProjectileIDs.Two.ToString(),
                TFEGPMission.ProjectileIDs.Three.ToString(),
                TFEGPMission.ProjectileIDs.Four.ToString(),
            };
        }
        
        // The ship's PlayMaker FSM reads these ids from its "rocketIDs" array.
        tfeShip.fsm.FsmVariables.GetFsmArray("rocketIDs").stringValues = rocketIDsAllowed;

        if (mineIDsAllowed == null)
        {
            // Droids default to four mine ids; other ship types default to the first two.
            mineIDsAllowed = shipType == EnemyType.Droid? new[]
            {
                TFEGPMission.ProjectileIDs.One.ToString(),
                TFEGPMission.ProjectileIDs.Two.ToString(),
                TFEGPMission.ProjectileIDs.Three.ToString(),
                TFEGPMission.ProjectileIDs.Four.ToString(),
            } : new[]
            {
                TFEGPMission.ProjectileIDs.One.ToString(),
                TFEGPMission.ProjectileIDs.Two.ToString(),
            };
        }
        
        tfeShip.fsm.FsmVariables.GetFsmArray("mineIDs").stringValues = mineIDsAllowed;

        if (OnDespawned != null)
        {
            tfeShip.OnShipDespawned += OnDespawned;
        }

        if (OnDestroyed != null)
        {
            // Assignment replaces any earlier destroy handler on this pooled ship, whereas despawn
            // handlers are added with +=.
            tfeShip.OnShipDestroyed = OnDestroyed;
        }
        
        // Removes itself when it fires, so reusing a pooled ship does not stack this handler.
        tfeShip.OnShipDespawned += this.OnShipDespawned;
        
        SRSingleton<TFEGP>.Instance.activeShips.Add(tfeShip);
        
        if (addToTimeRestrainedList)
        {
            SRSingleton<TFEGP>.Instance.timeRestrainedShips.Add(tfeShip);
        }
        
        SRSingleton<TFEGP>.Instance.totalShipsSpawned++;
        
        // The validator coroutine runs on the ship itself, so it stops when that ship is disabled.
        tfeShip.StartCoroutine(tfeShip.NavMeshValidatorCO());
    }

    /// <summary>
    /// Spawns a fighter attached to another object at a given local pose, and returns its
    /// GameObject. Unlike SpawnShip, it does not start a movement tree, place the ship on the
    /// NavMesh, or add it to activeShips; it only increments the spawn counter.
    /// </summary>
    public GameObject SpawnShipFromShip(bool isUfo, EnemySkin shipSkin, Transform parent, Vector3 position,Vector3 eulerAngles, int layerOrder, string shipID = null, System.Action<TFEGPShip> OnDespawned = null, bool deactivateNavMeshAgent = false)
    {
        Transform creatureToSpawn = null;
        
        if (!isUfo)
        {
            if(String.IsNullOrEmpty(shipID))
            {
                PrefabItem prefabItem = null;
                // Re-rolls until the random droid fighter is not the "Target" item. This only ends
                // if the category holds some other item.
                do
                {
                    prefabItem = this.prefabSettings.RandomPrefabItem($"{EnemyType.Droid}_{EnemySubType.Fighter}".ToLower());
                }
                while (prefabItem.id == "Target");
                
                creatureToSpawn = prefabItem.prefab.transform;
            }
            else
            {
                creatureToSpawn = this.prefabSettings.FindPrefabItem(shipID,$"{EnemyType.Droid}_{EnemySubType.Fighter}".ToLower()).prefab.transform;
            }
        }
        else
        {
            if(String.IsNullOrEmpty(shipID))
            {
                creatureToSpawn =  this.prefabSettings.RandomPrefabItem($"{EnemyType.UFO}_{EnemySubType.Fighter}".ToLower()).prefab.transform;
            }
            else
            {
                creatureToSpawn = this.prefabSettings.FindPrefabItem(shipID,$"{EnemyType.UFO}_{EnemySubType.Fighter}".ToLower()).prefab.transform;
            }
        }
        
        Transform creature = PoolManager.Pools[ "Ships" ].Spawn( creatureToSpawn );

        creature.position = position;
        // Position is set in world space before parenting; localEulerAngles is then set relative
        // to the new parent.
        creature.parent = parent;
        creature.localEulerAngles = eulerAngles; 
        var tfeShip = creature.GetComponent<TFEGPShip>();
        // The ship's layers are left to the caller, which sets the Spine order just below.
        tfeShip.initializeLayersManually = true;
        tfeShip.isFormationLeader = false;
        tfeShip.shipType = EnemyType.Droid;
        tfeShip.shipSubType = EnemySubType.Fighter;
        tfeShip.SetSkin(shipSkin);
        tfeShip.AdjustDifficulty();
        
        tfeShip.tfeSpineSkeleton.SetOrder(layerOrder, false);

        if (deactivateNavMeshAgent)
        {
            tfeShip.navMeshAgent.enabled = false;
        }
        
        if (OnDespawned != null)
        {
            tfeShip.OnShipDespawned += OnDespawned;
        }

        tfeShip.OnShipDespawned += this.OnShipDespawned;

        SRSingleton<TFEGP>.Instance.totalShipsSpawned++;
        
        return tfeShip.gameObject;
    }

    /// <summary>
    /// Resolves the turret's prefab from the type and the droid or UFO family, takes a gun from the
    /// "Turrets" pool, and mounts it on the turret with the ship's skin.
    /// </summary>
    void SpawnTurretGun(TFEGPObjectTurret turret, EnemyTurretType turretType, TFEGPShip ship)
    {
        // Flying turrets cannot carry shields. The type is rerolled among enum values from Cannon
        // upward, because the int Random.Range excludes its upper bound.
        if (ship.shipSubType == EnemySubType.FlyingTurret && turretType == EnemyTurretType.Shield)
        {
            this.SpawnTurretGun(turret, (EnemyTurretType)Random.Range((int)EnemyTurretType.Cannon, System.Enum.GetNames(typeof(EnemyTurretType)).Length), ship);
            return;
        }
        
        if (Settings<ForieroSettings>.instance.debug)
        {
            Debug.Log("Spawning turret");
        }

        Transform turretGunToSpawn= null;

        // The turret's own override chooses the droid or UFO prefab family. Without it, the ship's
        // type decides.
        if (turret.overrideTurretType)
        {
            if (turret.turretTypeOverride == EnemyType.Droid)
            {
                 turretGunToSpawn = TurretToSpawnDroid(turret, turretType, ship);
            }
            else
            {
                 turretGunToSpawn = TurretToSpawnUFO(turret, turretType, ship);
            }
        }
        else
        {
            if (ship.shipType == EnemyType.Droid)
            {
                turretGunToSpawn = TurretToSpawnDroid(turret, turretType, ship);
            }
            else
            {
                turretGunToSpawn = TurretToSpawnUFO(turret, turretType, ship);
            }
        }
        
        // Stores the type as passed in, which may still be Random, because the lookup resolves
        // Random to a concrete prefab internally.
        turret.turretType = turretType;

        var turretObject = PoolManager.Pools[ "Turrets" ].Spawn( turretGunToSpawn );
        turretObject.parent = turret.transform;
        
        if (turret.turretPositionT != null)
        {
            turretObject.position = turret.turretPositionT.position;
        }
        else
        {
            // Without a marker transform, the gun sits one unit above the turret in local space.
            turretObject.localPosition = new Vector3(0, 1, 0);
        }
        
        if (turret.overrideTurretScale)
        {
            turretObject.localScale = turret.scaleOverride;
        }
       
        var turretGunController =  turretObject.GetComponent<TFEGPWeapon>();
        
        // Initialize runs before the skeleton fallback lookup and the skin and order calls that
        // use it.
        turretGunController.Initialize();
        
        if (turretGunController.skeleton == null)
        {
            turretGunController.skeleton = turretGunController.GetComponent<TFESpineSkeleton>();
        }
        
        // Gun skin follows the ship's current skin, so SetSkin on the ship must have run first.
        turretGunController.skeleton.SetSkin(ship.objectSkin);
        
        if (turret.overrideLayerOrder)
        {
            turretGunController.skeleton.SetOrder(turret.layerOrder, turret.keepInternalOrder);
        }
    }

    /// <summary>
    /// Maps a requested type to a droid turret prefab. Random recurses once with a concrete type,
    /// and shield prefabs step up with difficulty.
    /// </summary>
    Transform TurretToSpawnDroid(TFEGPObjectTurret turret, EnemyTurretType turretType, TFEGPShip ship)
    {
        switch (turretType)
        {
            case EnemyTurretType.Random:
                // Random picks among enum values from Cannon upward, skipping Random and Shield.
                return this.TurretToSpawnDroid(turret,(EnemyTurretType)Random.Range((int)EnemyTurretType.Cannon, System.Enum.GetNames(typeof(EnemyTurretType)).Length),ship);
            case EnemyTurretType.Shield:
                switch (gamePlay.difficulty)
                {
                    case Difficulty.Easy:
                        return this.prefabSettings.FindPrefabItem("shield_0", "droid_turret").prefab.transform;
                    case Difficulty.Medium:
                        return this.prefabSettings.FindPrefabItem("shield_2", "droid_turret").prefab.transform;
                    case Difficulty.Hard:
                        return this.prefabSettings.FindPrefabItem("shield_4", "droid_turret").prefab.transform;
                    // Difficulty values other than the three listed get no shield prefab.
                    default:
                        return null;
                }            
            case EnemyTurretType.Cannon:
                // Cannon and Launcher share TurretToSpawn, which can upgrade super-capable turrets
                // to a super prefab.
                return this.TurretToSpawn("gun", turret.isSuper);
            case EnemyTurretType.Launcher:
                return this.TurretToSpawn("launcher", turret.isSuper);
            case EnemyTurretType.Silencer:
                return this.prefabSettings.FindPrefabItem("silencer", "droid_turret").prefab.transform;
        }

        return null;
    }
    
    /// <summary>
    /// Maps a requested type to a UFO turret prefab. Cannon picks one of three guns with about
    /// equal chance: up to 0.33 gives gun1, up to 0.66 gives gun2, and the rest gives gun3.
    /// </summary>
    Transform TurretToSpawnUFO(TFEGPObjectTurret turret, EnemyTurretType turretType, TFEGPShip ship)
    {
        float rand = 0f;
        switch (turretType)
        {
            case EnemyTurretType.Random:
                // UFOs only have the Cannon and Launcher types, chosen 50/50.
                return this.TurretToSpawnUFO(turret,(Random.value > 0.5f ? EnemyTurretType.Cannon : EnemyTurretType.Launcher) ,ship);
            case EnemyTurretType.Cannon:
                rand = Random.value;
                if (rand <= 0.33f)
                {
                    return this.prefabSettings.FindPrefabItem("gun1", "ufo_turret").prefab.transform;
                }
                else if(rand <= 0.66f)
                {
                    return this.prefabSettings.FindPrefabItem("gun2", "ufo_turret").prefab.transform;
                }
                else
                {                        
                    return this.prefabSettings.FindPrefabItem("gun3", "ufo_turret").prefab.transform;
                }
                
            case EnemyTurretType.Launcher:
                rand = Random.value;

                if (rand <= 0.5f)
                {
                    return this.prefabSettings.FindPrefabItem("launcher1", "ufo_turret").prefab.transform;
                }
                else
                {
                    return this.prefabSettings.FindPrefabItem("launcher2", "ufo_turret").prefab.transform;
                }
        }
        
        // Any other requested type, such as a shield, is replaced by a random choice between
        // Cannon and Launcher.
        return this.TurretToSpawnUFO(turret,(Random.value > 0.5f ? EnemyTurretType.Cannon : EnemyTurretType.Launcher) ,ship);
    }
    
    /// <summary>
    /// With isSuper, a roll against SuperTurretSpawnChance chooses the "droid_super_turret"
    /// category over "droid_turret". For example, on level 5 the chance is 0.4. The id, such as
    /// "gun", stays the same in both cases.
    /// </summary>
    public Transform TurretToSpawn(string id, bool isSuper)
    {
        if (isSuper)
        {
            return this.prefabSettings.FindPrefabItem(id, $"droid_{(Random.value <= this.SuperTurretSpawnChance()? "super_turret" : "turret")}").prefab.transform;
        }
        
        return this.prefabSettings.FindPrefabItem(id,"droid_turret").prefab.transform;

    }

    /// <summary>
    /// Step function of the level: 0 below 3, 0.1 on 3, 0.2 on 4, 0.4 on 5, 0.6 on 6 and 7, 0.8 on
    /// 8, 0.9 on 9, and 1 from 10 upward.
    /// </summary>
    float SuperTurretSpawnChance()
    {
        var level = (float)gamePlay.level;

        if (level < 3)
        {
            return 0;
        }

        if (level < 4)
        {
            return 0.1f;
        }

        if (level < 5)
        {
            return 0.2f;
        }
        
        if (level < 6)
        {
            return 0.4f;
        }

        if (level < 8)
        {
            return 0.6f;
        }

        if (level < 9)
        {
            return 0.8f;
        }

        if (level < 10)
        {
            return 0.9f;
        }
        
        return 1;
    }
    
    /// <summary>
    /// Step function of the level: 0.1 up to 3, 0.2 for 4 and 5, 0.3 for 6 and 7, 0.4 on 8, 0.5 on
    /// 9, 0.6 on 10, 0.8 on 11, and 1 from 12 upward.
    /// </summary>
    float ShieldSpawnChance()
    {
        var level = (float)gamePlay.level;

        if (level <= 3)
        {
            return 0.1f;
        }

        if (level <= 5)
        {
            return 0.2f;
        }

        if (level <= 7)
        {
            return 0.3f;
        }
        
        if (level <= 8)
        {
            return 0.4f;
        }

        if (level <= 9)
        {
            return 0.5f;
        }

        if (level <= 10)
        {
            return 0.6f;
        }

        if (level <= 11)
        {
            return 0.8f;
        }
        
        return 1;
    }
    
    public void SpawnTutorialObject()
    {
        Transform objectToSpawn = null;
        
        objectToSpawn =  this.prefabSettings.FindPrefabItem("tutorialAsteroid", "collectables").prefab.transform;
        
        Transform creature = PoolManager.Pools[ "Ships" ].Spawn( objectToSpawn );
        
        // Spawns at the centre of the spawn line and drifts toward negative Z at 5 units per
        // second through its Rigidbody.
        creature.position = new Vector3(0,0 , zSpawningPoint);

        creature.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -5);

        // TFEGP keeps the reference so the tutorial flow can find this object.
        SRSingleton<TFEGP>.Instance.asteroidTutorial = creature;
    }

    /// <summary>
    /// Builds a formation from the ships list and starts it with the formation tree indexed by the
    /// EnemyFormation value.
    /// </summary>
    public void SpawnFormation(TFEGPMission.TFEWaveSpawn waveSpawn, EnemyType shipType, EnemyFormation formation, System.Action<TFEGPShip> OnDespawned= null)
    {
        var ships = new List<TFEGPShip>();

        var shipToSpawn1 = this.prefabSettings.RandomPrefabItem($"{shipType}_{EnemySubType.Fighter}".ToLower()).prefab.transform;
        var shipToSpawn2 = this.prefabSettings.RandomPrefabItem($"{shipType}_{EnemySubType.Fighter}".ToLower()).prefab.transform;

        ActivateFormation(ships,ExternalFormationBehaviorTrees[(int)formation]);
            
    }

    /// <summary>
    /// Detaches itself from the ship. If the ship led a formation, the rest of that formation
    /// switch to Seek movement, and the formation is removed with all later ids renumbered.
    /// </summary>
    void OnShipDespawned(TFEGPShip ship)
    {
        ship.OnShipDespawned -= this.OnShipDespawned;

        if (!ship.isFormationLeader)
        {
            return;
        }
        // Element 0 is the leader, so removing it leaves only followers to re-target.
        this.formationShips[ship.formationId].RemoveAt(0);

        for (int i = 0; i < this.formationShips[ship.formationId].Count; i++)
        {
            StartCoroutine(ActivateMovementCO(this.formationShips[ship.formationId][i], EnemyMovement.Seek));
        }

        // Removing the formation shifts every later index down by one, which the loop below
        // corrects.
        this.formationShips.RemoveAt(ship.formationId);

        for (int i = 0; i < this.formationShips.Count; i++)
        {
            // Rewrites each remaining leader's id to match its new index. For example, if
            // formation 1 of 0, 1 and 2 is removed, the old formation 2 becomes 1 and its leader's
            // formationId is set to 1.
            this.formationShips[i][0].formationId = i;
        }

    }

    /// <summary>
    /// Spawns an enemy projectile from the "Projectiles" pool as a child of the shooter. It copies
    /// the shooter's skin, sets the INIT state and registers the projectile with TFEGP. The prefab
    /// category is "universe_type" in lower case, with a random item when no id is given.
    /// </summary>
    public void SpawnProjectile(Universe universe, EnemyProjectile projectileType, TFEGPProjectile.FiringAnimationData firingAnimationData, string projectileID = null, 
        int orderInLayer = -10, Transform startingPositionT = null,System.Action<TFEGPShip> OnDespawned = null)
    {
        Transform projectileToSpawn;

        if (string.IsNullOrEmpty(projectileID))
        {
            projectileToSpawn =  this.prefabSettings.RandomPrefabItem($"{universe.ToString().ToLower()}_{projectileType.ToString().ToLower()}").prefab.transform;
        }
        else
        {
            projectileToSpawn = this.prefabSettings.FindPrefabItem(projectileID, $"{universe.ToString().ToLower()}_{projectileType.ToString().ToLower()}").prefab.transform;
        }

        Transform projectileObject = PoolManager.Pools[ "Projectiles" ].Spawn( projectileToSpawn );
        var projectile = projectileObject.GetComponent<TFEGPProjectile>();
        if (startingPositionT == null)
        {
            projectileObject.position = firingAnimationData.shooterT.position;
        }
        else
        {
            projectileObject.position = startingPositionT.position;
        }

        // Mines ignore the shooter's rotation and spawn with zero rotation; other projectiles face
        // the way the shooter faces.
        if (projectile.projectileType != EnemyProjectile.Mine)
        {
             projectileObject.eulerAngles =  firingAnimationData.shooterT.eulerAngles;
        }
        else
        {
            projectileObject.eulerAngles = Vector3.zero;
        }
        
        projectileObject.parent = firingAnimationData.shooterT;
        projectile.firingAnimationData = firingAnimationData;

        var shooter = firingAnimationData.shooterT.GetComponent<TFEGPObject>();
        
        if (shooter == null)
        {
            // Falls back to the nearest TFEGPObject up the hierarchy when the shooter transform is
            // a child part, such as a turret gun.
            shooter = firingAnimationData.shooterT.GetComponentInParent<TFEGPObject>();
        }
        
        projectile.SetSkin(shooter.objectSkin);
        projectile.SetState(TFEGPProjectile.ProjectileState.INIT);

        projectile.AdjustDifficulty();
        
        // Only the first MeshRenderer found in the children gets the sorting order.
        MeshRenderer meshRend = projectile.transform.GetComponentInChildren<MeshRenderer>();

        if (meshRend != null)
        {
            meshRend.sortingOrder = orderInLayer;
        }

        projectile.InitializeLayers();
        
        SRSingleton<TFEGP>.Instance.AddActiveProjectile(projectile);
        SRSingleton<TFEGP>.Instance.totalProjectilesSpawned++;
    }

    //SPAWN LASER WEAPONS
    public void SpawnBSProjectile(TFEGPObject destroyableObject, TFEGPObjectPart part)
    {
        SRSingleton<TFEGP>.Instance.DoShot();
        
        Transform projectileToSpawn = null;
        Transform originT = null;

        if (destroyableObject.GetType() == typeof(TFEGPShip))
        {
            var rocketToUse = SRSingleton<TFEGP>.Instance.BS.fireFromLeftRocketLauncher
                ? SRSingleton<TFEGP>.Instance.BS.leftRocket
                : SRSingleton<TFEGP>.Instance.BS.rightRocket;

            // The shot counts as super when shotCount is 3. Ship rockets aim at the part's word
            // position, while asteroid and capsule rockets aim at the part transform itself.
            rocketToUse.SetTarget(SRSingleton<TFEGP>.Instance.BS.fireFromLeftRocketLauncher? SRSingleton<TFEGP>.Instance.BS.leftRocketLauncherT
                : SRSingleton<TFEGP>.Instance.BS.rightRocketLauncherT, part.word.partPositionT, SRSingleton<TFEGP>.Instance.BS.shotCount == 3);
            
            rocketToUse.onCollision = part.OnProjectileCollision;
            
            // Loads a fresh rocket on the same launcher after the current one has been aimed;
            // SpawnBSRocket replaces the stored reference with it.
            SpawnBSRocket(SRSingleton<TFEGP>.Instance.BS.fireFromLeftRocketLauncher);
            SRSingleton<TFEGP>.Instance.BS.FireRocket();
        }
        else if (destroyableObject.GetType() == typeof(TFEGPAsteroid) || destroyableObject.GetType() == typeof(TFEGPCapsule))
        {
            var rocketToUse = SRSingleton<TFEGP>.Instance.BS.fireFromLeftRocketLauncher
                ? SRSingleton<TFEGP>.Instance.BS.leftRocket
                : SRSingleton<TFEGP>.Instance.BS.rightRocket;

            rocketToUse.SetTarget(SRSingleton<TFEGP>.Instance.BS.fireFromLeftRocketLauncher? SRSingleton<TFEGP>.Instance.BS.leftRocketLauncherT
                : SRSingleton<TFEGP>.Instance.BS.rightRocketLauncherT, part.transform, SRSingleton<TFEGP>.Instance.BS.shotCount == 3);
            
            rocketToUse.onCollision = part.OnProjectileCollision;
            
            SpawnBSRocket(SRSingleton<TFEGP>.Instance.BS.fireFromLeftRocketLauncher);
            SRSingleton<TFEGP>.Instance.BS.FireRocket();
        }
        else
        {
            // Sets both out values and fires the cannon, so the laser's origin must be read before
            // any later side switch.
            this.FireBSLaserPrefab( out originT, out projectileToSpawn);

            Transform projectileObject = PoolManager.Pools[ "BSProjectiles" ].Spawn( projectileToSpawn );
            
            var tfeProj = projectileObject.GetComponent<TFEGPBrainShipProjectile>();
            tfeProj.SetTarget(originT, part.transform, SRSingleton<TFEGP>.Instance.BS.shotCount == 3);

            tfeProj.onCollision = part.OnProjectileCollision;
        }
    }
    
    /// <summary>
    /// Takes a rocket from the pool, offsets it along Z by startingOffset from the chosen launcher,
    /// and tweens it back onto the launcher with OutCubic. It then stores the rocket as that side's
    /// loaded rocket.
    /// </summary>
    public void SpawnBSRocket(bool left = true)
    {
        // Looks up the item with an empty category string.
        Transform rocketPrefab = this.prefabSettings.FindPrefabItem("rocket", "").prefab.transform;
        Transform rocketObject = PoolManager.Pools["BSProjectiles"].Spawn(rocketPrefab);

        var rocket = rocketObject.GetComponent<TFEGPBrainShipProjectile>();
        
        rocket.transform.parent = left? SRSingleton<TFEGP>.Instance.BS.leftRocketLauncherT: SRSingleton<TFEGP>.Instance.BS.rightRocketLauncherT;
        rocket.transform.position = (left? SRSingleton<TFEGP>.Instance.BS.leftRocketLauncherT.position: SRSingleton<TFEGP>.Instance.BS.rightRocketLauncherT.position) + new Vector3(0,0, SRSingleton<TFEGP>.Instance.BS.startingOffset);

        rocket.transform.DOMove(left? SRSingleton<TFEGP>.Instance.BS.leftRocketLauncherT.position: SRSingleton<TFEGP>.Instance.BS.rightRocketLauncherT.position, SRSingleton<TFEGP>.Instance.BS.startingAnimationDuration).SetEase(Ease.OutCubic);

        if (left)
        {
            SRSingleton<TFEGP>.Instance.BS.leftRocket = rocket;
        }
        else
        {
            SRSingleton<TFEGP>.Instance.BS.rightRocket = rocket;
        }
    }

    void FireBSLaserPrefab(out Transform originT, out Transform projectileToSpawn)
    {
        // The third shot uses the "super_laser" prefab, matching the shotCount == 3 check used for
        // the target.
        projectileToSpawn = this.prefabSettings.FindPrefabItem( SRSingleton<TFEGP>.Instance.BS.shotCount == 3 ? "super_laser": "laser", "bs_projectiles").prefab.transform;
        originT = SRSingleton<TFEGP>.Instance.BS.fireFromLeftCannon ? SRSingleton<TFEGP>.Instance.BS.leftCannonT : SRSingleton<TFEGP>.Instance.BS.rightCannonT;

        SRSingleton<TFEGP>.Instance.BS.FireCannon();
    }

    public void SpawnAADefendLaser(Transform originT, TFEGPProjectile target)
    {
        // Spawned from the "VFX" pool rather than a projectile pool; the laser handles its own
        // shot toward the target projectile.
        Transform dLaserPrefab = this.prefabSettings.FindPrefabItem( "aadefend", "bs_projectiles").prefab.transform;
        Transform projectileObject = PoolManager.Pools[ "VFX" ].Spawn( dLaserPrefab );
        
        var tfeLaser = projectileObject.GetComponent<TFEGPBrainShipAADefendLaser>();
        tfeLaser.Shoot(originT, target);
    }
    
    public void SpawnAsteroid(bool spawnCrystal = false)
    {
        Transform creatureToSpawn = null;

        // The Droids universe uses the plain asteroid, and any other universe uses the UFO variant.
        creatureToSpawn =  this.prefabSettings.FindPrefabItem(player.Universe == Universe.Droids ? "asteroid" : "asteroidUFO", "collectables").prefab.transform;
        
        Transform creature = PoolManager.Pools[ "Collectables" ].Spawn( creatureToSpawn );
        
        // X is drawn across the full spawn width, and Y from the integer overload of Random.Range,
        // so it is 0 or 1.
        var rand = Random.Range(-halfHorizontalSizeRef, halfHorizontalSizeRef);
        creature.position =new Vector3(rand, Random.Range(0,2 ), zSpawningPoint);
        
        creature.rotation = creatureToSpawn.rotation;

        TFEGPAsteroid tfeAsteroid = creature.GetComponent<TFEGPAsteroid>();
        // Init receives the X position as a fraction of the half width, in [-1, 1].
        tfeAsteroid.Init(rand/halfHorizontalSizeRef);
        tfeAsteroid.spawnCrystal = spawnCrystal;
    }
    
    public void SpawnCrystal(Vector3 spawnPosition, bool fromAsteroid)
    {
        Transform crystalToSpawn = this.prefabSettings.FindPrefabItem( "crystal", "collectables").prefab.transform;

        Transform crystal = PoolManager.Pools[ "Collectables" ].Spawn( crystalToSpawn );
        
        var rand = Random.Range(-halfHorizontalSizeRef, halfHorizontalSizeRef);
        crystal.position = spawnPosition;
        crystal.rotation = crystalToSpawn.rotation;

        TFEGPCrystal tfeCrystal = crystal.GetComponent<TFEGPCrystal>();

        // The integer Random.Range excludes its upper bound, so the size is enum value 1 or 2.
        tfeCrystal.Init(fromAsteroid,(CrystalSize) Random.Range(1, 3));
    }

    /// <summary>
    /// Shows floating text at height 5 above the XZ position and drives its motion and fade through
    /// the prefab's PlayMaker FSM. It is despawned after one second.
    /// </summary>
    public void SpawnGPText(string text, Color color, Vector3 position, float directionAngle = 90, float strength = 0.5f,float scale = 1)
    {
        Transform gpTextPrefab = this.prefabSettings.FindPrefabItem( "gp_text", "collectables").prefab.transform;
        Transform gpTextT = PoolManager.Pools[ "Collectables" ].Spawn( gpTextPrefab );
        gpTextT.position = new Vector3(position.x, 5, position.z);

        gpTextT.rotation = gpTextPrefab.rotation;
        
        gpTextT.localScale = Vector3.one * scale;
        
        var fsm = gpTextT.GetComponent<PlayMakerFSM>();

        // The FSM's target is offset by strength along directionAngle in the XZ plane. With the
        // defaults of 90 degrees and 0.5, x stays the same and z grows by 0.5.
        fsm.FsmVariables.GetFsmFloat("xPos").Value = position.x + Mathf.Cos(directionAngle * Mathf.Deg2Rad) * strength;
        fsm.FsmVariables.GetFsmFloat("zPos").Value = position.z + Mathf.Sin(directionAngle * Mathf.Deg2Rad) * strength;
        fsm.FsmVariables.GetFsmString("textString").Value = text;
        fsm.FsmVariables.GetFsmColor("textColor").Value = color;
        // The target colour keeps the RGB values with alpha 0.
        fsm.FsmVariables.GetFsmColor("textTargetColor").Value = new Color(color.r,color.g,color.b, 0);
        
        fsm.SendEvent("INIT");
        
        // The coroutine runs on this manager, not on the text, so the one-second despawn still
        // happens if the text object is disabled first.
        StartCoroutine(DespawnGPText(gpTextT, 1));
    }

    IEnumerator DespawnGPText(Transform gpTextT, float time)
    {
        yield return new WaitForSeconds(time);
        // Must return the text to the same "Collectables" pool it was spawned from.
        PoolManager.Pools[ "Collectables" ].Despawn( gpTextT );
    }
    
    public void SpawnCapsule()
    {
        Transform creatureToSpawn = this.prefabSettings.FindPrefabItem( "capsule", "collectables").prefab.transform;

        Transform creature = PoolManager.Pools[ "Collectables" ].Spawn( creatureToSpawn );
        
        // X is kept at least 6 units from the centre, drawn from either [-h, -6] or [6, h] with
        // equal chance.
        var rand = Random.value < 0.5f ? Random.Range(-halfHorizontalSizeRef, -6f): Random.Range(6, halfHorizontalSizeRef);
        creature.position =new Vector3(rand, 2, zSpawningPoint);
        creature.rotation = creatureToSpawn.rotation;

        TFEGPCapsule tfeCapsule = creature.GetComponent<TFEGPCapsule>();
        tfeCapsule.Init();
        
        // Only this parameterless overload adds the capsule to activeCapsules.
        SRSingleton<TFEGP>.Instance.activeCapsules.Add(tfeCapsule);
    }
    
    /// <summary>
    /// Same placement as the parameterless overload, but passes the requested capsule type to Init
    /// and does not add the capsule to activeCapsules.
    /// </summary>
    public void SpawnCapsule(TFEGPCapsule.CapsuleType capsuleType)
    {
        Transform creatureToSpawn = this.prefabSettings.FindPrefabItem( "capsule", "collectables").prefab.transform;

        Transform creature = PoolManager.Pools[ "Collectables" ].Spawn( creatureToSpawn );
        
        var rand = Random.value < 0.5f ? Random.Range(-halfHorizontalSizeRef, -6f): Random.Range(6, halfHorizontalSizeRef);
        creature.position =new Vector3(rand, 2, zSpawningPoint);
        creature.rotation = creatureToSpawn.rotation;

        TFEGPCapsule tfeCapsule = creature.GetComponent<TFEGPCapsule>();
        tfeCapsule.Init(capsuleType);
    }

    /// <summary>
    /// Returns the spawned line so the caller can hold on to it.
    /// </summary>
    public Transform SpawnTargetLine(Transform targetWord)
    {
        Transform targetLinePrefab = this.prefabSettings.FindPrefabItem( "target_line", "bs_projectiles").prefab.transform;
        
        Transform targetLineObject = PoolManager.Pools["TargetLines"].Spawn(targetLinePrefab);

        var tfeTgtLine = targetLineObject.GetComponent<TFEGPTargetLine>();
        
        tfeTgtLine.SetTargetLine(targetWord);

        return targetLineObject;
    }

    public void SpawnTargetMark(TFEGPShip ship)
    {
        var targetMarkPrefab = this.prefabSettings.FindPrefabItem( "targetMark", "collectables").prefab.transform;
        
        Transform targetMarkObject = PoolManager.Pools["TargetMarks"].Spawn(targetMarkPrefab);

        var tfeTgtMark = targetMarkObject.GetComponent<TFEGPTargetMark>();
        
        tfeTgtMark.SetIn(ship);
    }
    
    /// <summary>
    /// White lines mark the spawn Z and the current horizontal bounds. Yellow lines at Z -20
    /// compare height 0 with yOffset, and the green line marks the movement start Z.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawLine(new Vector3(-30, 0, zSpawningPoint), new Vector3(30, 0, zSpawningPoint));

        Gizmos.DrawLine(new Vector3(halfHorizontalSizeRef, 0, 10), new Vector3(halfHorizontalSizeRef, 0, -10));
        Gizmos.DrawLine(new Vector3(-halfHorizontalSizeRef, 0, 10), new Vector3(-halfHorizontalSizeRef, 0, -10));

        Gizmos.color = new Color(1, 1, 0, 0.25f);
        
        Gizmos.DrawLine(new Vector3(-30, yOffset, -20), new Vector3(30, yOffset, -20));
        Gizmos.DrawLine(new Vector3(-30, 0, -20), new Vector3(30, 0, -20));
        
        Gizmos.color = Color.green;
        
        Gizmos.DrawLine(new Vector3(-30, 0, zMovementStartingPoint), new Vector3(30, 0, zMovementStartingPoint));
    }
}
