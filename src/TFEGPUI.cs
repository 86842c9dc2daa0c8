using SRF.Components;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The gameplay HUD: the left, right, mission, TV and display panels, plus the main FSM that shows
/// the HUD and plays the end of the mission.
/// </summary>
public class TFEGPUI : SRSingleton<TFEGPUI>
{
    /// <summary>
    /// Each enum member name is sent verbatim as a PlayMaker event.
    /// </summary>
    public enum MainState { INIT, MISSION_COMPLETED, MISSION_FAILED }
    public enum CrystalsState { CONSUME }

    public PlayMakerFSM mainFSM;
    public PlayMakerFSM crystalsFSM;

    public TFEGPUILeft uiLeft;
    public TFEGPUIRight uiRight;
    public TFEGPUIMission uiMission;
    public TFEGPUITV uiTV;
    public TFEGPUIDisplay uiDisplay;

    public UnityEvent OnPause;
    public UnityEvent OnUnpause;

    void SetMainState(MainState state) { mainFSM.SendEvent(state.ToString()); }

    public void Init()
    {
        SetMainState(MainState.INIT);
    }

    public void MissionCompleted()
    {
        SetMainState(MainState.MISSION_COMPLETED);
    }

    public void MissionFailed()
    {
        SetMainState(MainState.MISSION_FAILED);
    }

    public void ConsumeCrystal()
    {
        crystalsFSM.SendEvent(CrystalsState.CONSUME.ToString());
    }
}
