// A mission scene's objects and its prefabs, built in code as the scene would hold them (art is blank): camera, the player's
// brain ship with its power-ups (the laser's beams, the shield's box), the HUD with its state machines, the mission manager (TFEGP), the wave manager with a small mission asset,
// the spawning manager with the ship movement trees, background, effects, pools and prefabs, and the three zone colliders
// in front of the player, with the asteroid, capsule, crystal and bullet prefabs, a frigate whose turret socket takes a gun
// or a shield generator, and a mothership. The state machines the scene's designer
// drew are reduced to what the game's classes rely on: the TV plays the mission's end by telling TFEGP the mission is
// completed, the atom bomb's Fire state sets it off, a crystal flies to the HUD and is consumed, a bullet launched flies
// at the player, and a fighter that shoots, or a frigate's gun, fires one bullet when it reaches Area2.
// The tests compile this file too, where the name TFE stands for the game's static class through the alias game.
#if TESTS
extern alias game;
#endif
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Movement;
using HutongGames.PlayMaker;
using PathologicalGames;
using SRF.Components;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using WelraNo.Settings;
#if TESTS
namespace TFE.Tests {
using TFE = game::TFE;
#endif

public static class MissionScene
{
    // The mission asset: one wave of fighters that seek the player, with the asteroids, capsules and crystals given, no boss.
    public static TFEGPMission Mission(int fighters, float timeBetweenShips, int asteroids = 0, int capsules = 0, int crystals = 0)
    {
        var mission = ScriptableObject.CreateInstance<TFEGPMission>();
        mission.missionType = TFEGPMission.MissionType.Boss;
        mission.asteroidsToSapwnMin = mission.asteroidsToSapwnMax = asteroids;
        mission.capsulesToSapwnMin = mission.capsulesToSapwnMax = capsules;
        mission.crystalsToSpawnMin = mission.crystalsToSpawnMax = crystals;
        mission.gameMusicId = "GAME_2";
        mission.rocketIDsAllowed = new TFEGPMission.ProjectileIDs[0];
        mission.mineIDsAllowed = new TFEGPMission.ProjectileIDs[0];
        mission.bossWave = new List<TFEGPMission.TFEWaveSpawn>();
        mission.waves = new List<TFEGPMission.TFEWaveSpawn> { new TFEGPMission.TFEWaveSpawn { timeBetweenShips = timeBetweenShips, ships = new List<TFEGPMission.TFEWaveSpawnShip> {
            Fighter(fighters) } } };
        return mission;
    }

    public static TFEGPMission.TFEWaveSpawnShip Fighter(int amount = 1)
    {
        return new TFEGPMission.TFEWaveSpawnShip { shipType = TFE.EnemyType.Droid, subType = TFE.EnemySubType.Fighter, amount = amount, overwriteMovement = true, movementOverwriting = TFE.EnemyMovement.Seek };
    }

    public static void Build() { Build(Mission(3, 6, 1, 1, 1), true); }

    public static void Build(TFEGPMission mission) { Build(mission, false); }

    public static void Build(TFEGPMission mission, bool fightersShoot)
    {
        Make<Camera>("Main Camera").tag = "MainCamera";
        foreach (var pool in new[] { "Ships", "Projectiles", "BSProjectiles", "VFX", "TargetLines", "TargetMarks", "Collectables", "Turrets" })
            PoolManager.Pools.Create(pool);
        Settings<PrefabSettings>.instance.items.Clear(); // the settings asset outlives a scene (and a test)
        Prefab("droid_fighter", "Fighter", () => ShipPrefab(fightersShoot));
        Prefab("droid_frigate", "One", () => FrigatePrefab(0));
        Prefab("droid_frigate", "Two", () => FrigatePrefab(1));
        Prefab("droid_mothership", "Mothership", () => ShipPrefab(false));
        Prefab("droid_turret", "gun", GunPrefab);
        Prefab("droid_turret", "shield_0", () => ShieldPrefab(0));
        Prefab("droid_turret", "shield_2", () => ShieldPrefab(2));
        Prefab("collectables", "asteroid", AsteroidPrefab);
        Prefab("collectables", "capsule", CapsulePrefab);
        Prefab("collectables", "crystal", CrystalPrefab);
        Prefab("droids_bullet", "One", BulletPrefab);
        Prefab("", "rocket", () => Rocket().gameObject);
        Prefab("vfx_explosions", "explosion", () => Make<Rigidbody>("Explosion").gameObject);
        Prefab("bs_projectiles", "laser", () => Laser().gameObject);
        Prefab("bs_projectiles", "super_laser", () => Laser().gameObject);
        Prefab("bs_projectiles", "aadefend", AADefendLaser);
        Prefab("collectables", "targetMark", () => Make<TFEGPTargetMark>("TargetMark").gameObject);
        Prefab("bs_projectiles", "target_line", () => { var l = Make<TFEGPTargetLine>("TargetLine"); l.lineRenderer = l.gameObject.AddComponent<LineRenderer>(); return l.gameObject; });
        Prefab("collectables", "gp_text", () => Fsm(Make<Transform>("Text")).gameObject);

        var bs = Make<TFEGPBrainShip>("BrainShip");
        bs.tag = "Player";
        bs.transform.position = new Vector3(0, 0, -10);
        Trigger(bs.gameObject, new Vector3(4, 4, 2));
        bs.mainFSM = Fsm(bs); bs.hullFSM = Fsm(bs); bs.rocketLauncherFSM = Fsm(bs); bs.coreFSM = Fsm(bs); bs.shieldFSM = Fsm(bs); bs.cannonFSM = Fsm(bs);
        bs.atomBombFSM = Fsm(bs); bs.aaDefendLeftFSM = Fsm(bs); bs.aaDefendRightFSM = Fsm(bs); bs.antiRadarFSM = Fsm(bs);
        bs.laserLeftFSM = Fsm(bs); bs.laserRightFSM = Fsm(bs); bs.motorFSM = Fsm(bs);
        bs.engineParticleUtilities = Make<TFEGPParticleUtilities>("Engine", bs.transform);
        bs.cannonT = Make<Transform>("Cannon", bs.transform);
        bs.leftCannonT = Make<Transform>("LeftCannon", bs.cannonT);
        bs.rightCannonT = Make<Transform>("RightCannon", bs.cannonT);
        bs.leftRocketLauncherT = Make<Transform>("LeftLauncher", bs.transform);
        bs.rightRocketLauncherT = Make<Transform>("RightLauncher", bs.transform);
        bs.bsSpine = Make<TFEGPBrainShipSpine>("Spine", bs.transform);
        bs.aadefendPowerUp = Make<TFEGPBrainShipAADefend>("AADefend", bs.transform);
        bs.aadefendPowerUp.leftLaserT = Make<Transform>("LeftLaser", bs.aadefendPowerUp.transform);
        bs.aadefendPowerUp.rightLaserT = Make<Transform>("RightLaser", bs.aadefendPowerUp.transform);
        bs.aadefendPowerUp.shootingDuration = 1;
        bs.antiradarPowerUp = Make<TFEGPBrainShipAntiradar>("Antiradar", bs.transform);
        bs.shieldPowerUp = Make<TFEGPBrainShipShield>("Shield", bs.transform);
        Trigger(bs.shieldPowerUp.gameObject, new Vector3(8, 8, 6)); // wider than the ship, so it meets a word first
        bs.timeStopPowerUp = Make<TFEGPBrainShipTimeStop>("TimeStop", bs.transform);
        var laser = bs.laserPowerUp = Make<TFEGPBrainShipLaser>("Laser", bs.transform);
        laser.laserAnimator = laser.gameObject.AddComponent<Animator>();
        laser.leftLaserT = Make<Transform>("LeftLaser", laser.transform);
        laser.rightLaserT = Make<Transform>("RightLaser", laser.transform);
        laser.laserBGLineRenderer = Make<LineRenderer>("BeamBackground", laser.transform);
        laser.laserLineRenderer = Make<LineRenderer>("Beam", laser.transform);
        laser.chargingPS = Make<ParticleSystem>("Charging", laser.transform);
        laser.explosionPS = Make<ParticleSystem>("Explosion", laser.transform);
        bs.atomBombPowerUp = Make<TFEGPBrainShipAtomBomb>("AtomBomb", bs.transform);
        bs.atomBombFSM.AddState("Idle");
        bs.atomBombFSM.AddState("Fire", new Detonate());
        bs.atomBombFSM.AddTransition("Idle", "FIRE", "Fire");
        bs.atomBombFSM.AddTransition("Fire", "FINISHED", "Idle");
        bs.OnDestroyed = new UnityEvent();
        bs.OnDamageReceived = new UnityEvent();

        // The zones in front of the player: Area1 where enemies start fighting, Area3 the closest.
        for (int i = 1; i <= 3; i++)
        {
            var area = new GameObject("Area" + i);
            area.transform.position = new Vector3(0, 0, 20 - 8 * i);
            Trigger(area, new Vector3(60, 10, 1), false);
        }

        var ui = Make<TFEGPUI>("UI");
        ui.mainFSM = Fsm(ui); ui.crystalsFSM = Fsm(ui);
        ui.OnPause = new UnityEvent(); ui.OnUnpause = new UnityEvent();
        ui.uiLeft = Make<TFEGPUILeft>("Left", ui.transform);
        ui.uiLeft.shotsFSM = Fsm(ui.uiLeft); ui.uiLeft.redLightsFSM = Fsm(ui.uiLeft);
        ui.uiLeft.redLightsFSM.AddState("Off"); ui.uiLeft.redLightsFSM.AddState("Hit"); ui.uiLeft.redLightsFSM.AddGlobalTransition("HIT", "Hit");
        ui.uiLeft.atomBombFSM = Fsm(ui.uiLeft); ui.uiLeft.laserFSM = Fsm(ui.uiLeft); ui.uiLeft.timeStopFSM = Fsm(ui.uiLeft);
        ui.uiLeft.atomBombTimerFSM = Fsm(ui.uiLeft); ui.uiLeft.laserTimerFSM = Fsm(ui.uiLeft); ui.uiLeft.timeStopTimerFSM = Fsm(ui.uiLeft);
        ui.uiRight = Make<TFEGPUIRight>("Right", ui.transform);
        ui.uiRight.coreControlFSM = Fsm(ui.uiRight); ui.uiRight.hitControlFSM = Fsm(ui.uiRight);
        ui.uiRight.antiRadarFSM = Fsm(ui.uiRight); ui.uiRight.aaDefenseFSM = Fsm(ui.uiRight);
        ui.uiRight.antiradarTimerFSM = Fsm(ui.uiRight); ui.uiRight.aaDefendTimerFSM = Fsm(ui.uiRight);
        ui.uiMission = Make<TFEGPUIMission>("Mission", ui.transform);
        ui.uiMission.mainFSM = Fsm(ui.uiMission); ui.uiMission.missionFSM = Fsm(ui.uiMission); ui.uiMission.missionTextFSM = Fsm(ui.uiMission);
        ui.uiMission.missionText = Make<TMPro.TextMeshProUGUI>("MissionText", ui.uiMission.transform);
        ui.uiDisplay = Make<TFEGPUIDisplay>("Display", ui.transform);
        ui.uiDisplay.missionStatusFSM = Fsm(ui.uiDisplay);
        ui.uiTV = Make<TFEGPUITV>("TV", ui.transform);
        ui.uiTV.tvFSM = Fsm(ui.uiTV);
        ui.uiTV.tvFSM.FsmVariables.GetFsmInt("level");
        ui.uiTV.tvFSM.AddState("Idle");
        ui.uiTV.tvFSM.AddState("End", new CompleteMission());
        ui.uiTV.tvFSM.AddTransition("Idle", "MISSION_END", "End");

        var gp = Make<TFEGP>("GamePlay");
        gp.ui = ui;
        bs.OnDamageReceived.AddListener(gp.UIHit); // the hit lights
        gp.activeShips = new List<TFEGPShip>();
        gp.timeRestrainedShips = new List<TFEGPShip>();
        gp.activeCapsules = new List<TFEGPCapsule>();
        gp.activeProjectiles = new List<TFEGPProjectile>();
        Fsm(gp).AddState("Intro", new EndIntro());

        var waves = Make<TFEGPWaveManager>("WaveManager");
        waves.missions = new List<TFEGPMission> { mission };
        waves.testUIGO = new GameObject("TestUI");
        waves.OnBossStage = new UnityEvent();

        var spawning = Make<TFEGPSpawningManager>("Spawning");
        spawning.screenRatioRef = 1;
        spawning.halfHorizontalSizeRef = 6;
        spawning.zSpawningPoint = 30;
        spawning.zMovementStartingPoint = 24;
        spawning.enteringScreenTime = 1;
        var reference = ScriptableObject.CreateInstance<ExternalBehaviorTree>();
        reference.BehaviorSource.RootTask = new BehaviorTreeReference();
        reference.SetVariable("Speed", new SharedFloat());
        reference.SetVariable("PlayerTargetGO", new SharedGameObject());
        var seek = ScriptableObject.CreateInstance<ExternalBehaviorTree>();
        seek.BehaviorSource.RootTask = new Seek();
        spawning.btreference = reference;
        spawning.ExternalMovementBehaviorTrees = new ExternalBehaviorTree[] { seek };

        Make<MeshRenderer>("Background").gameObject.AddComponent<TFEGPBackground>();
        var vfx = Make<TFEGPVfx>("Vfx");
        vfx.damageFeedbackMR = Make<MeshRenderer>("Damage");
        vfx.damageFeedbackMaskAC = AnimationCurve.Linear(0, 0, 1, 1);
        vfx.damageFeedbackIncreasingSpeed = 4;
        vfx.damageFeedbackDecreasingSpeed = 1;
        vfx.nukeExplosionFeedbackMR = Make<MeshRenderer>("Nuke");
        vfx.laserExplosionFeedbackMR = Make<MeshRenderer>("LaserExplosion");
        vfx.timeStopFeedbackMR = Make<MeshRenderer>("TimeStopFeedback");
    }

    // An enemy fighter: blank skeleton with the skins, a trigger box, a navigation agent, one part with one word; one that
    // shoots fires a bullet from Area2 on.
    static GameObject ShipPrefab(bool shoots)
    {
        var ship = Enemy<TFEGPShip>("Fighter", 4, true);
        ship.navMeshAgent = ship.gameObject.AddComponent<NavMeshAgent>();
        Skeleton(ship);
        if (shoots)
        {
            ship.fsm.AddState("Fly", new AwaitZone { zone = TFEZone.Zones.Zone2 });
            ship.fsm.AddState("Shoot", new HutongGames.PlayMaker.Actions.TFEShootProjectileAction { projectileToShoot = TFE.EnemyProjectile.Bullet });
            ship.fsm.AddState("Shot");
            ship.fsm.AddTransition("Fly", "FINISHED", "Shoot");
            ship.fsm.AddTransition("Shoot", "FINISHED", "Shot");
        }
        return ship.gameObject;
    }

    // A frigate: a fighter's body with a turret socket whose part carries a word of its own and plays its animations on the
    // frigate's skeleton (frigate Two's socket has a shield battery); the spawning manager mounts a gun or a shield from the
    // turret pool on it.
    static GameObject FrigatePrefab(int shieldBatteries)
    {
        var frigate = ShipPrefab(false).GetComponent<TFEGPShip>();
        frigate.name = "Frigate";
        var turret = Part<TFEGPObjectTurret>("Turret", Make<Transform>("Socket", frigate.transform), 3);
        turret.shieldBatteries = shieldBatteries;
        frigate.turrets = new List<TFEGPObjectTurret> { turret };
        foreach (var name in new[] { "turret/active", "turret/function1", "turret/destroy" })
            frigate.GetComponent<Spine.Unity.SkeletonAnimation>().skeletonDataAsset.GetSkeletonData(true).Animations.Add(new Spine.Animation(name, 0.5f));
        turret.spineAnimation = turret.gameObject.AddComponent<TFESpineAnimation>();
        turret.spineAnimation.findIn = WelraNo.Spine.SpineExtensions.FindIn.Parent;
        turret.spineAnimation.partName = "turret";
        frigate.layersRef[0].parts.Add(turret);
        foreach (var word in frigate.GetComponentsInChildren<TFEGPWord>()) word.gameObject.SetActive(false); // shown as its layer opens
        return frigate.gameObject;
    }

    // A turret's gun: from Area2 on it turns its barrel to the player and fires a bullet; its light shows its socket's shield
    // battery on, then consumed.
    static GameObject GunPrefab()
    {
        var gun = Make<TFEGPGunWeapon>("Gun");
        gun.OnDestroyedUE = new UnityEvent();
        Skeleton(gun.gameObject);
        var barrel = Make<Transform>("Barrel", gun.transform);
        gun.shildFSM = Fsm(Make<Transform>("ShieldLight", gun.transform));
        gun.shildFSM.AddState("Off");
        gun.shildFSM.AddState("On");
        gun.shildFSM.AddState("Consumed");
        gun.shildFSM.AddTransition("Off", "TURN_ON", "On");
        gun.shildFSM.AddTransition("On", "BATERRY_CONSUMED_1", "Consumed");
        var fsm = Fsm(gun);
        fsm.AddState("Wait", new AwaitZone { zone = TFEZone.Zones.Zone2 });
        fsm.AddState("Fire", new HutongGames.PlayMaker.Actions.TFETurretLookAtAction { boneToOverride = new FsmGameObject { Value = barrel.gameObject } },
            new HutongGames.PlayMaker.Actions.TFEShootProjectileAction { projectileToShoot = TFE.EnemyProjectile.Bullet });
        fsm.AddTransition("Wait", "FINISHED", "Fire");
        return gun.gameObject;
    }

    // A shield generator (easy: no batteries; medium: two, each taking a hit and showing its recharge): while it stands its
    // ship's other words are protected.
    static GameObject ShieldPrefab(int batteries)
    {
        var shield = Make<TFEGPShieldWeapon>("Shield");
        shield.OnDestroyedUE = new UnityEvent();
        shield.batteries = batteries;
        shield.rechargeTime = 1;
        shield.bateriesFSMs = new List<PlayMakerFSM>();
        for (int i = 0; i < batteries; i++) shield.bateriesFSMs.Add(Fsm(Make<Transform>("Battery" + i, shield.transform)));
        Skeleton(shield.gameObject);
        Fsm(shield);
        return shield.gameObject;
    }

    // An asteroid thrown at the player; its size sets its words.
    static GameObject AsteroidPrefab()
    {
        var asteroid = Enemy<TFEGPAsteroid>("Asteroid", 1, false);
        asteroid.rb = asteroid.GetComponent<Rigidbody>();
        asteroid.amplitudeVariation = 30;
        return asteroid.gameObject;
    }

    // A capsule that drifts down the screen beside the player.
    static GameObject CapsulePrefab()
    {
        var capsule = Enemy<TFEGPCapsule>("Capsule", 3, false);
        capsule.speedClosed = 2;
        capsule.speedOpened = 3;
        return capsule.gameObject;
    }

    // A crystal flies to the HUD's counter once it appears and is consumed there.
    static GameObject CrystalPrefab()
    {
        var crystal = Make<TFEGPCrystal>("Crystal");
        crystal.fsm = Fsm(crystal);
        crystal.fsm.AddState("Idle");
        crystal.fsm.AddState("Collect", new Collect());
        crystal.fsm.AddTransition("Idle", "INIT", "Collect");
        crystal.textColor = Color.cyan;
        return crystal.gameObject;
    }

    // An enemy bullet: once launched it flies at the player's ship.
    static GameObject BulletPrefab()
    {
        var bullet = Enemy<TFEGPProjectile>("Bullet", 1, true);
        bullet.projectileType = TFE.EnemyProjectile.Bullet;
        bullet.speed = 8;
        bullet.OnWordReady = new UnityEvent();
        Skeleton(bullet);
        bullet.fsm.AddState("Idle");
        bullet.fsm.AddState("Fire", new Reload(), new HutongGames.PlayMaker.Actions.TFEProjectileFireAction());
        bullet.fsm.AddTransition("Idle", "INIT", "Fire");
        return bullet.gameObject;
    }

    // An enemy's body: a trigger box (on a kinematic body, or one that its velocity moves), its state machine, its events and
    // one part with a word of the given length.
    internal static T Enemy<T>(string name, int length, bool kinematic) where T : TFEGPObject
    {
        var enemy = Make<T>(name);
        enemy.tag = "Destroyable";
        Trigger(enemy.gameObject, new Vector3(1, 1, 1));
        enemy.GetComponent<Rigidbody>().isKinematic = kinematic;
        enemy.fsm = Fsm(enemy);
        enemy.OnDestroyed = new UnityEvent();
        enemy.OnEnterZone1 = new UnityEvent(); enemy.OnEnterZone2 = new UnityEvent(); enemy.OnEnterZone3 = new UnityEvent();

        enemy.layersRef = new List<TFEGPObject.Layer> { new TFEGPObject.Layer { parts = new List<TFEGPObjectPart> { Part<TFEGPObjectPart>("Part", enemy.transform, length) } } };
        return enemy;
    }

    // A part of an enemy with a word of the given length.
    static T Part<T>(string name, Transform parent, int length) where T : TFEGPObjectPart
    {
        var part = Make<T>(name, parent);
        part.OnDestroyedUE = new UnityEvent();
        var word = Make<TFEGPWord>("Word", part.transform);
        word.length = length;
        word.initialState = TFE.WordState.Active;
        word.tmp = Make<TMPro.TextMeshPro>("Text", word.transform);
        word.tmpBackground = Make<SpriteRenderer>("Background", word.transform);
        word.backgroundRect = Make<RectTransform>("BackgroundRect", word.transform);
        word.startingPointRect = Make<RectTransform>("StartingPoint", word.transform);
        word.partPositionT = Make<Transform>("PartPosition", part.transform);
        word.wordPositionT = Make<Transform>("WordPosition", part.transform);
        part.word = word;
        return part;
    }

    // A blank skeleton with the enemy skins.
    static void Skeleton(TFEGPObject enemy) { enemy.tfeSpineSkeleton = Skeleton(enemy.gameObject); }

    static TFESpineSkeleton Skeleton(GameObject go)
    {
        var data = new Spine.SkeletonData();
        foreach (TFE.EnemySkin skin in Enum.GetValues(typeof(TFE.EnemySkin))) data.Skins.Add(new Spine.Skin(skin.ToString().ToLower()));
        var asset = ScriptableObject.CreateInstance<Spine.Unity.SkeletonDataAsset>();
        asset.InitializeWithData(data);
        go.AddComponent<Spine.Unity.SkeletonAnimation>().skeletonDataAsset = asset;
        return go.AddComponent<TFESpineSkeleton>();
    }

    // The player's anti-air beam that shoots a projectile down.
    static GameObject AADefendLaser()
    {
        var laser = Make<TFEGPBrainShipAADefendLaser>("AADefendLaser");
        laser.laserBGLineRenderer = Make<LineRenderer>("BeamBackground", laser.transform);
        laser.laserLineRenderer = Make<LineRenderer>("Beam", laser.transform);
        laser.shootPS = Make<ParticleSystem>("Shot", laser.transform);
        laser.explosionPS = Make<ParticleSystem>("Explosion", laser.transform);
        laser.animator = laser.gameObject.AddComponent<Animator>();
        return laser.gameObject;
    }

    static TFEGPBrainShipProjectile Laser()
    {
        var laser = Make<TFEGPBrainShipProjectile>("Laser");
        laser.projectileType = TFEGPBrainShipProjectile.ProjectileType.Laser;
        laser.baseSpeed = 40;
        laser.collisionDistance = 0.95f;
        return laser;
    }

    internal static TFEGPBrainShipProjectile Rocket()
    {
        var rocket = Make<TFEGPBrainShipProjectile>("Rocket");
        rocket.projectileType = TFEGPBrainShipProjectile.ProjectileType.Rocket;
        rocket.baseSpeed = 20;
        rocket.speedCurve = AnimationCurve.Linear(0, 1, 1, 1);
        rocket.collisionDistance = 0.95f;
        return rocket;
    }

    static void Trigger(GameObject go, Vector3 size, bool body = true)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        if (body) go.AddComponent<Rigidbody>().isKinematic = true;
    }

    internal static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    internal static PlayMakerFSM Fsm(Component owner) { return owner.gameObject.AddComponent<PlayMakerFSM>(); }

    internal static void Prefab(string category, string id, Func<GameObject> build)
    {
        Settings<PrefabSettings>.instance.items.Add(new PrefabItem { id = id, category = category, prefab = EngineHost.Prefab(build) });
    }

    // The movement tree the scene's designer drew for Seek: head for the player's ship (the tree's PlayerTargetGO, or the
    // variable named) at the ship's speed.
    internal class Seek : NavMeshMovement
    {
        public SharedGameObject target;

        public Seek(string targetName = "PlayerTargetGO") { target = new SharedGameObject { Name = targetName }; speed = new SharedFloat { Name = "Speed" }; }

        public override TaskStatus OnUpdate()
        {
            if (navMeshAgent.enabled) SetDestination(target.Value.transform.position);
            return TaskStatus.Running;
        }
    }

    // The intro cinematic hands over to the brain ship and the HUD when it ends, after the scene's first frame.
    class EndIntro : FsmStateAction
    {
        public override void OnUpdate()
        {
            SRSingleton<TFEGP>.Instance.InitBS();
            SRSingleton<TFEGP>.Instance.InitUI();
            Finish();
        }
    }

    // The atom bomb's Fire state: its cooldown starts and it goes off.
    class Detonate : FsmStateAction
    {
        public override void OnEnter()
        {
            TFEGPBrainShip.Instance.atomBombPowerUp.StartCooldownTimer();
            TFEGPBrainShip.Instance.atomBombPowerUp.Explode();
            Finish();
        }
    }

    // A fighter, or its turret's gun, flies on until the fighter reaches the zone (in this life: a pooled one still holds its last zone until Area1).
    class AwaitZone : FsmStateAction
    {
        public TFEZone.Zones zone;

        public override void OnUpdate()
        {
            var enemy = Owner.GetComponentInParent<TFEGPObject>();
            if (enemy.inArea1 && enemy.currentZone == zone) Finish();
        }
    }

    // A bullet taken from the pool is whole again.
    class Reload : FsmStateAction
    {
        public override void OnEnter()
        {
            Fsm.Variables.GetFsmBool("Destroyed").Value = false;
            Finish();
        }
    }

    // The crystal's flight to the HUD (a frame here) ends in its consumption.
    class Collect : FsmStateAction
    {
        public override void OnUpdate()
        {
            Owner.GetComponent<TFEGPCrystal>().ConsumeCrystal();
            Finish();
        }
    }

    // The TV's mission-end animation hands the result to the mission manager once it has played (a frame here).
    class CompleteMission : FsmStateAction
    {
        public override void OnUpdate()
        {
            SRSingleton<TFEGP>.Instance.MissionCompleted();
            Finish();
        }
    }
}
#if TESTS
}
#endif
