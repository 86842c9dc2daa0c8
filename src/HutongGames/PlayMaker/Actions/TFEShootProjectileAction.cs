/*
 * Fires one enemy projectile from a ship, given either a TFEGPShip or a TFEGPWeapon whose ship is
 * used. The action fills in firing animation data, picks the UFO or Droid universe, and calls
 * ShootProjectile in one of four ways. Which call is used depends on whether a projectile id and a
 * starting-position object are set, and the action finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFEShootProjectileAction : FsmStateAction {

        [RequiredField]
        [Tooltip("Has to have a TFEGPShip or a TFEGPWeapon Component")]
        public FsmOwnerDefault gameObject;

        private GameObject go;
        private TFEGPShip ship;
        private TFEGPWeapon weapon;

        public global::TFE.EnemyProjectile projectileToShoot;

        public FsmGameObject shooterGO;
        [Tooltip("Set only if necessary")]
        public FsmBool isUFO;
        [Tooltip("Set only if necessary")]
        public FsmString projectileId;
        [Tooltip("Set only if necessary")]
        public FsmInt orderInLayer;
        [Tooltip("Set only if necessary")]
        public FsmBool orderRelativeToShip;
        [Tooltip("Set only if necessary")]
        public FsmGameObject startingPositionGO;

        [Tooltip("Set only if necessary")]
        public FsmBool overrideDefaultAnimationValues;
        public FsmFloat startingFiringDistance;
        public FsmFloat startingScale;

        public FsmFloat normalizedPointToNormalScale;

        public override void Reset() {
        }

        public override void OnEnter() {
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!go) {
                Finish();
                return;
            }

            global::TFEGPProjectile.FiringAnimationData animationData = new global::TFEGPProjectile.FiringAnimationData();

            // The shooter transform defaults to the target object when shooterGO is empty.
            animationData.shooterT = shooterGO.Value == null ? go.transform : shooterGO.Value.transform;

            // Without the override flag the defaults are a firing distance of 2, a scale of 1 and
            // a normal-scale point of 0, and the three inspector values are ignored.
            animationData.startingFiringDistance = overrideDefaultAnimationValues.Value ? startingFiringDistance.Value : 2f;
            animationData.startingScale = overrideDefaultAnimationValues.Value ? startingScale.Value : 1f;

            animationData.normalizedPointToNormalScale = overrideDefaultAnimationValues.Value ? normalizedPointToNormalScale.Value : 0f;

            ship = go.GetComponent<TFEGPShip>();

            // A weapon object falls back to the ship it belongs to.
            if (ship == null) {
                weapon = go.GetComponent<TFEGPWeapon>();
                ship = weapon.ship;
            }

            // An empty or null id is passed on as null.
            if (string.IsNullOrEmpty(projectileId.Value)) {

                if (startingPositionGO.Value == null) {
                    // Without a starting position, the sorting order is fixed at -10 and
                    // orderInLayer is ignored.
                    ship.ShootProjectile(isUFO.Value ? global::TFE.Universe.UFOs : global::TFE.Universe.Droids, projectileToShoot, animationData, null, -10);

                } else {
                    // With orderRelativeToShip set, orderInLayer is an offset from the first
                    // MeshRenderer found on the ship or its children: sortingOrder 5 plus offset 2
                    // gives 7. Otherwise orderInLayer is used as given.
                    ship.ShootProjectile(isUFO.Value ? global::TFE.Universe.UFOs : global::TFE.Universe.Droids, projectileToShoot, animationData, null, orderRelativeToShip.Value ? ship.GetComponentInChildren<MeshRenderer>().sortingOrder + orderInLayer.Value : orderInLayer.Value, startingPositionGO.Value.transform);

                }

            } else {
                if (startingPositionGO.Value == null) {
                    ship.ShootProjectile(isUFO.Value ? global::TFE.Universe.UFOs : global::TFE.Universe.Droids, projectileToShoot, animationData, projectileId.Value, -10);
                } else {
                    ship.ShootProjectile(isUFO.Value ? global::TFE.Universe.UFOs : global::TFE.Universe.Droids, projectileToShoot, animationData, projectileId.Value, orderRelativeToShip.Value ? ship.GetComponentInChildren<MeshRenderer>().sortingOrder + orderInLayer.Value : orderInLayer.Value, startingPositionGO.Value.transform);

                }
            }

            Finish();
        }
    }
}
