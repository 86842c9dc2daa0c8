using UnityEngine;

/// <summary>
/// The display in the middle of the HUD that announces how the mission ended.
/// </summary>
public class TFEGPUIDisplay : MonoBehaviour
{
    /// <summary>
    /// Each enum member name is sent verbatim as a PlayMaker event.
    /// </summary>
    public enum MissionStatusState { MISSION_SUCCESS, MISSION_FAILED }

    public PlayMakerFSM missionStatusFSM;

    public void SetMissionStatusState(MissionStatusState state) { missionStatusFSM.SendEvent(state.ToString()); }
}
