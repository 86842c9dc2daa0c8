/*
 * Holds the brain ship's Spine animation interfaces and the templates for its part skin names.
 * Awake fetches the interfaces. Start waits until the animation state exists and then calls
 * InitSkin. OnDisable clears the animation tracks and returns the skeleton to its setup pose. Each
 * Get...SkinName method replaces the # in its template with the number that ToInt gives for a
 * power-up's current level.
 */
using System.Collections;
using UnityEngine;
using Spine;
using Spine.Unity;
using WelraNo.Extensions;
using WelraNo.Spine;

public class TFEGPBrainShipSpine : MonoBehaviour
{
    /// <summary>
    /// Each template holds one # marker; for example, if the laser level converts to 3, the laser
    /// name becomes laser/laser_3_skin.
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
    readonly string shieldSkinName = "";

    ISkeletonAnimation iSkeletonAnimation;
    IAnimationStateComponent iAnimationState;
    ISkeletonComponent iSkeletonComponent;
    Skin skin;

    void Awake()
    {
        this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
    }

    IEnumerator Start()
    {
        // Because Start is a coroutine, InitSkin runs only once iAnimationState is non-null, which
        // may be some frames after Awake.
        yield return new WaitWhile(() => iAnimationState == null);
        InitSkin();
    }

    void OnDisable()
    {
        // The null-conditional calls let this run even when Awake found no interfaces.
        iAnimationState?.AnimationState?.ClearTracks();
        iSkeletonAnimation?.Skeleton?.SetToSetupPose();
        iSkeletonAnimation?.Skeleton?.SetBonesToSetupPose();
        iSkeletonAnimation?.Skeleton?.SetSlotsToSetupPose();
    }

    public void Init()
    {
    }

    string GetAADefendSkinName()
    {
        return aaDefendSkinName.Replace("#", TFE.gamePlay.PowerUps[TFE.PowerUpTypes.AADefend].level.ToInt().ToString());
    }

    string GetAntiRadarSkinName()
    {
        return antiRadarSkinName.Replace("#", TFE.gamePlay.PowerUps[TFE.PowerUpTypes.AntiRadar].level.ToInt().ToString());
    }

    string GetCannonSkinName()
    {
        return cannonSkinName.Replace("#", TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Cannon].level.ToInt().ToString());
    }

    /// <summary>
    /// Core, hull and motor names all use the Hull level, and the rocket launcher name uses the
    /// Cannon level.
    /// </summary>
    string GetCoreSkinName()
    {
        return coreSkinName.Replace("#", TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Hull].level.ToInt().ToString());
    }

    string GetHQComputerSkinName()
    {
        return hqComputerSkinName.Replace("#", TFE.gamePlay.PowerUps[TFE.PowerUpTypes.HQComputer].level.ToInt().ToString());
    }

    string GetHullSkinName()
    {
        return hullSkinName.Replace("#", TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Hull].level.ToInt().ToString());
    }

    string GetLaserSkinName()
    {
        return laserSkinName.Replace("#", TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Laser].level.ToInt().ToString());
    }

    string GetMotorSkinName()
    {
        return motorSkinName.Replace("#", TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Hull].level.ToInt().ToString());
    }

    string GetRocketLauncherSkinName()
    {
        return rocketLauncherSkinName.Replace("#", TFE.gamePlay.PowerUps[TFE.PowerUpTypes.Cannon].level.ToInt().ToString());
    }

    void InitSkin()
    {
    }
}
