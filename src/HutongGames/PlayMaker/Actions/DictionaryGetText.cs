/*
 * Looks up a text record by dictionary alias and id through Lang.GetText when the state is
 * entered, writes the result into a string variable and finishes in the same call.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Localization")]
    [Tooltip("Get Language Text.")]
    public class DictionaryGetText : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmString variable;
        [RequiredField]
        [Tooltip("Alias name you have defined int Dictionary Init Action.")]
        public FsmString dictionary;
        [Tooltip("Record id.")]
        [RequiredField]
        public FsmString id;
        [Tooltip("Default value in the case the id or dictionary has not been found.")]
        public FsmString defaultValue;

        public override void Reset()
        {
            // Reset makes dictionary and defaultValue variable-bound and id a literal by default;
            // the target variable is left as it was.
            dictionary = new FsmString { UseVariable = true };
            id = new FsmString { UseVariable = false };
            defaultValue = new FsmString { UseVariable = true };
        }

        public override void OnEnter()
        {
            // When defaultValue is None, an empty string is passed as the fallback instead of its
            // value.
            variable.Value = Lang.GetText(dictionary.Value, id.Value, defaultValue.IsNone ? "" : defaultValue.Value, true, false);
            Finish();
        }
    }
}
