/*
 * Drives the screen overlays for gameplay. Each frame, Update eases left and right damage masks
 * and a shield level on one material. It also pushes tweened values for the nuke, laser and
 * time-stop flashes onto three other materials. The public calls only set targets or start DOTween
 * tweens, and the per-frame methods turn those into shader properties. So Start must have cached
 * the materials and property ids before any of them run. Explosions are spawned from the "VFX"
 * pool using a random prefab, and a coroutine returns them to the pool after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WelraNo;
using WelraNo.Settings;
using UnityEngine;
using SRF;
using SRF.Components;
using Vectrosity;
using PathologicalGames;

public class TFEGPVfx : SRSingleton<TFEGPVfx> {
    
    public MeshRenderer damageFeedbackMR;
    /// <summary>
    /// Floor the side masks decay to when not being hit. It is 0 normally and 0.3 while alert mode
    /// (no shields left) is active, so the warning stays partly visible.
    /// </summary>
    [ReadOnly] public float damageFeedbackMinCurrentValue;
    /// <summary>
    /// Extra amount added to the right side's targets and to its floor, so at rest the right value
    /// sits 0.05 above the left.
    /// </summary>
    [ReadOnly] private float damageFeedbackRightCustomOffset = 0.05f;
    /// <summary>
    /// Target increase per hit, doubled in alert mode. With 0.2, a hit raises a side's target by
    /// 0.2, or by 0.4 in alert mode.
    /// </summary>
    [Range(0, 1)] public float damageFeedbackValuePerHit;
    public float damageFeedbackIncreasingSpeed;
    public float damageFeedbackDecreasingSpeed;
    /// <summary>
    /// Maps the linear side values to the _left/_right shader inputs. The shield controller value
    /// is written directly and bypasses this curve.
    /// </summary>
    public AnimationCurve damageFeedbackMaskAC;
    public Color damageFeedbackShieldActiveColor;
    public Color damageFeedbackShieldInactiveColor;

    private Material damageFeedbackMat;

    private int damageFeedbackLeftId;
    private int damageFeedbackRightId;
    private int damageFeedbackShieldControllerId;
    private int damageFeedbackColorId;

    /// <summary>
    /// A non-zero target means a side is still ramping up. It is reset to 0 once the value reaches
    /// it, after which the value decays toward the floor.
    /// </summary>
    [ReadOnly] private float damageFeedbackLeftTarget;
    [ReadOnly] private float damageFeedbackLeftValue;
    [ReadOnly] private float damageFeedbackRightTarget;
    [ReadOnly] private float damageFeedbackRightValue;

    /// <summary>
    /// -1 marks the shield controller as idle; any other value is the level the controller moves
    /// toward.
    /// </summary>
    [ReadOnly] private float damageFeedbackShieldControllerTarget;
    [ReadOnly] private float damageFeedbackShieldControllerValue;

    [ReadOnly] private bool damageFeedbackAlertModeActive;

    void InitializeDamageFeedback() {

        // Renderer.material gives this renderer its own material instance, so the property changes
        // below don't touch the shared asset.
        damageFeedbackMat = damageFeedbackMR.material;

        damageFeedbackLeftId = Shader.PropertyToID("_left");
        damageFeedbackRightId = Shader.PropertyToID("_right");
        damageFeedbackShieldControllerId = Shader.PropertyToID("_shieldController");
        damageFeedbackColorId = Shader.PropertyToID("_mainColor");

        damageFeedbackLeftValue = 0;
        damageFeedbackRightValue = 0;

        // Starts at full shield level with no pending target, so nothing is written until a hit or
        // a shield activation sets one.
        damageFeedbackShieldControllerValue = 1f;
        damageFeedbackShieldControllerTarget = -1;
    }

    /// <summary>
    /// Runs once per frame from Update. With a target, a side rises at the increasing speed;
    /// without one, it falls at the decreasing speed to its floor. The material is written only
    /// while a value is changing.
    /// </summary>
    void UpdateDamageFeedback() {

        if (damageFeedbackLeftTarget != 0) {
            damageFeedbackLeftValue = Mathf.Clamp01(damageFeedbackLeftValue + damageFeedbackIncreasingSpeed * Time.deltaTime);
            damageFeedbackMat.SetFloat(damageFeedbackLeftId, damageFeedbackMaskAC.Evaluate(damageFeedbackLeftValue));
            // If a new target is below the current value (a small hit while still bright), this
            // check passes on the next frame, so the side starts decaying after one step up.
            if (damageFeedbackLeftValue >= damageFeedbackLeftTarget) {
                damageFeedbackLeftTarget = 0;
            }
        }
        else if(damageFeedbackLeftValue > damageFeedbackMinCurrentValue) {
            damageFeedbackLeftValue = Mathf.Clamp(damageFeedbackLeftValue - damageFeedbackDecreasingSpeed*Time.deltaTime, damageFeedbackMinCurrentValue, 1);
            damageFeedbackMat.SetFloat(damageFeedbackLeftId, damageFeedbackMaskAC.Evaluate(damageFeedbackLeftValue));
        }

        if (damageFeedbackRightTarget != 0) {
            damageFeedbackRightValue = Mathf.Clamp01(damageFeedbackRightValue + damageFeedbackIncreasingSpeed * Time.deltaTime);
            damageFeedbackMat.SetFloat(damageFeedbackRightId, damageFeedbackMaskAC.Evaluate(damageFeedbackRightValue));
            if (damageFeedbackRightValue >= damageFeedbackRightTarget) {
                damageFeedbackRightTarget = 0;
            }
        }
        else if (damageFeedbackRightValue > damageFeedbackMinCurrentValue + damageFeedbackRightCustomOffset) {
            damageFeedbackRightValue = Mathf.Clamp(damageFeedbackRightValue - damageFeedbackDecreasingSpeed * Time.deltaTime, damageFeedbackMinCurrentValue + damageFeedbackRightCustomOffset, 1);
            damageFeedbackMat.SetFloat(damageFeedbackRightId, damageFeedbackMaskAC.Evaluate(damageFeedbackRightValue));
        }

        // Moves the shield level by the increasing speed toward wherever the target lies. The
        // value isn't snapped, so it can pass the target by up to one frame's step before the
        // target resets to -1.
        if (damageFeedbackShieldControllerTarget != -1) {
            if (damageFeedbackShieldControllerTarget < damageFeedbackShieldControllerValue) {
                damageFeedbackShieldControllerValue = Mathf.Clamp01(damageFeedbackShieldControllerValue - damageFeedbackIncreasingSpeed * Time.deltaTime);
                damageFeedbackMat.SetFloat(damageFeedbackShieldControllerId, damageFeedbackShieldControllerValue);
                if (damageFeedbackShieldControllerValue <= damageFeedbackShieldControllerTarget) {
                    damageFeedbackShieldControllerTarget = -1;
                }
            }
            else {
                damageFeedbackShieldControllerValue = Mathf.Clamp01(damageFeedbackShieldControllerValue + damageFeedbackIncreasingSpeed * Time.deltaTime);
                damageFeedbackMat.SetFloat(damageFeedbackShieldControllerId, damageFeedbackShieldControllerValue);
                if (damageFeedbackShieldControllerValue >= damageFeedbackShieldControllerTarget) {
                    damageFeedbackShieldControllerTarget = -1;
                }
            }
        }
    }

    /// <summary>
    /// Called for each hit. Raises the hit side's target, clamped to 1; e.g. with 0.2 per hit, a
    /// right hit outside alert mode gives 0 + 0.2 + 0.05 = 0.25. The remaining shield count then
    /// picks the shield level, and any other count leaves it unchanged.
    /// </summary>
    public void PlayDamageFeedback(bool left) {

        if (left) {
            damageFeedbackLeftTarget = Mathf.Clamp01(damageFeedbackLeftTarget + (damageFeedbackAlertModeActive ? damageFeedbackValuePerHit*2 : damageFeedbackValuePerHit));
        }
        else {
            damageFeedbackRightTarget = Mathf.Clamp01(damageFeedbackRightTarget + (damageFeedbackAlertModeActive ? damageFeedbackValuePerHit*2 : damageFeedbackValuePerHit) + damageFeedbackRightCustomOffset);
        }
        
        switch (TFE.gamePlay.shields) {
            case 2: {
                damageFeedbackShieldControllerTarget = 0.5f;
            }
            break;
            case 1: {
                damageFeedbackShieldControllerTarget = 0.25f;
            }
            break;
            // With no shields left, the level drops to 0 and alert mode also raises the decay
            // floor and doubles the amount added by later hits.
            case 0: {
                damageFeedbackShieldControllerTarget = 0f;
                ActivateDamageFeedbackAlertMode(true);
            }
            break;
        }
    }

    /// <summary>
    /// Switching on kicks any idle side so both light up even if only one was hit, and fades the
    /// mask colour to the inactive colour over 2 seconds. Switching off resets the floor to 0 and
    /// fades back to the active colour.
    /// </summary>
    void ActivateDamageFeedbackAlertMode(bool activate) {

        if (activate) {
            damageFeedbackMinCurrentValue = 0.3f;
            if (damageFeedbackRightTarget == 0) {
                damageFeedbackRightTarget += damageFeedbackValuePerHit + damageFeedbackRightCustomOffset;
            }
            if (damageFeedbackLeftTarget == 0) {
                damageFeedbackLeftTarget += damageFeedbackValuePerHit;
            }
            damageFeedbackMat.DOColor(damageFeedbackShieldInactiveColor, damageFeedbackColorId, 2f);
        }
        else {
            damageFeedbackMinCurrentValue = 0f;
            damageFeedbackMat.DOColor(damageFeedbackShieldActiveColor, damageFeedbackColorId, 2f);
        }

        damageFeedbackAlertModeActive = activate;
    }

    /// <summary>
    /// Leaves alert mode and sends the shield level back up to 1 at the increasing speed.
    /// </summary>
    public void ActivateDamageFeedbackShield() {
        ActivateDamageFeedbackAlertMode(false);
        damageFeedbackShieldControllerTarget = 1f;
    }

    public MeshRenderer nukeExplosionFeedbackMR;
    public Color nukeExplosionFeedbackColor;
    
    public MeshRenderer laserExplosionFeedbackMR;
    public Color laserExplosionFeedbackColor;
    
    public MeshRenderer timeStopFeedbackMR;
    public Color timeStopFeedbackColor;

    private Material nukeExplosionFeedbackMat;
    private Material laserExplosionFeedbackMat;
    private Material timeStopFeedbackMat;

    private float nukeExplosionFeedbackValue;
    private bool animatingNukeExplosionFeedback;

    private float laserExplosionFeedbackLeftValue;
    private float laserExplosionFeedbackRightValue;
    /// <summary>
    /// Counts laser flashes still in their tween chain; the laser material keeps being updated
    /// while this is above 0.
    /// </summary>
    private int runningLaserExplosionFeedbacks;

    private float timeStopFeedbackValue;
    private bool animatingTimeStopFeedback;

    private int feedbackColorId;
    private int feedbackLeftId;
    private int feedbackRightId;
    private int feedbackDistortionId;
    
    /// <summary>
    /// Uses the same _left/_right names as the damage mask but writes them on separate materials.
    /// Time stop gets a fixed distortion of 0.35, while the two explosion flashes get none.
    /// </summary>
    void InitializePowerUpsFeedback() {

        feedbackColorId = Shader.PropertyToID("_mainColor");
        feedbackLeftId = Shader.PropertyToID("_left");
        feedbackRightId = Shader.PropertyToID("_right");
        feedbackDistortionId = Shader.PropertyToID("_distortionAmount");

        nukeExplosionFeedbackMat = nukeExplosionFeedbackMR.material;
        laserExplosionFeedbackMat = laserExplosionFeedbackMR.material;
        timeStopFeedbackMat = timeStopFeedbackMR.material;
        
        nukeExplosionFeedbackMat.SetColor(feedbackColorId, nukeExplosionFeedbackColor);
        nukeExplosionFeedbackMat.SetFloat(feedbackDistortionId, 0f);
        
        laserExplosionFeedbackMat.SetColor(feedbackColorId, laserExplosionFeedbackColor);
        laserExplosionFeedbackMat.SetFloat(feedbackDistortionId, 0f);
        
        timeStopFeedbackMat.SetColor(feedbackColorId, timeStopFeedbackColor);
        timeStopFeedbackMat.SetFloat(feedbackDistortionId, 0.35f);
    }

    void UpdatePowerUpsFeedback() {
        UpdateNukeExplosionFeedback();
        UpdateLaserExplosionFeedback();
        UpdateTimeStopFeedback();
    }

    /// <summary>
    /// Writes the one tweened value to both sides while the flash runs. The flag is cleared only
    /// when the fade-out tween completes.
    /// </summary>
    void UpdateNukeExplosionFeedback() {
        if (!animatingNukeExplosionFeedback) return;
        nukeExplosionFeedbackMat.SetFloat(feedbackLeftId, nukeExplosionFeedbackValue);
        nukeExplosionFeedbackMat.SetFloat(feedbackRightId, nukeExplosionFeedbackValue);
    }

    /// <summary>
    /// Ramps the flash to 1 in 0.1 s, holds for 0.5 s, then fades to 0 over 4 s. Each tween starts
    /// from the current value, so a repeat call during a fade ramps up from wherever the value is.
    /// </summary>
    public void AnimateNukeExplosionFeedback() {
        
        animatingNukeExplosionFeedback = true;

        // increase value
        DOTween.To(()=> nukeExplosionFeedbackValue, x=> nukeExplosionFeedbackValue = x, 1f, .1f)
            .SetEase(Ease.InCubic)
            .OnComplete(()=> {
                // decrease value
                DOTween.To(()=> nukeExplosionFeedbackValue, x=> nukeExplosionFeedbackValue = x, 0f, 4f)
                    .SetDelay(.5f)
                    .SetEase(Ease.OutCubic)
                    .OnComplete(()=> animatingNukeExplosionFeedback = false);
            });
    }

    void UpdateLaserExplosionFeedback() {
        if (runningLaserExplosionFeedbacks == 0) return;
        laserExplosionFeedbackMat.SetFloat(feedbackLeftId, laserExplosionFeedbackLeftValue);
        laserExplosionFeedbackMat.SetFloat(feedbackRightId, laserExplosionFeedbackRightValue);
    }

    /// <summary>
    /// Follows the same 0.1 s / 0.5 s / 4 s curve as the nuke flash but on one side only, so left
    /// and right flashes can overlap independently.
    /// </summary>
    public void AnimateLaserExplosionFeedback(bool left) { 
        
        // Each flash is counted while it runs, so the material updates until the last one, of
        // either side, has finished.
        runningLaserExplosionFeedbacks++;

        if (left) {

            // increase left value
            DOTween.To(()=> laserExplosionFeedbackLeftValue, x=> laserExplosionFeedbackLeftValue = x, 1f, .1f)
                .SetEase(Ease.InCubic)
                .OnComplete(()=> {
                    // decrease left value
                    DOTween.To(()=> laserExplosionFeedbackLeftValue, x=> laserExplosionFeedbackLeftValue = x, 0f, 4f)
                        .SetDelay(.5f)
                        .SetEase(Ease.OutCubic)
                        .OnComplete(()=> runningLaserExplosionFeedbacks--);
                });
            
        } else {
            
            // increase right value
            DOTween.To(()=> laserExplosionFeedbackRightValue, x=> laserExplosionFeedbackRightValue = x, 1f, .1f)
                .SetEase(Ease.InCubic)
                .OnComplete(()=> {
                    // decrease right value
                    DOTween.To(()=> laserExplosionFeedbackRightValue, x=> laserExplosionFeedbackRightValue = x, 0f, 4f)
                        .SetDelay(.5f)
                        .SetEase(Ease.OutCubic)
                        .OnComplete(()=> runningLaserExplosionFeedbacks--);
                });

            
        }
    }

    void UpdateTimeStopFeedback() {
        if (!animatingTimeStopFeedback) return;
        timeStopFeedbackMat.SetFloat(feedbackLeftId, timeStopFeedbackValue);
        timeStopFeedbackMat.SetFloat(feedbackRightId, timeStopFeedbackValue);
    }

    /// <summary>
    /// Fades the time-stop overlay in over 0.2 s or out over 1 s. The flag keeps Update writing the
    /// value until that tween completes, after which the material keeps its last value.
    /// </summary>
    public void AnimateTimeStopFeedback(bool on) {
        
        animatingTimeStopFeedback = true;
        if (on) {
            DOTween.To(()=> timeStopFeedbackValue, x=> timeStopFeedbackValue = x, 1f, .2f)
                .SetEase(Ease.InCubic)
                .OnComplete(()=> animatingTimeStopFeedback = false);
        }
        else {
            DOTween.To(()=> timeStopFeedbackValue, x=> timeStopFeedbackValue = x, 0f, 1f)
                .OnComplete(()=> animatingTimeStopFeedback = false);
        }
        
        
    }

    private PrefabSettings prefabSettings;

	/// <summary>
	/// Caches the prefab settings used by the spawn methods and registers a "Circle" end cap for
	/// Vectrosity lines from the settings textures. It then builds both feedback systems.
	/// </summary>
	void Start () {

        prefabSettings = Settings<PrefabSettings>.instance;
        
        VectorLine.SetEndCap("Circle", EndCap.Front, Settings<TFESettings>.instance.lineTex, Settings<TFESettings>.instance.frontTex);

        InitializeDamageFeedback();
        InitializePowerUpsFeedback();
	}

    /// <summary>
    /// Damage feedback is updated before the power-up flashes each frame; the two write to
    /// different materials.
    /// </summary>
    void Update() {

        UpdateDamageFeedback();
        UpdatePowerUpsFeedback();
    }

    /// <summary>
    /// Gives the explosion a slow horizontal drift along the line from originP to targetP, ignoring
    /// height. E.g. originP (0,5,0) and targetP (3,0,4) give direction (0.6,0,0.8) and velocity
    /// (0.36,0,0.48). If the two points share x and z, the direction is zero and the explosion
    /// stays put.
    /// </summary>
    public void SpawnExplosionAt(Vector3 targetPosition, Vector3 originP, Vector3 targetP, float scale = 1f) {

        if (Settings<ForieroSettings>.instance.debug) {
            Debug.LogFormat("#VFX# Explosion");
        }

        // Picks a random prefab from the "vfx_explosions" list. The chosen prefab needs a
        // Rigidbody, since velocity is set here and cleared on despawn.
        Transform explosionPrefab = prefabSettings.RandomPrefabItem("vfx_explosions").prefab.transform;
        Transform explosionT = PoolManager.Pools["VFX"].Spawn(explosionPrefab, targetPosition, Quaternion.identity);
        explosionT.localScale = Vector3.one * scale;
		
		Vector3 driftDirection = (new Vector3(targetP.x, 0f, targetP.z) - new Vector3(originP.x, 0f, originP.z)).normalized;
        explosionT.GetComponent<Rigidbody>().velocity = 0.6f * driftDirection;
        StartCoroutine(DespawnVFXCO(explosionT, 3));
    }

    public void SpawnExplosionAt(Vector3 targetPosition, Vector3 speed, float scale = 1f) {

        if (Settings<ForieroSettings>.instance.debug) {
            Debug.LogFormat("#VFX# Explosion");
        }

        Transform explosionPrefab = prefabSettings.RandomPrefabItem("vfx_explosions").prefab.transform;
        Transform explosionT = PoolManager.Pools["VFX"].Spawn(explosionPrefab, targetPosition, Quaternion.identity);
        explosionT.localScale = Vector3.one * scale;
        // The explosion moves at twice the given velocity.
        explosionT.GetComponent<Rigidbody>().velocity = 2f * speed;
        StartCoroutine(DespawnVFXCO(explosionT, 3));
    }

    /// <summary>
    /// Sets no velocity. A reused pooled instance still starts at rest because despawning zeroes
    /// it.
    /// </summary>
    public void SpawnExplosionAt(Vector3 targetPosition, float scale = 1f) {

        if (Settings<ForieroSettings>.instance.debug) {
            Debug.LogFormat("#VFX# Explosion");
        }

        Transform explosionPrefab = prefabSettings.RandomPrefabItem("vfx_explosions").prefab.transform;
		Transform explosionT = PoolManager.Pools["VFX"].Spawn(explosionPrefab, targetPosition, Quaternion.identity);
		explosionT.localScale = Vector3.one * scale;
        StartCoroutine(DespawnVFXCO(explosionT, 3));
    }

    /// <summary>
    /// Waits the delay in scaled game time, then zeroes the Rigidbody velocity so the instance
    /// doesn't keep drifting when the pool hands it out again. Finally it returns the instance to
    /// the "VFX" pool.
    /// </summary>
    IEnumerator DespawnVFXCO(Transform vfxT, float delay) {
        yield return new WaitForSeconds(delay);
        vfxT.GetComponent<Rigidbody>().velocity = Vector3.zero;
        PoolManager.Pools["VFX"].Despawn(vfxT);
    }

}
