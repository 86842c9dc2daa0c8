/*
 * Runs one gameplay mission scene as a singleton. A startup coroutine sets up the game data, the
 * brain ship and the UI in a fixed order, and only then enables pausing and input. Each frame,
 * input fires the three power-ups and toggles pause or resets words in the rewrite state, while
 * PauseGame ramps ships, capsules, the background and the timeScale field together. Other
 * components register projectiles, ships and capsules in the shared lists and report readiness
 * through InitBS and InitUI. Mission completion and failure both stop waves through MissionOver,
 * then hand off to the UI, the brain ship and TFE.gamePlay.
 */
using WelraNo.Settings;
using SRF.Components;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// Because this is an SRSingleton, other scripts reach it through TFEGP.Instance, and this class
/// also calls itself that way inside PauseGame and MissionFailed.
/// </summary>
public class TFEGP : SRSingleton<TFEGP>
{
    public enum State { Init, General, Start, Pause, Resume, Failed, Completed }
    public TFEGPUI ui;
    TFEGPBrainShip bs;
    /// <summary>
    /// Finds the brain ship in the scene on first access and caches it; while none exists, each
    /// access searches again and returns null.
    /// </summary>
    public TFEGPBrainShip BS	
    {
        get
        {
			if (bs != null)
            {
				return bs;
            }

            bs = FindObjectOfType<TFEGPBrainShip>();
			return bs;
        }        
    }
	/// <summary>
	/// Set by InitBS and InitUI. InitCO waits on these two flags, so the brain ship and UI steps
	/// stay blocked until those methods are called.
	/// </summary>
	public bool readyForBS;
	public bool readyForUI;
	/// <summary>
	/// True only from the end of InitCO until MissionCompleted; while it is false, PauseGame does
	/// nothing and the Escape and Backspace handling is skipped.
	/// </summary>
	public bool startCinematicCompleted;

    public Action<State> OnState;
    public Action<bool> OnAntiRadar;
    public Action<bool> OnTimeStop;

    public float antiradarTime;
    public float timeStopTime;
    public int activeSilencers;

    //Stats
    public int totalShipsDestroyed;
    public int totalProjectilesDestroyed;
    public int totalShipsSpawned;
    public int totalProjectilesSpawned;

    public Transform asteroidTutorial;
    /// <summary>
    /// Ships and capsules currently in play; PauseGame rescales the speed of every entry, and the
    /// time stop power-up rescales the ships.
    /// </summary>
    public List<TFEGPShip> activeShips;
    public List<TFEGPShip> timeRestrainedShips;
    public List<TFEGPShip> shieldGeneratorShipsCandidates;
    public List<TFEGPCapsule> activeCapsules;
    
    /// <summary>
    /// These two flags feed EvaluateMissionState; missionCompleted also decides whether OnDestroy
    /// switches the music.
    /// </summary>
    public bool lastShipSpawned;
    public bool missionCompleted;

    /// <summary>
    /// Set while a time stop effect runs, so unpausing restores the slowed speed instead of full
    /// speed.
    /// </summary>
    public bool timeStoped;
    public bool paused;
    public bool pausedPanelOpened;
    /// <summary>
    /// True while the pause tween runs; Escape toggling is ignored until the tween completes.
    /// </summary>
    public bool pausing;
    public bool pauseDisabled;

    /// <summary>
    /// Driven between 0 and 1 by the PauseGame tween, and set to 1 at the end of InitCO.
    /// </summary>
    public float timeScale;

    /// <summary>
    /// powerUpsBlockedByTutorial stops the power-up keys and the Escape and Backspace handling;
    /// waitingForPlayerPowerUp makes PauseGame return early.
    /// </summary>
    public bool powerUpsBlockedByTutorial;
    public bool waitingForPlayerPowerUp;

    public Action OnNewActiveProjectile;
    public List<TFEGPProjectile> activeProjectiles;
    public UnityEvent OnMissionStart;
    public UnityEvent OnMissionCompleted;
    public UnityEvent OnPauseDisabled;
    public UnityEvent OnPauseEnabled;

    public void AddActiveProjectile(TFEGPProjectile projectile)
    {
        // The event is raised after the list already holds the projectile; duplicates are not
        // checked.
        activeProjectiles.Add(projectile);
        OnNewActiveProjectile?.Invoke();
    }

    public void RemoveActiveProjectile(TFEGPProjectile projectile)
    {
        // List.Remove drops only the first match and does nothing if the projectile is absent.
        activeProjectiles.Remove(projectile);
    }

    void Start()
    {
        StartCoroutine(InitCO());
    }

    private void OnDestroy()
    {
        //METHOD CALLED ON SCENE EXIT
        if (!missionCompleted)
        {
            // Only when the mission was not completed does leaving the scene stop every track and
            // start the MAIN music.
            SM.StopAllMusic();
            SM.PlayMusic("MAIN", "MAIN", true);
        }
    }

    /// <summary>
    /// Order matters here: the gameplay data and skins are set up before any waiting, BS.Init runs
    /// only after InitBS has been called, and the UI, the wave manager and startCinematicCompleted
    /// come last, so no pause or input reaches a half-built scene.
    /// </summary>
    private IEnumerator InitCO()
    {
        //OnMissionStart Event
        OnMissionStart?.Invoke();

        //GamePlay INIT
        TFE.gamePlay.Init();

        //BrainShip SkinsInit
        BS.InitSkins();

        //WAIT FOR BrainShip INIT
        yield return new WaitUntil(() => readyForBS);

        //BrainShip Init
        BS.Init();

        //WAIT FOR UI INIT
        yield return new WaitUntil(() => readyForUI);
        // A UI assigned in the inspector is kept; otherwise the first one found in the scene is
        // used.
        if (ui == null)
		{
            ui = FindObjectOfType<TFEGPUI>();
        }
        ui.Init();
        TFEGPWaveManager.Instance.Initialize();
        startCinematicCompleted = true;
        timeScale = 1;
    }

    public void InitBS()
    {
        readyForBS = true;
    }

    public void InitUI()
    {
        readyForUI = true;
    }

    /// <summary>
    /// The event fires and the waves stop before the UI and brain ship animations. Clearing
    /// startCinematicCompleted afterwards blocks further pausing, and missionCompleted keeps
    /// OnDestroy from switching the music.
    /// </summary>
    public void MissionCompleted()
    {
        //OnMissionCompleted Event
        OnMissionCompleted?.Invoke();
        
        //GameState MissionOver
        MissionOver();

        
        //UI Animation
        ui.MissionCompleted();

        //BrainShip Animation
        BS.MissionCompleted();

        startCinematicCompleted = false;
        missionCompleted = true;
        TFE.gamePlay.MissionCompleted();
    }

    public void MissionFailed()
    {
        TFEGPUI.Instance.uiDisplay.SetMissionStatusState(TFEGPUIDisplay.MissionStatusState.MISSION_FAILED);
        // This goes through the PauseGame guards, so nothing pauses if the game is already paused,
        // the start sequence has not finished or a power-up activation is awaited.
        TFEGP.Instance.PauseGame(1.0f, true);
        if (Settings<ForieroSettings>.instance.debug) Debug.Log("#GameState# GameOver");
        
        //GameState MissionOver
        MissionOver();

        //UI Animation
        ui.MissionFailed();

        //Disable BS Colliders
        BS.MissionFailed();
        TFE.gamePlay.MissionFailed();
    }

    void MissionOver()
    {
        // Both mission endings share this step.
        TFEGPWaveManager.Instance.OnPlayerDies();
    }

    public void DisablePause(bool disable)
    {
        pauseDisabled = disable;
        // The matching event fires on every call, even when the flag does not change.
        if (disable) OnPauseDisabled?.Invoke();
        else OnPauseEnabled?.Invoke();
    }

    public void PauseGameUI(bool pause)
    {
        PauseGame(pauseAnimationDuration: 0.5f, pause: pause);
    }

    public void PauseGame(float pauseAnimationDuration = 1, bool pause = false)
    {
        // Ignored before the start sequence ends, while a power-up activation is awaited, or when
        // the game is already in the requested state, so repeated calls never start a second
        // tween.
        if (!startCinematicCompleted) return;

        //Do not pause if the game is listening for player powerup activation
        if (waitingForPlayerPowerUp) return;
        if (paused == pause) return;
        //Set PlayerShip speed
        for (int i = 0; i < activeShips.Count; i++)
        {
            // The target speed is 0 when pausing; otherwise it is the time stop multiplier if a
            // time stop is running, else 1. For example, unpausing during a level One time stop
            // sets 0.7.
            activeShips[i].SetSpeed(pause ? 0 : TFEGP.Instance.timeStoped ? TFEGP.Instance.BS.timeStopPowerUp.multiplier : 1, true, pauseAnimationDuration);
        }
        //Set Capsules speed
        for (int i = 0; i < activeCapsules.Count; i++)
        {
            activeCapsules[i].SetSpeed(pause ? 0 : TFEGP.Instance.timeStoped ? TFEGP.Instance.BS.timeStopPowerUp.multiplier : 1, true, pauseAnimationDuration);
        }
        //Set Background speed
        TFEGPBackground.Instance.SetSpeed(pause ? 0 : TFEGP.Instance.timeStoped ? TFEGP.Instance.BS.timeStopPowerUp.multiplier : 1, pauseAnimationDuration);
        
        if (asteroidTutorial != null)
        {
            // The tutorial asteroid is driven through its rigidbody directly: it stops on pause
            // and goes back to 5 units per second toward negative z on resume.
            asteroidTutorial.GetComponent<Rigidbody>().velocity = pause ? Vector3.zero : new Vector3(0, 0, -5);
        }

        float currentTimeScale = timeScale;

        pausing = true;
        // timeScale ramps from its current value to 0 or 1 over the duration, and pausing stays
        // true until the ramp ends.
        DOTween.To(() => currentTimeScale, x => currentTimeScale = x, pause ? 0 : 1, pauseAnimationDuration).OnUpdate(() => timeScale = currentTimeScale).OnComplete(() => pausing = false);

        // paused flips at once, before the ramp finishes, so the next call sees the new state
        // right away.
        paused = pause;
    }

    public void DoShot()
    {
        ui.uiLeft.SetShotsState(TFEGPUILeft.ShotsState.NEW_SHOT);
    }


    public void UIHit()
    {
        ui.uiLeft.SetRedLightsState(TFEGPUILeft.RedLightsState.HIT);
        ui.uiRight.SetCoreControlState(TFEGPUIRight.CoreControlState.HIT);
        ui.uiRight.SetHitControlState(TFEGPUIRight.HitControlState.HIT);
    }

    public void InitializeTimeRestrainedShips()
    {
        // Each queued ship gets InitializeLayers once, then the queue is emptied, so the next call
        // only handles ships added since.
        for (int i = 0; i < timeRestrainedShips.Count; i++)
        {
            timeRestrainedShips[i].InitializeLayers();
        }
        timeRestrainedShips.Clear();
    }

    public void Update()
    {
        // With the debug setting on, Space logs the mission and atom bomb state. This runs before
        // InputUpdate, so the same press can still fire the atom bomb.
        if (Settings<ForieroSettings>.instance.debug)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                TFE.PowerUpsItem atomBombPowerUpItem = TFE.gamePlay.PowerUps[TFE.PowerUpTypes.AtomBomb];
                Debug.Log("Space key pressed." +
                    string.Format("\nmission: {0}", TFE.gamePlay.mission) +
                    string.Format("\npowerUpsBlockedByTutorial: {0}", powerUpsBlockedByTutorial) +
                    string.Format("\npausedPanelOpened: {0}", pausedPanelOpened) +
                    string.Format("\npowerupItem available: {0}", atomBombPowerUpItem.available) +
                    string.Format("\npowerupItem active: {0}", atomBombPowerUpItem.active) +
                    string.Format("\npowerupItem count: {0}", atomBombPowerUpItem.count));
            }
        }

        InputUpdate();
    }

    void EvaluateMissionState()
    {
        // Completes the mission only once the last ship has spawned and no active ships remain;
        // the missionCompleted guard makes this happen once.
        if (missionCompleted) return;

        if (!lastShipSpawned) return;

        if (activeShips.Count > 0) return;

        missionCompleted = true;
        TFEGP.Instance.MissionCompleted();
    }

    void InputUpdate()
    {
        // Input is handled only while the mission value is Undefined.
        if (TFE.gamePlay.mission != TFE.GamePlay.Mission.Undefined) { return; }

        // The else-if chain fires at most one power-up per frame, checked in the order atom bomb,
        // time stop, laser. Each needs an available, inactive item with charges left.
        if (!powerUpsBlockedByTutorial &&
            !pausedPanelOpened)
        {
            //AtomBomb Power Up
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Keypad1))
            {
                TFE.PowerUpsItem powerUpItem = TFE.gamePlay.PowerUps[TFE.PowerUpTypes.AtomBomb];
                if (powerUpItem.available && !powerUpItem.active && powerUpItem.count > 0)
                {
                    // Only the atom bomb spends its charge here; the time stop coroutine
                    // decrements its own count.
                    powerUpItem.count--;
                    BS.SetAtomBombState(TFEGPBrainShip.AtomBombState.FIRE);
                    powerUpItem.SetActive(true);
                    ui.uiLeft.SetAtomBombState(TFEGPUILeft.ActivePowerUpState.USE_CHARGE);
                }
            }
            //Time Stop Power Up
            else if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift) || Input.GetKeyDown(KeyCode.Keypad2))
            {
                TFE.PowerUpsItem powerUpItem = TFE.gamePlay.PowerUps[TFE.PowerUpTypes.TimeStop];
                if (powerUpItem.available && !powerUpItem.active && powerUpItem.count > 0)
                {
                    BS.timeStopPowerUp.SetPowerUpEffects(TFE.PowerUpTypes.TimeStop);
                    ui.uiLeft.SetTimeStopState(TFEGPUILeft.ActivePowerUpState.USE_CHARGE);
                }
            }
            //Laser Power Up
            else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Keypad3))
            {
                TFE.PowerUpsItem powerUpItem = TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Laser];
                if (powerUpItem.available && !powerUpItem.active && powerUpItem.count > 0)
                {
                    BS.laserPowerUp.SetPowerUpEffects(TFE.PowerUpTypes.Laser);
                }
            }
        }

        if (startCinematicCompleted && !powerUpsBlockedByTutorial)
        {
            //Escape Input
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape first cancels a word rewrite if any word is in that state. Only otherwise
                // does it toggle pause, and not while pause is disabled or a pause ramp is
                // running.
                bool isInWordRewriteState = false;

                for (int i = 0; i < TFE.Words.words.Count; i++)
                {
                    if (TFE.Words.words[i].state == TFE.WordState.Rewrite)
                    {
                        isInWordRewriteState = true;
                        break;
                    }
                }

                if (isInWordRewriteState)
                {
                    TFE.Words.Reset();
                }
                else if (!pauseDisabled && !pausing)
                {
                    if (!paused)
                    {
                        PauseGame(pauseAnimationDuration: 0.5f, pause: true);
                        TFEGPUI.Instance.OnPause.Invoke();
                    }
                    else
                    {
                        PauseGame(pauseAnimationDuration: 0.5f, pause: false);
                        TFEGPUI.Instance.OnUnpause.Invoke();
                    }
                }
            }
            //Rewrite Word Input
            else if (Input.GetKeyDown(KeyCode.Backspace))
            {
                // Backspace only resets words in the rewrite state and never touches pause.
                bool isInWordRewriteState = false;

                for (int i = 0; i < TFE.Words.words.Count; i++)
                {
                    if (TFE.Words.words[i].state == TFE.WordState.Rewrite)
                    {
                        isInWordRewriteState = true;
                        break;
                    }
                }

                if (isInWordRewriteState)
                {
                    TFE.Words.Reset();
                }
            }
        }
    }
}
