/*
 * Declares only the nested State enum for the player screen's panels.
 */
using UnityEngine;


public class TFEPlayerUI : MonoBehaviour
{
    public enum State
    {
        None,
        GamePanelIn,
        SettingsPanelIn,
    }
}
