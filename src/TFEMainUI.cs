/*
 * Declares only the nested State enum that lists the main-menu panels, starting with None.
 */
using UnityEngine;


public class TFEMainUI : MonoBehaviour
{
    public enum State
    {
        None,
        MainButtons,
        PlayerButtons,
        GameName,
        Difficulty,
        Mode,
        Load,
        Delete,
        Settings
    }
}
