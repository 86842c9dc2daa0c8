/*
 * Clears every stored preference for one scope and then finishes. The PlayePrefs scope goes to
 * WelraNo.PlayerPrefs.DeleteAll, and the Player scope goes to the object held in
 * PlayerManager.player.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero - PlayerPrefs")]
    [Tooltip("Removes all keys and values from the preferences. Use with caution.")]
    public class ForieroPlayerPrefsDeleteAll : FsmStateAction
    {	
        public ForieroPlayerPrefs.ScopeEnum scopeEnum;

        public override void Reset()
        {
            scopeEnum = ForieroPlayerPrefs.ScopeEnum.PlayePrefs;
        }

        public override void OnEnter()
        {
            switch(scopeEnum)
            {
                case ForieroPlayerPrefs.ScopeEnum.PlayePrefs:
                    WelraNo.PlayerPrefs.DeleteAll();
                    break;
                case ForieroPlayerPrefs.ScopeEnum.Player:
                    PlayerManager.player.DeleteAll();
                    break;
            }

            // Finish runs for either scope, and also when scopeEnum matches neither case, so the
            // state moves on within OnEnter.
            Finish();
        }
    }
}
