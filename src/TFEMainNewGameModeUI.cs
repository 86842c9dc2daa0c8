/*
 * Holds the chosen mode, which defaults to ARC, and Reset turns off every toggle in the group but
 * leaves mode unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TFEMainNewGameModeUI : MonoBehaviour
{
    public TFE.Mode mode = TFE.Mode.ARC;

    public ToggleGroup modeToggleGroup;

    [Header("FSMs")]
    public PlayMakerFSM buttonFSM;
    public PlayMakerFSM eventsFSM;
    
    public void Reset()
    {
        modeToggleGroup.SetAllTogglesOff();
    }
}
