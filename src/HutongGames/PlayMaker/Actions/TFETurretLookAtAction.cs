/*
 * Turns a turret bone each frame so it faces the player on the x–z plane, until the weapon's
 * turret is destroyed. OnEnter caches the weapon and the player transform, and OnUpdate recomputes
 * the rotation from their positions.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFETurretLookAtAction : FsmStateAction {

        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(TFEGPWeapon))]
        public FsmOwnerDefault gameObject;

        public FsmGameObject boneToOverride;

        private GameObject go;
        private TFEGPWeapon weapon;

        private Transform playerT;

        public override void Reset() {}

        public override void OnEnter() {
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!go) {
                Finish();
                return;
            }

            weapon = go.GetComponent<TFEGPWeapon>();
            // The player transform is cached once, so later frames follow this same transform.
            playerT = SRF.Components.SRSingleton<TFEGP>.Instance.BS.transform;
        }

        public override void OnUpdate() {
            // The action stops once the turret is destroyed, leaving the bone at its last angle.
            if (weapon.objectTurret.destroyed) {
                Finish();
                return;
            }

            float diffX = playerT.position.x - weapon.transform.position.x;
            // Atan returns an angle between -90 and 90 degrees. When diffX is 0 and the z
            // difference is not, float division gives infinity, and Atan turns that into ±90
            // degrees.
            float angle = Mathf.Atan((playerT.position.z - weapon.transform.position.z) / (diffX)) * Mathf.Rad2Deg;
            // Adding or subtracting 90 according to which side the player is on covers the full
            // circle; a player straight along +x gives an angle of 0, so the z rotation is 90 plus
            // the ship's local y rotation.
            boneToOverride.Value.transform.localEulerAngles = new Vector3(0, 0, (diffX >= 0 ? angle + 90 : angle - 90) + weapon.ship.transform.localEulerAngles.y);
        }
    }
}
