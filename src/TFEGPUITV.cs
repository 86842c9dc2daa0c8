using UnityEngine;

/// <summary>
/// The TV screen of the HUD: tutorial, mission start, boss stage and mission end, with the level
/// shown on it.
/// </summary>
public class TFEGPUITV : MonoBehaviour
{
    /// <summary>
    /// Each enum member name is sent verbatim as a PlayMaker event.
    /// </summary>
    public enum TVState { TUTORIAL, CONTINUE, MISSION_START, MISSION_BOSS, MISSION_END }

    public PlayMakerFSM tvFSM;

    /// <summary>
    /// The TV FSM reads the level from its "level" variable, so it is set before the event.
    /// </summary>
    public void SetTVState(TVState state, int level = 0)
    {
        tvFSM.FsmVariables.GetFsmInt("level").Value = level;
        tvFSM.SendEvent(state.ToString());
    }
}
