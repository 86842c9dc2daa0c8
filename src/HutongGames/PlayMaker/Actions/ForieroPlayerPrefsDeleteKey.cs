/*
 * Deletes one stored key from the chosen scope and then finishes. In the PlayePrefs scope,
 * storeTypeEnum picks the generic type argument passed to WelraNo.PlayerPrefs.DeleteKey. In the
 * Player scope, the key and the enum value are passed unchanged to PlayerManager.player.DeleteKey.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero - PlayerPrefs")]
    [Tooltip("Removes key and its corresponding value from the preferences.")]
    public class ForieroPlayerPrefsDeleteKey : FsmStateAction
    {	
        public ForieroPlayerPrefs.ScopeEnum scopeEnum;

        public PlayerManager.GamePlayer.StoreTypeEnum storeTypeEnum;

        public FsmString key;

        public override void Reset()
        {
            // Defaults are an empty key, which makes OnEnter delete nothing, the PlayePrefs scope
            // and the Strings type.
            key = "";
            scopeEnum = ForieroPlayerPrefs.ScopeEnum.PlayePrefs;
            storeTypeEnum = PlayerManager.GamePlayer.StoreTypeEnum.Strings;
        }

        public override void OnEnter()
        {
            // A key that is none or empty deletes nothing, but the action still reaches Finish
            // below.
            if (!key.IsNone && !key.Value.Equals(""))
            {
                switch (scopeEnum)
                {
                    case ForieroPlayerPrefs.ScopeEnum.PlayePrefs:
                    
                        // The generic argument follows storeTypeEnum: Integers gives int, Floats
                        // gives float, Strings gives string and Bools gives bool. Any other enum
                        // value matches no case and deletes nothing.
                        switch (storeTypeEnum)
                        {
                            case PlayerManager.GamePlayer.StoreTypeEnum.Integers:
                                WelraNo.PlayerPrefs.DeleteKey<int>(key.Value);
                                break;
                            case PlayerManager.GamePlayer.StoreTypeEnum.Floats:
                                WelraNo.PlayerPrefs.DeleteKey<float>(key.Value);
                                break;
                            case PlayerManager.GamePlayer.StoreTypeEnum.Strings:
                                WelraNo.PlayerPrefs.DeleteKey<string>(key.Value);
                                break;
                            case PlayerManager.GamePlayer.StoreTypeEnum.Bools:
                                WelraNo.PlayerPrefs.DeleteKey<bool>(key.Value);
                                break;
                        }

                        break;

                    case ForieroPlayerPrefs.ScopeEnum.Player:
                        PlayerManager.player.DeleteKey(key.Value, storeTypeEnum);
                        break;
                }
            }
                
            // Reached on every path, whether or not a key was deleted.
            Finish();
        }
    }
}
