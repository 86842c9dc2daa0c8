/*
 * Runs the player's brain ship: it builds each part's skin name from power-up levels and drives
 * one PlayMaker FSM per part by sending an enum member's name as the event. Init spawns the two
 * rockets, routes word focus into cannon aiming, resets the shot counter and initializes three
 * power-ups. Update eases the cannon toward the aim angle and applies the idle sway, which
 * InitIdleMovement and EndIdleMovement fade in and out over one second. Collisions with
 * destroyable objects and direct damage both end in OnDamageReceived, and charge pickups update
 * the shared power-up counts and the left UI.
 */
using DG.Tweening;
using WelraNo.Extensions;
using WelraNo.Settings;
using PathologicalGames;
using SRF;
using SRF.Components;
using System;
using static TFE;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Singleton component, so other code, including NewPowerUpCharge below, reaches the ship through
/// Instance.
/// </summary>
public class TFEGPBrainShip : SRSingleton<TFEGPBrainShip>
{
    public enum Part
    {
        AADefend,
        AntiRadar,
        Cannon,
        Core,
        Hull,
        Laser,
        Motors,
        RocketLauncher,
        Shield
    }

    /// <summary>
    /// Each member's name is sent verbatim as an FSM event by the matching Set*State method, so
    /// renaming a member changes the event its FSM receives.
    /// </summary>
    public enum MainState { ACTIVATE }
    public enum AADefendLeftState { ACTIVATE, FIRE, DEACTIVATE }
    public enum AADefendRightState { ACTIVATE, FIRE, DEACTIVATE }
    public enum LaserLeftState { ACTIVATE, FIRE, DEACTIVATE }
    public enum LaserRightState { ACTIVATE, FIRE, DEACTIVATE }
    public enum CannonState { FIRE_LEFT, FIRE_RIGHT, FIRE_BOTH }
    public enum RocketLauncherState { FIRE_LEFT, FIRE_RIGHT }
    public enum AtomBombState { FIRE }
    public enum AntiRadarState {ACTIVATE, FIRE }
    public enum CoreState { ACTIVATE, DEACTIVATE, HIT }
    public enum HullState { INIT, ACTIVATE }
    public enum MotorState { ACTIVATE }
    public enum ShieldState { ACTIVATE, DESTROY }

    /// <summary>
    /// InitSkins replaces the # with a power-up level's integer value plus one, so a value of 2
    /// turns this into aa_defend/aa_defend_3_skin.
    /// </summary>
    readonly string aaDefendSkinName = "aa_defend/aa_defend_#_skin";
    readonly string antiRadarSkinName = "anti_radar/anti_radar_#_skin";
    readonly string cannonSkinName = "cannon/cannon_#_skin";
    readonly string coreSkinName = "core/core_#_skin";
    readonly string hqComputerSkinName = "hq_computer/hq_computer_#_skin";
    readonly string hullSkinName = "hull/hull_#_skin";
    readonly string laserSkinName = "laser/laser_#_skin";
    readonly string motorSkinName = "motor/motor_#_skin";
    readonly string rocketLauncherSkinName = "rocket_launcher/rocket_launcher_#_skin";


    /// <summary>
    /// Each Set*State method below sends its events to one of these FSMs; mainFSM and hullFSM also
    /// receive variables from InitSkins.
    /// </summary>
    public PlayMakerFSM mainFSM;
    public PlayMakerFSM atomBombFSM;
    public PlayMakerFSM aaDefendLeftFSM;
    public PlayMakerFSM aaDefendRightFSM;
    public PlayMakerFSM antiRadarFSM;
    public PlayMakerFSM cannonFSM;
    public PlayMakerFSM coreFSM;
    public PlayMakerFSM hullFSM;
    public PlayMakerFSM laserLeftFSM;
    public PlayMakerFSM laserRightFSM;
    public PlayMakerFSM motorFSM;
    public PlayMakerFSM rocketLauncherFSM;
    public PlayMakerFSM shieldFSM;


    public TFEGPParticleUtilities engineParticleUtilities;

    public Transform cannonT;
    public Transform leftCannonT;
    public Transform rightCannonT;
    /// <summary>
    /// Flipped after every FireCannon call, including the call that fires both barrels.
    /// </summary>
    [ReadOnly] public bool fireFromLeftCannon;
    public Transform leftRocketLauncherT;
    public Transform rightRocketLauncherT;
    public float startingOffset;
    public float startingAnimationDuration;
    [ReadOnly] public bool fireFromLeftRocketLauncher;
    [ReadOnly] public TFEGPBrainShipProjectile leftRocket;
    [ReadOnly] public TFEGPBrainShipProjectile rightRocket;
    /// <summary>
    /// Shared by FireCannon and FireRocket, cycling 0, 1, 2, 3 and back to 0, so rocket shots also
    /// move the cannon's double shot.
    /// </summary>
    [ReadOnly] public int shotCount;
    /// <summary>
    /// Target z rotation of the cannon in degrees; InitFiring sets it to 90 and WordFocused
    /// overwrites it.
    /// </summary>
    float aimAngle;
    bool idleMovementActive;
    /// <summary>
    /// Centre of the idle sway, captured when InitIdleMovement runs.
    /// </summary>
    [ReadOnly] Vector3 originalPosition;
    public float idleMovementAmountX;
    public float idleSpeedX;
    /// <summary>
    /// Fades between 0 and 1 through the tweens, scaling the sway amplitude without touching its
    /// phase.
    /// </summary>
    [ReadOnly] float idleSpeedXMultiplier;
    /// <summary>
    /// Accumulated sine phase; it is never reset, so restarting the sway continues from the
    /// previous phase.
    /// </summary>
    [ReadOnly] float currentIdleSpeedXValue;
    [ReadOnly] float currentIdlePositionXValue;
    public float idleMovementAmountY;
    public float idleSpeedY;
    [ReadOnly] float idleSpeedYMultiplier;
    [ReadOnly] float currentIdleSpeedYValue;
    [ReadOnly] float currentIdlePositionYValue;


    public TFEGPBrainShipAtomBomb atomBombPowerUp;
    public TFEGPBrainShipTimeStop timeStopPowerUp;
    public TFEGPBrainShipLaser laserPowerUp;
    public TFEGPBrainShipAADefend aadefendPowerUp;
    public TFEGPBrainShipAntiradar antiradarPowerUp;
    public TFEGPBrainShipShield shieldPowerUp;

    public TFEGPBrainShipSpine bsSpine;

    public UnityEvent OnSkinAnimationReady;
    public UnityEvent OnDamageReceived;
    public UnityEvent OnSilencerOn;
    public UnityEvent OnSilencerOff;
    public UnityEvent OnTimeStopOn;
    public UnityEvent OnTimeStopOff;
    public UnityEvent OnDestroyed;

    /// <summary>
    /// Writes every skin name into the main FSM, then activates it and initializes the hull with
    /// its level. The core, motor and rocket launcher skins take their number from the hull level.
    /// </summary>
    public void InitSkins()
    {
        mainFSM.FsmVariables.GetFsmString("aaDefendSkin").Value = aaDefendSkinName.Replace("#", (TFE.gamePlay.PowerUps[TFE.PowerUpTypes.AADefend].level.ToInt() + 1).ToString());
        mainFSM.FsmVariables.GetFsmString("antiRadarSkin").Value = antiRadarSkinName.Replace("#", (TFE.gamePlay.PowerUps[TFE.PowerUpTypes.AntiRadar].level.ToInt() + 1).ToString());
        mainFSM.FsmVariables.GetFsmString("cannonSkin").Value = cannonSkinName.Replace("#", (TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Cannon].level.ToInt() + 1).ToString());
        mainFSM.FsmVariables.GetFsmString("coreSkin").Value = coreSkinName.Replace("#", (TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Hull].level.ToInt()+1).ToString());
        mainFSM.FsmVariables.GetFsmString("hqComputerSkin").Value = hqComputerSkinName.Replace("#", (TFE.gamePlay.PowerUps[TFE.PowerUpTypes.HQComputer].level.ToInt() + 1).ToString());
        mainFSM.FsmVariables.GetFsmString("hullSkin").Value = hullSkinName.Replace("#", (TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Hull].level.ToInt() + 1).ToString());
        mainFSM.FsmVariables.GetFsmString("laserSkin").Value = laserSkinName.Replace("#", (TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Laser].level.ToInt() + 1).ToString());
        mainFSM.FsmVariables.GetFsmString("motorSkin").Value = motorSkinName.Replace("#", (TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Hull].level.ToInt() + 1).ToString());
        mainFSM.FsmVariables.GetFsmString("rocketLauncherSkin").Value = rocketLauncherSkinName.Replace("#", (TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Hull].level.ToInt() + 1).ToString());

        // The skin variables are written first so they are in place when the main FSM handles
        // ACTIVATE.
        SetMainState(MainState.ACTIVATE);

        // Same ordering for the hull: the level is set before INIT is sent.
        hullFSM.FsmVariables.GetFsmInt("level").Value = TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Hull].level.ToInt() + 1;
        SetHullState(HullState.INIT);

        // The colour index uses the hull level without the plus one, so hullColors is read
        // zero-based and needs an entry for every hull level.
        engineParticleUtilities.ChangeParticlesColor(Settings<TFESettings>.instance.hullColors[TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Hull].level.ToInt()]);
    }


    /// <summary>
    /// Sends the enum name, for example MainState.ACTIVATE becomes the event "ACTIVATE".
    /// </summary>
    public void SetMainState(MainState state) { mainFSM.SendEvent(state.ToString()); }
    public void SetAtomBombState(AtomBombState state) { atomBombFSM.SendEvent(state.ToString()); }
    public void SetAADefendLeftState(AADefendLeftState state) { aaDefendLeftFSM.SendEvent(state.ToString()); }
    public void SetAADefendRightState(AADefendRightState state) { aaDefendRightFSM.SendEvent(state.ToString()); }
    public void SetAntiRadarState(AntiRadarState state) { antiRadarFSM.SendEvent(state.ToString()); }
    public void SetCannonState(CannonState state) { cannonFSM.SendEvent(state.ToString()); }
    public void SetCoreState(CoreState state) { coreFSM.SendEvent(state.ToString()); }
    public void SetHullState(HullState state) { hullFSM.SendEvent(state.ToString()); }
    public void SetLaserLeftState(LaserLeftState state) { laserLeftFSM.SendEvent(state.ToString()); }
    public void SetLaserRightState(LaserRightState state) { laserRightFSM.SendEvent(state.ToString()); }
    public void SetMotorState(MotorState state) { motorFSM.SendEvent(state.ToString()); }
    public void SetRocketLauncherState(RocketLauncherState state) { rocketLauncherFSM.SendEvent(state.ToString()); }
    public void SetShieldState(ShieldState state) { shieldFSM.SendEvent(state.ToString()); }

    /// <summary>
    /// Spawns one rocket with the default argument and one with false, then assigns the focus
    /// callback, which replaces any handler held before rather than adding to it.
    /// </summary>
    void InitFiring()
    {
        TFEGPSpawningManager.Instance.SpawnBSRocket();
        TFEGPSpawningManager.Instance.SpawnBSRocket(false);

        TFE.Words.OnWordFocused = WordFocused;
        aimAngle = 90;
        shotCount = 0;
    }

    /// <summary>
    /// Turns the cannon-to-word offset on the XZ plane into an angle. Atan only yields -90 to 90,
    /// so a word to the left is shifted by 180: deltaX -1 and deltaZ 1 give atan(-1) = -45, then
    /// 135. With deltaX 0 the division gives an infinity and Atan returns ±90.
    /// </summary>
    void WordFocused(TFEGPWord word)
    {
        float deltaX = word.transform.position.x - cannonT.position.x;
        float deltaZ = word.transform.position.z - cannonT.position.z;
        aimAngle = Mathf.Atan(deltaZ / deltaX) * Mathf.Rad2Deg;
        aimAngle = deltaX >= 0 ? aimAngle : 180 + aimAngle;
    }

    /// <summary>
    /// From shotCount 0 with the flag false the sequence is right, left, right, then both barrels
    /// on count 3, after which the count returns to 0.
    /// </summary>
    public void FireCannon()
    {
        if (shotCount < 3)
        {
            SetCannonState(fireFromLeftCannon ? CannonState.FIRE_LEFT : CannonState.FIRE_RIGHT);
        }
        else
        {
            SetCannonState(CannonState.FIRE_BOTH);
        }

        fireFromLeftCannon = !fireFromLeftCannon;
        shotCount = shotCount == 3 ? 0 : shotCount + 1;
    }

    /// <summary>
    /// Alternates launchers on each call and advances the same counter as FireCannon.
    /// </summary>
    public void FireRocket()
    {
        SetRocketLauncherState(fireFromLeftRocketLauncher ? RocketLauncherState.FIRE_LEFT : RocketLauncherState.FIRE_RIGHT);

        fireFromLeftRocketLauncher = !fireFromLeftRocketLauncher;
        shotCount = shotCount == 3 ? 0 : shotCount + 1;
    }

    /// <summary>
    /// A lerp factor of 0.75 closes three quarters of the remaining gap each frame, regardless of
    /// deltaTime; from 0 toward 90 it reads 67.5, then about 84.4.
    /// </summary>
    void UpdateCannonRotation()
    {
        cannonT.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(cannonT.localEulerAngles.z, aimAngle, 0.75f));
    }

    /// <summary>
    /// Records the sway centre and raises both multipliers from 0 to 1 over one second, so the sway
    /// grows in instead of jumping.
    /// </summary>
    public void InitIdleMovement()
    {
        originalPosition = transform.position;
        idleSpeedXMultiplier = 0;
        idleSpeedYMultiplier = 0;
        idleMovementActive = true;

        float multiplier = 0;
        // The tween animates a captured local variable, and OnUpdate copies it into both
        // multipliers each tween step.
        DOTween.To(() => { return multiplier; }, (x) => (multiplier = x), 1, 1).OnUpdate(() =>
         {
             idleSpeedXMultiplier = multiplier;
             idleSpeedYMultiplier = multiplier;
         });
    }

    /// <summary>
    /// Offsets the ship by a sine of the accumulated phase on world x and z; y is left as it is.
    /// With idleMovementAmountX 2, multiplier 1 and phase π/2, x sits 2 units right of the centre.
    /// </summary>
    public void UpdateIdleMovement()
    {
        if (!idleMovementActive)
        {
            return;
        }

        currentIdleSpeedXValue += Time.deltaTime * idleSpeedX;
        currentIdleSpeedYValue += Time.deltaTime * idleSpeedY;
        currentIdlePositionXValue = originalPosition.x + Mathf.Sin(currentIdleSpeedXValue) * (idleMovementAmountX * idleSpeedXMultiplier);
        // The vertical-named settings drive the z axis, since the ship sways on the ground plane.
        currentIdlePositionYValue = originalPosition.z + Mathf.Sin(currentIdleSpeedYValue) * (idleMovementAmountY * idleSpeedYMultiplier);

        transform.position = new Vector3(currentIdlePositionXValue, transform.position.y, currentIdlePositionYValue);
    }

    /// <summary>
    /// Fades the multipliers from 1 to 0 over one second and only then stops updating, so the ship
    /// glides back to originalPosition instead of snapping.
    /// </summary>
    public void EndIdleMovement()
    {
        float multiplier = 1;
        DOTween.To(() => { return multiplier; }, (x) => (multiplier = x), 0, 1).OnUpdate(() =>
        {
            idleSpeedXMultiplier = multiplier;
            idleSpeedYMultiplier = multiplier;
        }).OnComplete(() =>
        {
            idleMovementActive = false;
        });
    }


    void InitPowerUps()
    {
        aadefendPowerUp.Init();
        antiradarPowerUp.Init();
        shieldPowerUp.Init();
    }



    /// <summary>
    /// Only objects tagged Destroyable hurt the ship. The floating text leans to 135 degrees for
    /// objects left of x = 0 and to 45 otherwise.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Destroyable"))
        {
            TFEGPObject destroyable = other.GetComponent<TFEGPObject>();
            // DoDamage destroys the object first, so the damage amount and the text both read
            // GetTotalCharactersLeft after DestroyObject has run.
            DoDamage(destroyable, TFE.gamePlay.DamagePlayerShip);
            TFEGPSpawningManager.Instance.SpawnGPText(TFE.gamePlay.hearthIconCode + " -" + destroyable.GetTotalCharactersLeft(), Color.red, other.transform.position, other.transform.position.x < 0 ? 135 : 45, 1, 1.5f);
        }
    }

    /// <summary>
    /// DamageAction may be null, in which case only the destruction and feedback happen; the
    /// feedback side follows the object's x sign.
    /// </summary>
    public void DoDamage(TFEGPObject destroyable, Action<int> DamageAction)
    {
        destroyable.DestroyObject(byPlayer: false);
        DamageAction?.Invoke(destroyable.GetTotalCharactersLeft());
        TFEGPVfx.Instance.PlayDamageFeedback(destroyable.transform.position.x < 0);
        OnDamageReceived?.Invoke();
    }

    /// <summary>
    /// Damage that comes without an object; it always explodes at the ship and always passes true
    /// for the feedback side.
    /// </summary>
    public void DoDamage(int damage)
    {
        TFE.gamePlay.DamagePlayer(damage, false);
        TFEGPVfx.Instance.SpawnExplosionAt(transform.position, .5f);
        TFEGPVfx.Instance.PlayDamageFeedback(true);
        OnDamageReceived?.Invoke();
    }

    /// <summary>
    /// Spine first, then firing setup, then power-ups.
    /// </summary>
    public void Init()
    {
        bsSpine.Init();

        InitFiring();
        InitPowerUps();
    }

    void Update()
    {
        UpdateCannonRotation();
        UpdateIdleMovement();
    }

    public void MissionCompleted()
    {
        EndIdleMovement();
    }

    /// <summary>
    /// The explosion is placed 5 units above the ship before OnDestroyed fires.
    /// </summary>
    public void MissionFailed()
    {
        TFEGPVfx.Instance.SpawnExplosionAt(new Vector3(transform.position.x, transform.position.y + 5, transform.position.z), 2);
        OnDestroyed.Invoke();
    }

    public void DeactiveRockets()
    {
        leftRocket.gameObject.SetActive(false);
        rightRocket.gameObject.SetActive(false);
    }

    public void StartSkinAnimation()
    {
        SetHullState(HullState.ACTIVATE);
    }

    public void SkinAnimationReady()
    {
        OnSkinAnimationReady?.Invoke();
    }

    /// <summary>
    /// Only AtomBomb, Laser and TimeStop gain a charge, with a UI update and a green "+1" text at
    /// the ship; the other listed types fall through and do nothing.
    /// </summary>
    public void NewPowerUpCharge(PowerUpTypes powerUpType)
    {
        switch (powerUpType)
        {
            case PowerUpTypes.AtomBomb:
                TFE.gamePlay.PowerUps[PowerUpTypes.AtomBomb].count++;
                TFEGPUI.Instance.uiLeft.SetAtomBombState(TFEGPUILeft.ActivePowerUpState.NEW_CHARGE);
                TFEGPSpawningManager.Instance.SpawnGPText(TFE.gamePlay.atomBombIconCode + " +1", Color.green, TFEGPBrainShip.Instance.transform.position, 135, 2, 2);

                break;
            case PowerUpTypes.AADefend:
                break;
            case PowerUpTypes.AntiRadar:
                break;
            case PowerUpTypes.Laser:
                TFE.gamePlay.PowerUps[PowerUpTypes.Laser].count++;
                TFEGPUI.Instance.uiLeft.SetLaserState(TFEGPUILeft.ActivePowerUpState.NEW_CHARGE);
                TFEGPSpawningManager.Instance.SpawnGPText(TFE.gamePlay.laserIconCode + " +1", Color.green, TFEGPBrainShip.Instance.transform.position, 135, 2, 2);
                break;
            case PowerUpTypes.Shield:
                break;
            case PowerUpTypes.TimeStop:
                TFE.gamePlay.PowerUps[PowerUpTypes.TimeStop].count++;
                TFEGPUI.Instance.uiLeft.SetTimeStopState(TFEGPUILeft.ActivePowerUpState.NEW_CHARGE);
                TFEGPSpawningManager.Instance.SpawnGPText(TFE.gamePlay.timeStopIconCode + " +1", Color.green, TFEGPBrainShip.Instance.transform.position, 135, 2, 2);
                break;
        }
    }
}
