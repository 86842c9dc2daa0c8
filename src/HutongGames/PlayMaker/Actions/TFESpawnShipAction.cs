/*
 * Spawns and launches enemy ships through TFEGPSpawningManager. The behavior depends on the chosen
 * Action. Spawn creates a ship from the owner ship and stores it in spawnedShip. Animate and
 * Activate move whatever spawnedShip holds and finish only when their DOTween tween completes, so
 * the state waits for the motion. RegularSpawn asks the manager for a normal wave-style spawn.
 * Spawn, Animate and Activate share spawnedShip, launchPosition and spawnPosition through FSM
 * variables, so separate states can chain them.
 */
using DG.Tweening;

namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFESpawnShipAction : FsmStateAction {
        public enum Action {
            Spawn,
            Animate,
            Activate,
            RegularSpawn
        }

        [RequiredField]
        [Tooltip("")]
        public FsmOwnerDefault gameObject;

        private GameObject go;
        /// <summary>
        /// Selects the branch in OnEnter; fields marked Spawn, Animate and so on are read only by
        /// their own branch.
        /// </summary>
        public Action action;

        // Spawn
        public FsmInt layerOrder;

        public FsmBool isUFO;
        public FsmString shipId;
        public FsmGameObject parent;
        public FsmGameObject spawnPosition;
        public FsmVector3 localEulerAngles;

        // Animate
        public FsmGameObject spawnedShip;

        public FsmGameObject launchPosition;

        public FsmFloat delay;
        public FsmFloat duration;
        public Ease ease;

        public FsmFloat launchDistance;

        private Vector3 targetLaunchedPosition;

        // Spawn
        public global::TFE.EnemyType shipType;

        public global::TFE.EnemySubType shipSubType;
        public global::TFE.EnemyMovement shipMovement;
        public FsmBool excludePlayerPosition;
        public FsmBool ignoreZoneEvents;

        public FsmFloat speedOverwrite;

        [Tooltip("between 0 and 1, represents the normalilzed x position of the spawning point, from left to right")]
        public FsmFloat xRelativePosition;

        public bool isBlack;
        public bool containsCrystal;

        public override void Reset() {
        }

        public override void OnEnter() {
            switch (action) {
                case Action.Spawn:

                    go = Fsm.GetOwnerDefaultTarget(gameObject);
                    // Spawn needs the owner, a spawn point and a parent; if any is missing it
                    // finishes without spawning.
                    if (!go || spawnPosition.Value == null || parent.Value == null) {
                        Finish();
                        return;
                    }

                    // The new ship takes the skin of the TFEGPShip on the owner and is placed at
                    // the spawn point's world position.
                    spawnedShip.Value = SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnShipFromShip(isUFO.Value, go.GetComponent<TFEGPShip>().objectSkin, parent.Value.transform, spawnPosition.Value.transform.position, localEulerAngles.Value, layerOrder.Value, shipId.Value);
                    Finish();
                    break;

                case Action.Animate:

                    if (spawnedShip.Value == null || launchPosition.Value == null) {
                        Finish();
                        return;
                    }

                    // Moves in the parent's local space to the launch point's local x and y, with
                    // z forced to 0.
                    spawnedShip.Value.transform.DOLocalMove(new Vector3(launchPosition.Value.transform.localPosition.x, launchPosition.Value.transform.localPosition.y, 0f), duration.Value, false)
                        .SetDelay(delay.Value)
                        .SetEase(ease)
                        .OnComplete(delegate { Finish(); });
                    break;

                case Action.Activate:

                    if (spawnedShip.Value == null) {
                        Finish();
                        return;
                    }
                    var ship = spawnedShip.Value.GetComponent<TFEGPShip>();

                    if (ship == null) {
                        Finish();
                        return;
                    }

                    // Pushes the ship launchDistance units along the line from the spawn point to
                    // the launch point. With spawn at (0,0,0), launch at (0,0,4) and distance 3,
                    // the direction is (0,0,1) and the target is 3 units further along z.
                    targetLaunchedPosition = spawnedShip.Value.transform.position + (launchPosition.Value.transform.position - spawnPosition.Value.transform.position).normalized * launchDistance.Value;

                    // The world y of the target is forced to 0.
                    spawnedShip.Value.transform.DOMove(new Vector3(targetLaunchedPosition.x, 0f, targetLaunchedPosition.z), duration.Value, false)
                        .SetEase(ease)
                        .OnComplete(delegate() {
                            // Movement and layers are set up only after the ship has landed on its
                            // launch position.
                            ship.ActivateMovement();
                            ship.InitializeLayers();
                            Finish();
                        });

                    break;

                case Action.RegularSpawn:


                    // Unset speedOverwrite and xRelativePosition are passed as 0 and -1.
                    SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(shipType, shipSubType, shipMovement, null, shipId.Value, isBlack, null, null, containsCrystal, false, false, null, null, excludePlayerPosition.Value, ignoreZoneEvents.Value, speedOverwrite.IsNone ? 0 : speedOverwrite.Value, xRelativePosition.IsNone ? -1 : xRelativePosition.Value);
                    Finish();
                    break;
            }
        }
    }
}
