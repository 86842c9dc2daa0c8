/*
 * On entry, sets one named float property on the material of the owner object's UI Image.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SRF.Components;

namespace HutongGames.PlayMaker.Actions {
	/// <summary>
	/// Game action.
	/// </summary>
	[ActionCategory("TFE")]
	public class TFEGPMaterialProperty : FsmStateAction {
		
		[RequiredField]
		[Tooltip("")]
		public FsmOwnerDefault gameObject;
		public FsmString propertyName;
		public FsmFloat propertyValue;
		private Material material;
		
		public override void OnEnter()
		{
			UnityEngine.UI.Image rend = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<UnityEngine.UI.Image>();
			// Returns without changing anything when the object has no Image or the Image has no
			// material.
			if (rend == null) {
				return;
			}
			material = rend.material;
			if (material == null) {
				return;
			}
			material.SetFloat(propertyName.Value, propertyValue.Value);
		}
		
	}
}
