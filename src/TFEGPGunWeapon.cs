/*
 * Derives from TFEGPWeapon without adding or overriding any member.
 */
using UnityEngine;
using SRF;

public class TFEGPGunWeapon : TFEGPWeapon {


}
