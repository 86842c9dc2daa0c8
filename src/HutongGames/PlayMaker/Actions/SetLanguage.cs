/*
 * Assigns the chosen language code to the shared Lang.selectedLanguage on state entry and finishes
 * at once; GetLanguage reads that same field.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Localization")]
    [Tooltip("Sets Language.")]
    public class SetLanguage : FsmStateAction
    {
        [RequiredField]
        public Lang.LanguageCode langCode;

        public override void Reset()
        {
            langCode = Lang.LanguageCode.Unassigned;
        }

        public override void OnEnter()
        {
            Lang.selectedLanguage = langCode;
            Finish();
        }
    }
}
