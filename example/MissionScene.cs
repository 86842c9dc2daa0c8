// A mission scene's objects and its prefabs, built in code as the scene would hold them (art is blank): camera, the player's
// brain ship, the HUD with its state machines, the mission manager (TFEGP), the wave manager with a small mission asset,
// the spawning manager with the ship movement trees, background, effects, pools and prefabs, and the three zone colliders
// in front of the player. The state machines the scene's designer drew are reduced to what the game's classes rely on:
// the TV plays the mission's end by telling TFEGP the mission is completed.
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
    // The mission asset: one wave of fighters that seek the player, no asteroids, capsules, crystals or boss.
    public static TFEGPMission Mission(int fighters, float timeBetweenShips)
    {
        var mission = ScriptableObject.CreateInstance<TFEGPMission>();
        mission.missionType = TFEGPMission.MissionType.Boss;
        mission.gameMusicId = "GAME_2";
        mission.rocketIDsAllowed = new TFEGPMission.ProjectileIDs[0];
        mission.mineIDsAllowed = new TFEGPMission.ProjectileIDs[0];
        mission.bossWave = new List<TFEGPMission.TFEWaveSpawn>();
        mission.waves = new List<TFEGPMission.TFEWaveSpawn> { new TFEGPMission.TFEWaveSpawn { timeBetweenShips = timeBetweenShips, ships = new List<TFEGPMission.TFEWaveSpawnShip> {
            new TFEGPMission.TFEWaveSpawnShip { shipType = TFE.EnemyType.Droid, subType = TFE.EnemySubType.Fighter, amount = fighters, overwriteMovement = true, movementOverwriting = TFE.EnemyMovement.Seek } } } };
        return mission;
    }

    public static void Build() { Build(Mission(3, 6)); }

    public static void Build(TFEGPMission mission)
    {
        Make<Camera>("Main Camera").tag = "MainCamera";
        foreach (var pool in new[] { "Ships", "Projectiles", "BSProjectiles", "VFX", "TargetLines", "TargetMarks", "Collectables", "Turrets" })
            PoolManager.Pools.Create(pool);
        Prefab("droid_fighter", "Fighter", ShipPrefab);
        Prefab("", "rocket", () => Rocket().gameObject);
        Prefab("vfx_explosions", "explosion", () => Make<Rigidbody>("Explosion").gameObject);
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
        bs.leftRocketLauncherT = Make<Transform>("LeftLauncher", bs.transform);
        bs.rightRocketLauncherT = Make<Transform>("RightLauncher", bs.transform);
        bs.bsSpine = Make<TFEGPBrainShipSpine>("Spine", bs.transform);
        bs.aadefendPowerUp = Make<TFEGPBrainShipAADefend>("AADefend", bs.transform);
        bs.antiradarPowerUp = Make<TFEGPBrainShipAntiradar>("Antiradar", bs.transform);
        bs.shieldPowerUp = Make<TFEGPBrainShipShield>("Shield", bs.transform);
        bs.timeStopPowerUp = Make<TFEGPBrainShipTimeStop>("TimeStop", bs.transform);
        bs.laserPowerUp = Make<TFEGPBrainShipLaser>("Laser", bs.transform);
        bs.atomBombPowerUp = Make<TFEGPBrainShipAtomBomb>("AtomBomb", bs.transform);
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

    // An enemy fighter: blank skeleton with the skins, a trigger box, a navigation agent, one part with one word.
    static GameObject ShipPrefab()
    {
        var ship = Make<TFEGPShip>("Fighter");
        ship.tag = "Destroyable";
        Trigger(ship.gameObject, new Vector3(1, 1, 1));
        ship.fsm = Fsm(ship);
        ship.navMeshAgent = ship.gameObject.AddComponent<NavMeshAgent>();
        ship.OnDestroyed = new UnityEvent();
        ship.OnEnterZone1 = new UnityEvent(); ship.OnEnterZone2 = new UnityEvent(); ship.OnEnterZone3 = new UnityEvent();
        var data = new Spine.SkeletonData();
        foreach (TFE.EnemySkin skin in Enum.GetValues(typeof(TFE.EnemySkin))) data.Skins.Add(new Spine.Skin(skin.ToString().ToLower()));
        var asset = ScriptableObject.CreateInstance<Spine.Unity.SkeletonDataAsset>();
        asset.InitializeWithData(data);
        ship.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>().skeletonDataAsset = asset;
        ship.tfeSpineSkeleton = ship.gameObject.AddComponent<TFESpineSkeleton>();

        var part = Make<TFEGPObjectPart>("Part", ship.transform);
        part.OnDestroyedUE = new UnityEvent();
        var word = Make<TFEGPWord>("Word", part.transform);
        word.length = 4;
        word.initialState = TFE.WordState.Active;
        word.tmp = Make<TMPro.TextMeshPro>("Text", word.transform);
        word.tmpBackground = Make<SpriteRenderer>("Background", word.transform);
        word.backgroundRect = Make<RectTransform>("BackgroundRect", word.transform);
        word.startingPointRect = Make<RectTransform>("StartingPoint", word.transform);
        word.partPositionT = Make<Transform>("PartPosition", part.transform);
        word.wordPositionT = Make<Transform>("WordPosition", part.transform);
        part.word = word;
        ship.layersRef = new List<TFEGPObject.Layer> { new TFEGPObject.Layer { parts = new List<TFEGPObjectPart> { part } } };
        return ship.gameObject;
    }

    static TFEGPBrainShipProjectile Rocket()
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

    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static PlayMakerFSM Fsm(Component owner) { return owner.gameObject.AddComponent<PlayMakerFSM>(); }

    static void Prefab(string category, string id, Func<GameObject> build)
    {
        Settings<PrefabSettings>.instance.items.Add(new PrefabItem { id = id, category = category, prefab = EngineHost.Prefab(build) });
    }

    // The movement tree the scene's designer drew for Seek: head for the player's ship.
    class Seek : NavMeshMovement
    {
        public SharedGameObject target = new SharedGameObject { Name = "PlayerTargetGO" };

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
