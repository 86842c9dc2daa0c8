using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelraNo;
using WelraNo.Settings;

using UnityEngine;
using UnityEngine.Events;

using SRF;

/// <summary>
/// Builds a timed list of spawn items for the current mission, then walks through it in a
/// coroutine, spawning each item through TFEGPSpawningManager. The mission clock is advanced in
/// Update, scaled by the difficulty setting. When every item has spawned and the field is clear,
/// the mission ends and a medal is set.
/// </summary>
public class TFEGPWaveManager : SRF.Components.SRSingleton<TFEGPWaveManager>
{
    /// <summary>
    /// One scheduled spawn. timeToWait is the clock delay after this item spawns before the next
    /// item may spawn, so the list order is the spawn order.
    /// </summary>
    [System.Serializable]
    public class SpawnItem
    {
        public bool isAsteroid;
        public bool isCapsule;
        
        /// <summary>
        /// Nothing in this class writes this field except the copying constructor.
        /// </summary>
        public float currentTime;
        [HideInInspector]
        public float timeToWait;
        
        public TFE.EnemyType enemyType;
        public TFE.EnemySubType subType;
        public string shipId;
        
        public bool isBlackShip;
        public TFE.EnemyMovement movementType;
        
        public List<TFE.EnemyTurretType> turretTypes;
        
        public bool containsCrystal;
        public bool initializeLayersManually;
        public bool addToTimeRestrainedList;
        [HideInInspector]
        public bool isBoss;
        
        [HideInInspector]
        public Color colorState = Color.white;
        
        public float bossVal = 1;

        /// <summary>
        /// Sets the color to green when active and white otherwise.
        /// </summary>
        public void SetActiveColor(bool active)
        {
            colorState = active ? Color.green : Color.white;   
        }

        public SpawnItem() {}
        /// <summary>
        /// AddBlackShips uses this to copy an item field by field. isCapsule and bossVal are not
        /// parameters, so a copy keeps their defaults of false and 1.
        /// </summary>
        public SpawnItem(Color colorState, bool isAsteroid, float currentTime, float timeToWait, TFE.EnemyType enemyType, 
            TFE.EnemySubType subType, string shipId, bool isBlackShip, TFE.EnemyMovement movementType, List<TFE.EnemyTurretType> turretTypes, 
            bool containsCrystal, bool initializeLayersManually, bool addToTimeRestrainedList, bool isBoss)
        {
            this.colorState = colorState;
            this.isAsteroid = isAsteroid;
            this.currentTime = currentTime;
            this.timeToWait = timeToWait;
            this.enemyType = enemyType;
            this.subType = subType;
            this.shipId = shipId;
            this.isBlackShip = isBlackShip;
            this.movementType = movementType;
            this.turretTypes = turretTypes;
            this.containsCrystal = containsCrystal;
            this.initializeLayersManually = initializeLayersManually;
            this.addToTimeRestrainedList = addToTimeRestrainedList;
            this.isBoss = isBoss;
        }
    }
    
    /// <summary>
    /// Start sets this to true whatever the inspector value was, so Initialize goes on to
    /// StartMission after Start has run.
    /// </summary>
    public bool startAutomatically;

    /// <summary>
    /// Indexed by mission number minus one, in both Start and StartMission.
    /// </summary>
    public List<TFEGPMission> missions;

    [ReadOnly]
    public TFEGPMission mission;
    
    [ReadOnly]
    public float currentTime;
    [ReadOnly]
    public float nextSpawnTime;
    [ReadOnly]
    public float lastSpawnTime;

    [ReadOnly]
    public float difficultyMultiplier;
    [ReadOnly]
    public float timeMultiplier;
    
    [ReadOnly]
    int numberOfAsteroids;
    [ReadOnly]
    int numberOfCapsules;
    [ReadOnly]
    int numberOfBlackShips;
    [ReadOnly]
    int crystalsToSpawn;

    /// <summary>
    /// Set by StartMission only for levels above zero. Update and the coroutine's first wait both
    /// depend on it.
    /// </summary>
    public bool started;
    
    /// <summary>
    /// Set by MissionCompleted, which freezes the clock in Update.
    /// </summary>
    public bool completed;
    
    /// <summary>
    /// The clock stops while this is true. The boss stage sets it and then waits until Pause(false)
    /// is called.
    /// </summary>
    public bool paused;

    public List<SpawnItem> spawnItems;
    /// <summary>
    /// Once this is true, Update stops the clock for Boss and Counter missions. Timer missions keep
    /// the clock running so the countdown can still finish.
    /// </summary>
    public bool spawnedAllItems;

    public UnityEvent OnBossStage;

    /// <summary>
    /// Counts target ships spawned in a Counter mission. When it reaches
    /// numberOfTargetsToSpawnBosses, the boss stage starts.
    /// </summary>
    public int targetShipsSpawned;
    public int targetShipsDestroyed;
    
    public bool reachedTimer;
    
    [ReadOnly]
    bool bossSpawned;

    public GameObject testUIGO;

    /// <summary>
    /// Chooses the mission and its music and background from the player's mission number. It also
    /// resets the TFEGP completion flag and the gameplay mission state.
    /// </summary>
    void Start()
    {         
        testUIGO.SetActive(false);
        startAutomatically = true;
        
        SRF.Components.SRSingleton<TFEGP>.Instance.missionCompleted = false;

        if (startAutomatically)
        {
            // The index is clamped to 0..23. Mission 1 gives index 0, mission 0 also gives 0, and
            // mission 30 gives 23. The list must therefore be long enough for the clamped index.
            mission = missions[Mathf.Clamp(TFE.player.Mission - 1, 0, 23)];
            
            SM.StopAllMusic();
            
            // Level 0 or below is the tutorial level in StartMission, so it gets a fixed track
            // instead of the mission's music.
            if (TFE.gamePlay.level <= 0)
            {
                SM.PlayMusic("GAME", "GAME_2", true);
            }
            else
            {
                SM.PlayMusic("GAME", mission.gameMusicId, true);
            }
            
            SRF.Components.SRSingleton<TFEGPBackground>.Instance.SetBackground(mission.currentBackgroundTex, mission.nextBackgroundTex, mission.nextBackgroundAmount);
        }

        TFE.gamePlay.mission = TFE.GamePlay.Mission.Undefined;
    }

    /// <summary>
    /// Starts the player's current mission. Unlike Start, StartMission does not clamp the number,
    /// so it must lie between 1 and missions.Count.
    /// </summary>
    public void Initialize()
    {
        if (!startAutomatically)
        {
            return;
        }
        
        StartMission(TFE.player.Mission);
    }

    /// <summary>
    /// Rebuilds spawnItems from scratch for the current mission type. Every branch adds the extra
    /// items (black ships, asteroids, capsules) first and assigns crystals last, so crystals can
    /// land on any item except capsules.
    /// </summary>
    void SetSpawnItems()
    {
        difficultyMultiplier = 1;

        switch (TFE.gamePlay.difficulty)
        {
            case TFE.Difficulty.Easy:
                difficultyMultiplier = Settings<TFESettings>.instance.easy.spawnTimeMultiplier;
                break;
            case TFE.Difficulty.Medium:
                difficultyMultiplier = Settings<TFESettings>.instance.medium.spawnTimeMultiplier;
                break;
            case TFE.Difficulty.Hard:
                difficultyMultiplier = Settings<TFESettings>.instance.hard.spawnTimeMultiplier;
                break;
        }

        timeMultiplier = 1;

        // The old list is discarded. The coroutine reads this new list, so this method must run
        // before SpawnItemsCO starts.
        spawnItems = new List<SpawnItem>();

        switch (mission.missionType)
        {
            case TFEGPMission.MissionType.Boss:
                for (int i = 0; i < mission.waves.Count; i++)
                {
                    // Counts how many of each ship type of this wave have been drawn so far, one
                    // slot for each entry in the ship list.
                    List<int> shipPerWave = new List<int>();
                    int totalAmount = 0;
            
                    for (int j = 0; j < mission.waves[i].ships.Count; j++)
                    {
                        shipPerWave.Add(0);
                        totalAmount += mission.waves[i].ships[j].amount;
                    }

                    // Each draw rerolls until it lands on a ship whose amount is not used up, so
                    // each ship type appears amount times in random order. The last item
                    // of the wave adds the wave's clearingTime to its wait.
                    for (int j = 0; j < totalAmount; j++)
                    {
                        int index = 0;
                        do
                        {
                            index = UnityEngine.Random.Range(0, mission.waves[i].ships.Count);
                        } while (shipPerWave[index] >= mission.waves[i].ships[index].amount);
                        shipPerWave[index]++;
                
                        // Only the wave's last item gets the clearing time added. With
                        // timeBetweenShips 2 and clearingTime 5, every item waits 2 and the last
                        // waits 7.
                        spawnItems.Add(CreateSpawnItem(mission.waves[i], mission.waves[i].ships[index], j == totalAmount - 1 ? mission.waves[i].clearingTime : 0));
                    }
                }
        
                // These run before the boss wave is appended. Their insert index never reaches the
                // end of the list, so the extras land among wave items and every boss item stays
                // after them.
                AddBlackShips();
                AddAsteroids();
                AddCapsules();
        
                for (int i = 0; i < mission.bossWave.Count; i++)
                {
                    // Each boss wave entry uses only its first ship, repeated amount times, with
                    // isBoss set. Each of these items waits that entry's timeBetweenShips.
                    for (int j = 0; j < mission.bossWave[i].ships[0].amount; j++)
                    {
                        spawnItems.Add(CreateSpawnItem(mission.bossWave[i], mission.bossWave[i].ships[0], 0, true));
                    }
                }
        
                AssignCrystals(); 
                break;
            case TFEGPMission.MissionType.Counter:
                // Both counters start from zero for a new Counter mission. The coroutine compares
                // targetShipsSpawned against the boss threshold.
                targetShipsDestroyed = 0;
                targetShipsSpawned = 0;

                int bossShipsSpawned = 0;
                
                for (int i = 0; i < mission.numberOfMissionTargets; i++)
                {
                    float timeBetweenTargetShips = UnityEngine.Random.Range(mission.timeBetweenTargetShipsMin, mission.timeBetweenTargetShipsMax);
                    // The integer overload of Random.Range excludes the maximum, so the + 1 makes
                    // shipsBetweenTargetShipsMin..Max inclusive.
                    int shipsBetweenTargetShips = UnityEngine.Random.Range(mission.shipsBetweenTargetShipsMin, mission.shipsBetweenTargetShipsMax + 1);
                    float accumulatedTime = 0;

                    for (int j = 0; j < shipsBetweenTargetShips; j++)
                    {
                        SpawnItem item = CreateRandomItemUsingListChances();
                        accumulatedTime += item.timeToWait;
                        
                        spawnItems.Add(item);
                        
                        // After the planned count, more filler ships are added one at a time until
                        // their summed waits reach the drawn interval. Example: 3 fillers of wait
                        // 2 total 6, which is under 8, so a fourth is added; the total is then 8
                        // and the loop stops.
                        if (j == shipsBetweenTargetShips - 1 && accumulatedTime < timeBetweenTargetShips)
                        {
                            j--;
                        }
                    }
                    
                    // Both branches add the same target item, flagged isBoss, with a random wait
                    // between timeBetweenShipsMin and timeBetweenShipsMax. Only the first branch
                    // also counts it in bossShipsSpawned.
                    if (mission.numberOfTargetsToSpawnBosses <= i)
                    {
                        SpawnItem item = CreateSpawnItem(mission.targetShip, 0, true);
                        item.timeToWait = UnityEngine.Random.Range(mission.timeBetweenShipsMin, mission.timeBetweenShipsMax);
                        spawnItems.Add(item);
                        bossShipsSpawned++;
                    }
                    else
                    {
                        SpawnItem item = CreateSpawnItem(mission.targetShip, 0, true);
                        item.timeToWait = UnityEngine.Random.Range(mission.timeBetweenShipsMin, mission.timeBetweenShipsMax);
                        spawnItems.Add(item);
                    }
                }
                
                AddBlackShips();
                AddAsteroids();
                AddCapsules();
                
                AssignCrystals();  
                break;
            case TFEGPMission.MissionType.Timer:
                reachedTimer = false;
                
                float totalWaitTime = 0;
                // A do-while loop, so at least one filler is added. Fillers are drawn until their
                // summed waits reach allShipsSpawnDuration.
                do
                {
                    SpawnItem item = CreateRandomItemUsingListChances();
                    totalWaitTime += item.timeToWait;
                        
                    spawnItems.Add(item);
                } while (totalWaitTime < mission.allShipsSpawnDuration);
                
                AddBlackShips();
                AddAsteroids();
                AddCapsules();

                // Targets are added after the extras, so none of them can be chosen as a black
                // ship. They are placed at the front with zero wait, so they spawn one after
                // another as soon as the clock reaches the first spawn time. They are put on the
                // time-restrained list, which Update processes when the timer runs out.
                for (int i = 0; i < mission.numberOfMissionTargets; i++)
                {
                    SpawnItem item = CreateSpawnItem(mission.targetShip, 0, true);
                    item.timeToWait = 0;
                    item.addToTimeRestrainedList = true;
                    item.initializeLayersManually = true;
                    spawnItems.Insert(0, item);
                }
                
                AssignCrystals(); 
                break;
        }
    }

    /// <summary>
    /// Builds an item from a wave entry. The wait is the wave's timeBetweenShips plus any extra
    /// time. Crystal and black-ship flags start false; AssignCrystals and AddBlackShips set them
    /// later.
    /// </summary>
    SpawnItem CreateSpawnItem(TFEGPMission.TFEWaveSpawn spawn, TFEGPMission.TFEWaveSpawnShip ship, float additionalTime = 0, bool isBoss = false)
    {
        return new SpawnItem()
        {
            enemyType = ship.shipType,
            subType = ship.subType,
            shipId = ship.id,
            isBlackShip = false,
            movementType = ship.movement,
            turretTypes = ship.turrets,
            containsCrystal = false,
            initializeLayersManually = ship.initializeLayersManually,
            addToTimeRestrainedList = ship.addToTimeRestrainedList,
            timeToWait = spawn.timeBetweenShips + additionalTime,
            isBoss = isBoss
        };
    }

    /// <summary>
    /// The wait is left at its default of zero. Callers set timeToWait themselves after this
    /// returns.
    /// </summary>
    SpawnItem CreateSpawnItem(TFEGPMission.TFEChanceSpawn spawn, float additionalTime = 0, bool isBoss = false)
    {
        return new SpawnItem()
        {
            enemyType = spawn.ship.shipType,
            subType = spawn.ship.subType,
            shipId = spawn.ship.id,
            isBlackShip = false,
            movementType = spawn.ship.movement,
            turretTypes = spawn.ship.turrets,
            containsCrystal = false,
            initializeLayersManually = spawn.ship.initializeLayersManually,
            addToTimeRestrainedList = spawn.ship.addToTimeRestrainedList,
            isBoss = isBoss
        };
    }

    /// <summary>
    /// Draws one filler ship from mission.shipsToSpawn with a random wait between
    /// timeBetweenShipsMin and timeBetweenShipsMax. If the list is empty, it returns null.
    /// </summary>
    SpawnItem CreateRandomItemUsingListChances()
    {
        SpawnItem spawnItem = null;
        
        float chance = UnityEngine.Random.value;
        
        // Picks an entry by cumulative chance against a value in [0,1]. If the chances add up to
        // less than the value drawn, the last entry is taken.
        float chancesSum = 0;
        for (int i = 0; i < mission.shipsToSpawn.Count; i++)
        {
            // Example: chances 0.5, 0.3 and 0.2 with a draw of 0.65. The test 0.65 < 0.5 fails,
            // the sum becomes 0.5, and 0.65 < 0.8 then picks the second entry.
            if (chance < (mission.shipsToSpawn[i].chanceToBeSpawned + chancesSum) || i == mission.shipsToSpawn.Count - 1)
            {
                spawnItem = CreateSpawnItem(mission.shipsToSpawn[i]);
                spawnItem.timeToWait = UnityEngine.Random.Range(mission.timeBetweenShipsMin, mission.timeBetweenShipsMax);
                return spawnItem;
            }

            chancesSum += mission.shipsToSpawn[i].chanceToBeSpawned;
        }

        return spawnItem;
    }

    void AddAsteroids()
    {
        // The + 1 makes the integer range include asteroidsToSapwnMax.
        numberOfAsteroids = UnityEngine.Random.Range(mission.asteroidsToSapwnMin, mission.asteroidsToSapwnMax + 1);

        int randomIndex = 0;

        for (int i = 0; i < numberOfAsteroids; i++)
        {
            // The index lies in 0..Count-1, so an asteroid is inserted before an existing item and
            // never appended after the last one.
            randomIndex = UnityEngine.Random.Range(0, spawnItems.Count);
            
            SpawnItem asteroidItem = new SpawnItem();
            asteroidItem.isAsteroid = true;
            
            spawnItems.Insert(randomIndex, asteroidItem);

            // The asteroid takes part of the displaced item's wait, so spawns after that item keep
            // their clock times. Example: A waits 3, B waits 4, and the asteroid draws 1.5. A
            // spawns at 0, the asteroid at 3, B at 4.5, and the item after B still at 7.
            if (randomIndex < spawnItems.Count - 1)
            {
                spawnItems[randomIndex].timeToWait = UnityEngine.Random.Range(0, Mathf.Min(spawnItems[randomIndex + 1].timeToWait, 10));
                spawnItems[randomIndex + 1].timeToWait -= spawnItems[randomIndex].timeToWait;
            }
            else
            {
                // Reached only when the list was empty before the insert. The item is then the
                // only one, and it gets a fixed wait of 1.
                spawnItems[randomIndex].timeToWait = 1;
            }
        }
    }
    
    void AddCapsules()
    {
        // The + 1 makes capsulesToSapwnMax inclusive. Capsules use the same insert-and-split
        // scheme as asteroids.
        numberOfCapsules = UnityEngine.Random.Range(mission.capsulesToSapwnMin, mission.capsulesToSapwnMax + 1);

        int randomIndex = 0;

        for (int i = 0; i < numberOfCapsules; i++)
        {
            randomIndex = UnityEngine.Random.Range(0, spawnItems.Count);

            SpawnItem capsuleItem = new SpawnItem();
            capsuleItem.isCapsule = true;

            spawnItems.Insert(randomIndex, capsuleItem);

            // The capsule takes at most the displaced item's wait, capped at 10, and that item's
            // wait is reduced by the same amount. The total schedule length therefore stays the
            // same.
            if (randomIndex < spawnItems.Count - 1)
            {
                spawnItems[randomIndex].timeToWait = UnityEngine.Random.Range(0, Mathf.Min(spawnItems[randomIndex + 1].timeToWait, 10));
                spawnItems[randomIndex + 1].timeToWait -= spawnItems[randomIndex].timeToWait;
            }
            else
            {
                spawnItems[randomIndex].timeToWait = 1;
            }
        }
    }

    /// <summary>
    /// Marks random existing items as black ships and inserts a copy of each at another random
    /// position. Unlike asteroids, the copy keeps the original's full wait, which lengthens the
    /// schedule.
    /// </summary>
    void AddBlackShips()
    {
        numberOfBlackShips = NumberOfBlackShips();

        int randomIndex = 0;

        for (int i = 0; i < numberOfBlackShips; i++)
        {
            // The insert position is drawn before the item is picked, so it is independent of
            // where the picked item sits.
            randomIndex = UnityEngine.Random.Range(0, spawnItems.Count);
            
            SpawnItem blackShipItem = null;
            do
            {
                blackShipItem = spawnItems[UnityEngine.Random.Range(0, spawnItems.Count)];
            }while(blackShipItem.isBlackShip);
            
            // The flag is set before the copy is made, so the copy is black too. The do-while loop
            // above therefore skips both originals and copies on later picks.
            blackShipItem.isBlackShip = true;

            SpawnItem pilotItem = new SpawnItem(blackShipItem.colorState, blackShipItem.isAsteroid, blackShipItem.currentTime, blackShipItem.timeToWait, 
                blackShipItem.enemyType, blackShipItem.subType, blackShipItem.shipId, blackShipItem.isBlackShip, blackShipItem.movementType, blackShipItem.turretTypes, 
                blackShipItem.containsCrystal, blackShipItem.initializeLayersManually, blackShipItem.addToTimeRestrainedList, blackShipItem.isBoss);
            
            spawnItems.Insert(randomIndex, pilotItem);
        }
    }

    /// <summary>
    /// Maps the level to a count. Levels 2 and below give 1, 3 to 5 give 2, 6 and 7 give 3, 8 and 9
    /// give 4, and higher levels give 5. Example: level 6 gives 3.
    /// </summary>
    int NumberOfBlackShips()
    {
        if (TFE.gamePlay.level <= 2)
        {
            return 1;
        }

        if (TFE.gamePlay.level <= 5)
        {
            return 2;
        }
        
        if (TFE.gamePlay.level <= 7)
        {
            return 3;
        }
        
        if (TFE.gamePlay.level <= 9)
        {
            return 4;
        }

        return 5;
    }
    
    void AssignCrystals()
    {
        // A first play draws crystalsToSpawnMin..crystalsToSpawnMax inclusive. A replay draws 0 up
        // to (max + 1) / 2 exclusive. Example: with max 5, a first play gives min..5 and a replay
        // gives 0..2.
        crystalsToSpawn = UnityEngine.Random.Range(TFE.gamePlay.levelPlayed ? 0 : mission.crystalsToSpawnMin, 
            TFE.gamePlay.levelPlayed ? (mission.crystalsToSpawnMax + 1) /2 : mission.crystalsToSpawnMax + 1);
        
        int randomIndex = 0;
        int assignedCrystals = 0;
        while(assignedCrystals < crystalsToSpawn)
        {
            randomIndex = UnityEngine.Random.Range(0, spawnItems.Count);

            // Capsules and items that already hold a crystal are skipped, and the loop draws
            // again. Each crystal therefore lands on a different item.
            if (spawnItems[randomIndex].containsCrystal || spawnItems[randomIndex].isCapsule)
            {
                continue;
            }

            spawnItems[randomIndex].containsCrystal = true;
            assignedCrystals++;
        }
    }
    
    /// <summary>
    /// Receives the remaining target count each time it changes.
    /// </summary>
    public System.Action<int> onShipsLeftUpdated;
    /// <summary>
    /// Remaining targets shown to the player. It is set per mission type in SpawnItemsCO and
    /// Update, and it drops in TargetShipDestroyed.
    /// </summary>
    int shipsLeft;
    /// <summary>
    /// Passed to SpawnShip as the destroyed callback for target and boss ships. In Counter
    /// missions, a target lost without the player destroying it fails the mission. For every
    /// mission type, the remaining count drops and the HIT state is shown.
    /// </summary>
    void TargetShipDestroyed(TFEGPShip ship)
    {
        if (mission.missionType == TFEGPMission.MissionType.Counter)
        {
            if (ship.destroyedByPlayer)
            {
                targetShipsDestroyed++;

                if (Settings<ForieroSettings>.instance.debug)
                {
                    Debug.Log("#MissionState# Target ship destroyed!");
                }
            }
            else
            {
                SRF.Components.SRSingleton<TFEGP>.Instance.MissionFailed();   
            }
        }

        shipsLeft--;
        onShipsLeftUpdated?.Invoke(shipsLeft);
        
        SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMainState(TFEGPUIMission.MainState.HIT);
        SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionState(TFEGPUIMission.MissionState.HIT);
    }

    /// <summary>
    /// Boss and Timer missions always count as successful. A Counter mission needs at least
    /// numberOfMissionTargets player kills.
    /// </summary>
    bool WasMissionCompletedSuccessfully()
    {
        switch (mission.missionType)
        {
            case TFEGPMission.MissionType.Boss:
                return true;
            case TFEGPMission.MissionType.Counter:
                return targetShipsDestroyed >= mission.numberOfMissionTargets;
            case TFEGPMission.MissionType.Timer:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Resets this run's counters. Levels of zero or below only set up the tutorial: started stays
    /// false and no coroutine starts, so Update does nothing.
    /// </summary>
    public void StartMission(int level)
    {
        TFE.gamePlay.data.bullets = 0;
        TFE.gamePlay.data.rockets = 0;
        TFE.gamePlay.data.mines = 0;
        TFE.gamePlay.data.ships = 0;
        SRF.Components.SRSingleton<TFEGP>.Instance.totalShipsDestroyed = 0;
        SRF.Components.SRSingleton<TFEGP>.Instance.totalProjectilesDestroyed = 0;
        SRF.Components.SRSingleton<TFEGP>.Instance.totalShipsSpawned = 0;
        SRF.Components.SRSingleton<TFEGP>.Instance.totalProjectilesSpawned = 0;
        
        if (level <= 0)
        { 
            TFE.gamePlay.level = level;          
            
            started = false;
            nextSpawnTime = 1;

            SRF.Components.SRSingleton<TFEGPUI>.Instance.uiTV.SetTVState(TFEGPUITV.TVState.TUTORIAL);

            startTime = Time.time;
            
            return;
        }
        
        // Not clamped, so level must be between 1 and missions.Count.
        mission = missions[level - 1];
       
        SetSpawnItems();
        
        TFE.gamePlay.level = level;
        
        // Set before StartCoroutine so that the coroutine's first wait on started is already
        // satisfied.
        started = true;
        
        spawnItemsCO = StartCoroutine(SpawnItemsCO());

        // The listener switches to the mission's boss music when the coroutine fires the boss
        // stage. It is added on every StartMission call.
        OnBossStage.AddListener(() =>
        {
            if (Settings<ForieroSettings>.instance.debug)
            {
                Debug.Log("#MissionState# BOSS STAGE");
            }
            
            SM.PlayMusic("GAME", mission.bossMusicId, true);
        });
    
        // The first item spawns once the scaled clock reaches 1.
        nextSpawnTime = 1;

        SRF.Components.SRSingleton<TFEGPUI>.Instance.uiTV.SetTVState(TFEGPUITV.TVState.MISSION_START, TFE.gamePlay.level);

        startTime = Time.time;
    }

    /// <summary>
    /// Sets only this manager's pause. The TFEGP pause is a separate flag that Update also checks.
    /// </summary>
    public void Pause(bool val)
    {
        paused = val;
    }

    /// <summary>
    /// Advances the scaled clock while a mission runs. For Timer missions it also counts down and
    /// releases the held target ships when time runs out.
    /// </summary>
    void Update()
    {
        if (!started)
        {
            return;
        }

        if (completed)
        {
            return;
        }
        
        if (SRF.Components.SRSingleton<TFEGP>.Instance.paused)
        {
            return;
        }
        
        if (paused)
        {
            return;
        }

        // After the last spawn, Boss and Counter missions no longer need the clock. Timer missions
        // keep counting until the timer is reached.
        if (spawnedAllItems && mission.missionType != TFEGPMission.MissionType.Timer)
        {
            return;
        }
        
        currentTime += Time.deltaTime * difficultyMultiplier * timeMultiplier;

        if (mission.missionType == TFEGPMission.MissionType.Timer && !reachedTimer)
        {
            // Reports whole seconds left, truncated and never below zero. Example: timerValue 60
            // and clock 45.7 give 14.
            onTimeLeftUpdated?.Invoke((int)Mathf.Max(mission.timerValue - currentTime, 0));
            
            if (currentTime >= mission.timerValue)
            {
                // Marks each held ship and then initializes them. These are the targets that
                // SetSpawnItems put at the front of a Timer mission with addToTimeRestrainedList
                // set.
                for (int i = 0; i < SRF.Components.SRSingleton<TFEGP>.Instance.timeRestrainedShips.Count; i++)
                {
                    SRF.Components.SRSingleton<TFEGP>.Instance.timeRestrainedShips[i].SetTargetMark();    
                }

                SRF.Components.SRSingleton<TFEGP>.Instance.InitializeTimeRestrainedShips();
                
                // Setting this prevents the release from running again, although the clock keeps
                // advancing.
                reachedTimer = true;
                
                if (Settings<ForieroSettings>.instance.debug)
                {
                    Debug.Log("#MissionState# Activating blocked ships");
                }
                
                shipsLeft = mission.numberOfMissionTargets;
                onShipsLeftUpdated?.Invoke(shipsLeft);
                
                SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionState(TFEGPUIMission.MissionState.SHOW_SHIP);
                SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionTextState(TFEGPUIMission.MissionTextState.SET_SHIPS_LEFT);
            }
        }
    }
    
    public Action<int> onTimeLeftUpdated;

    /// <summary>
    /// Kept so that CallMissionCompleted and OnPlayerDies can stop the spawning coroutine.
    /// </summary>
    Coroutine spawnItemsCO;
    /// <summary>
    /// Index of the most recently spawned item.
    /// </summary>
    int currentItemId;
    /// <summary>
    /// Used only to report the mission duration in the debug log.
    /// </summary>
    float startTime;
    
    /// <summary>
    /// Spawns the items in list order, each one when the clock reaches nextSpawnTime. On reaching
    /// the boss stage it pauses, and when the list is done it waits for an empty field before
    /// completing the mission.
    /// </summary>
    IEnumerator SpawnItemsCO()
    {
        yield return new WaitUntil(() => { return started; });

        // The allowed rocket and mine IDs are converted to strings once and passed to every
        // SpawnShip call.
        var rocketIDsAllowed = new string[mission.rocketIDsAllowed.Length];
        for (int i = 0; i < mission.rocketIDsAllowed.Length; i++)
        {
            rocketIDsAllowed[i] = mission.rocketIDsAllowed[i].ToString();
        }
        
        var mineIDsAllowed = new string[mission.mineIDsAllowed.Length];
        for (int i = 0; i < mission.mineIDsAllowed.Length; i++)
        {
            mineIDsAllowed[i] = mission.mineIDsAllowed[i].ToString();
        }

        switch (mission.missionType)
        {
            case TFEGPMission.MissionType.Boss:
                // A Boss mission counts every isBoss item as a target. Timer missions get their
                // count later, in Update when the timer runs out.
                shipsLeft = spawnItems.Where(spawnItem => spawnItem.isBoss).ToList().Count;
                onShipsLeftUpdated?.Invoke(shipsLeft);
                break;
            case TFEGPMission.MissionType.Counter:
                shipsLeft = mission.numberOfTargetsToSpawnBosses;
                onShipsLeftUpdated?.Invoke(shipsLeft);
                break;
        }
        
        for (int i = 0; i < spawnItems.Count; i++)
        {
            // The first item waits for the clock. Later items also spawn early when no ships or
            // projectiles are active. An early spawn does not move nextSpawnTime back, so the
            // schedule stays tied to clock times.
            yield return new WaitUntil(() => { 
                return i == 0 ? currentTime >= nextSpawnTime : currentTime >= nextSpawnTime || (SRF.Components.SRSingleton<TFEGP>.Instance.activeShips.Count == 0 && SRF.Components.SRSingleton<TFEGP>.Instance.activeProjectiles.Count == 0);  
            });

            // Shows the mission UI on the first spawn: a timer for Timer missions, a boss count
            // for Boss missions and a ship count for Counter missions.
            if (i == 0)
            {
                SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMainState(TFEGPUIMission.MainState.SHOW);
                SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionState(mission.missionType == TFEGPMission.MissionType.Timer ? TFEGPUIMission.MissionState.SHOW_TIMER : TFEGPUIMission.MissionState.SHOW_SHIP);
                SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionTextState(mission.missionType == TFEGPMission.MissionType.Timer ? TFEGPUIMission.MissionTextState.SET_TIME_LEFT : (mission.missionType == TFEGPMission.MissionType.Boss ? TFEGPUIMission.MissionTextState.SET_BOSSES_LEFT : TFEGPUIMission.MissionTextState.SET_SHIPS_LEFT));
            }

            if (spawnItems[i].isAsteroid)
            {
                SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnAsteroid(spawnItems[i].containsCrystal);
            }
            else if (spawnItems[i].isCapsule)
            {
                SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnCapsule();
            }
            else if(mission.missionType == TFEGPMission.MissionType.Counter && spawnItems[i].subType == mission.targetShip.ship.subType && spawnItems[i].shipId == mission.targetShip.ship.id)
            {
                // When the spawned-target count first reaches the threshold, the clock is paused
                // and the boss stage waits for an empty field. It then plays its UI sequence and
                // resumes only after Pause(false) is called.
                if (targetShipsSpawned >= mission.numberOfTargetsToSpawnBosses && !bossSpawned)
                {                
                    Pause(true);
                    yield return new WaitUntil(() => { return SRF.Components.SRSingleton<TFEGP>.Instance.activeShips.Count == 0 && SRF.Components.SRSingleton<TFEGP>.Instance.activeProjectiles.Count == 0; });
                    
                    OnBossStage?.Invoke();
                    
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMainState(TFEGPUIMission.MainState.HIDE);
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionState(TFEGPUIMission.MissionState.HIDE);
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionTextState(TFEGPUIMission.MissionTextState.HIDE);
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiTV.SetTVState(TFEGPUITV.TVState.MISSION_BOSS, TFE.gamePlay.level);
                   
                    yield return new WaitUntil(() => { return !paused; });

                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMainState(TFEGPUIMission.MainState.SHOW);
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionState(TFEGPUIMission.MissionState.SHOW_SHIP);
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionTextState(TFEGPUIMission.MissionTextState.SET_SHIPS_LEFT);
                    
                    // Example: with 5 isBoss items and a threshold of 2, 3 targets remain to
                    // destroy.
                    shipsLeft = spawnItems.Where(spawnItem => spawnItem.isBoss).ToList().Count - mission.numberOfTargetsToSpawnBosses;
                    onShipsLeftUpdated?.Invoke(shipsLeft);
                    
                    bossSpawned = true;
                }
                
                SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(spawnItems[i].enemyType, spawnItems[i].subType, spawnItems[i].movementType, spawnItems[i].turretTypes, 
                    spawnItems[i].shipId, spawnItems[i].isBlackShip, null, TargetShipDestroyed, spawnItems[i].containsCrystal, spawnItems[i].initializeLayersManually, spawnItems[i].addToTimeRestrainedList, 
                    rocketIDsAllowed, mineIDsAllowed, false, false, 0f, -1f, true);
                
                targetShipsSpawned++;
            }
            else
            {
                // The Timer check keeps Timer targets, which also carry isBoss, from starting a
                // boss stage. In a Boss mission the first boss item triggers the stage.
                if (!bossSpawned && mission.missionType != TFEGPMission.MissionType.Timer && spawnItems[i].isBoss)
                {
                    Pause(true);
                    yield return new WaitUntil(() => { return SRF.Components.SRSingleton<TFEGP>.Instance.activeShips.Count == 0 && SRF.Components.SRSingleton<TFEGP>.Instance.activeProjectiles.Count == 0; });
                
                    OnBossStage?.Invoke();
                
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMainState(TFEGPUIMission.MainState.HIDE);
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionState(TFEGPUIMission.MissionState.HIDE);
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionTextState(TFEGPUIMission.MissionTextState.HIDE);
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiTV.SetTVState(TFEGPUITV.TVState.MISSION_BOSS, TFE.gamePlay.level);
               
                    yield return new WaitUntil(() => { return !paused; });

                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMainState(TFEGPUIMission.MainState.SHOW);
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionState(TFEGPUIMission.MissionState.SHOW_SHIP);
                    SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionTextState(TFEGPUIMission.MissionTextState.SET_SHIPS_LEFT);
                    
                    bossSpawned = true;
                }   
                                    
                if (mission.missionType == TFEGPMission.MissionType.Boss)
                {
                    // Wave ships before the boss stage only flash the HIT state when destroyed.
                    // After the stage, TargetShipDestroyed counts each kill down.
                    if (!bossSpawned)
                    {
                        SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(spawnItems[i].enemyType, spawnItems[i].subType, spawnItems[i].movementType, spawnItems[i].turretTypes, 
                            spawnItems[i].shipId, spawnItems[i].isBlackShip, null, (TFEGPShip ship) =>
                            {
                                SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMainState(TFEGPUIMission.MainState.HIT);
                                SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionState(TFEGPUIMission.MissionState.HIT);
                            }, spawnItems[i].containsCrystal, 
                            spawnItems[i].initializeLayersManually, spawnItems[i].addToTimeRestrainedList,
                            rocketIDsAllowed, mineIDsAllowed);
                    }
                    else
                    {
                        SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(spawnItems[i].enemyType, spawnItems[i].subType, spawnItems[i].movementType, spawnItems[i].turretTypes, 
                            spawnItems[i].shipId, spawnItems[i].isBlackShip, null, TargetShipDestroyed, spawnItems[i].containsCrystal, 
                            spawnItems[i].initializeLayersManually, spawnItems[i].addToTimeRestrainedList, rocketIDsAllowed, mineIDsAllowed,
                            false, false, 0f, -1f, true);
                    }
                }
                else if (spawnItems[i].subType == mission.targetShip.ship.subType && spawnItems[i].shipId == mission.targetShip.ship.id)
                {
                    SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(spawnItems[i].enemyType, spawnItems[i].subType, spawnItems[i].movementType, spawnItems[i].turretTypes, 
                        spawnItems[i].shipId, spawnItems[i].isBlackShip, null, TargetShipDestroyed, spawnItems[i].containsCrystal, 
                        spawnItems[i].initializeLayersManually, spawnItems[i].addToTimeRestrainedList,
                        rocketIDsAllowed, mineIDsAllowed, false, false, 0f, -1f, true);
                }
                else
                {
                    SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(spawnItems[i].enemyType, spawnItems[i].subType, spawnItems[i].movementType, spawnItems[i].turretTypes, 
                        spawnItems[i].shipId, spawnItems[i].isBlackShip, null, null, spawnItems[i].containsCrystal, 
                        spawnItems[i].initializeLayersManually, spawnItems[i].addToTimeRestrainedList,
                        rocketIDsAllowed, mineIDsAllowed);
                }
            }

            lastSpawnTime = currentTime;
            // Adds this item's wait to the scheduled clock time, not to the time at which it
            // actually spawned.
            nextSpawnTime += spawnItems[i].timeToWait;

            currentItemId = i;
        }

        // Stops the clock for non-Timer missions. The coroutine then waits for an empty field
        // before ending the mission.
        spawnedAllItems = true;
        
        yield return new WaitUntil(() => { return SRF.Components.SRSingleton<TFEGP>.Instance.activeShips.Count == 0 && SRF.Components.SRSingleton<TFEGP>.Instance.activeProjectiles.Count == 0; });
        
        MissionCompleted();
    }

    /// <summary>
    /// Ends the mission at once, without waiting for the spawns to finish or the field to clear.
    /// </summary>
    void CallMissionCompleted()
    {
        StopCoroutine(spawnItemsCO);
        MissionCompleted();
    }

    void MissionCompleted()
    {
        // Setting this first stops Update from advancing the clock while the end screen is shown.
        completed = true;

        if (Settings<ForieroSettings>.instance.debug)
        {
            Debug.LogFormat("#MissionState# Mission completed successfully: {0}, time: {1}, score: {2}, crystals: {3}", 
                WasMissionCompletedSuccessfully(), Time.time - startTime, TFE.gamePlay.data.energy, TFE.gamePlay.data.crystals);
        }
        
        SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMainState(TFEGPUIMission.MainState.HIDE);
        SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionState(TFEGPUIMission.MissionState.HIDE);
        SRF.Components.SRSingleton<TFEGPUI>.Instance.uiMission.SetMissionTextState(TFEGPUIMission.MissionTextState.HIDE);
        SRF.Components.SRSingleton<TFEGPUI>.Instance.uiTV.SetTVState(TFEGPUITV.TVState.MISSION_END, TFE.gamePlay.level);

        // This is destroyed divided by spawned. If nothing was spawned, the float division
        // gives NaN, which yields Silver.
        var projectilesRatio = (float) (SRF.Components.SRSingleton<TFEGP>.Instance.totalProjectilesDestroyed + SRF.Components.SRSingleton<TFEGP>.Instance.totalShipsDestroyed) /
                               (float) (SRF.Components.SRSingleton<TFEGP>.Instance.totalProjectilesSpawned + SRF.Components.SRSingleton<TFEGP>.Instance.totalShipsSpawned);
        
        // Example: 18 destroyed of 20 spawned gives 0.9, which is Gold. 16 destroyed of 20
        // spawned gives 0.8, which is Bronze.
        if (projectilesRatio >= 0.9f)
        {
            TFE.gamePlay.medail = TFE.Medails.Medail.Gold;
        }
        else if (projectilesRatio <= 0.8f)
        {
            TFE.gamePlay.medail = TFE.Medails.Medail.Bronze;
        }
        else
        {
            TFE.gamePlay.medail = TFE.Medails.Medail.Silver;
        }
    }
    
    /// <summary>
    /// Stops spawning while items are still pending. Once every item has spawned, the coroutine is
    /// left at its final wait, so it can still reach MissionCompleted.
    /// </summary>
    public void OnPlayerDies()
    {
        if (!started)
        {
            return;
        }
        
        if (!spawnedAllItems)
        {
            StopCoroutine(spawnItemsCO);
        }
    }
}
