/*
 * Writes the name of the language currently held in Lang.selectedLanguage into a string variable
 * on state entry, then finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Localization")]
    [Tooltip("Gets language code name.")]
    public class GetLanguage : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmString storeResult;

        public override void Reset()
        {
            storeResult = null;
        }

        public override void OnEnter()
        {
            // ToString on the enum yields the member name, not its number.
            storeResult.Value = Lang.selectedLanguage.ToString();
            Finish();
        }
    }
}
