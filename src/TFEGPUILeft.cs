using UnityEngine;

/// <summary>
/// Left HUD panel: the charges and cooldown timers of the atom bomb, laser and time stop, the shot
/// counter and the red hit lights.
/// </summary>
public class TFEGPUILeft : MonoBehaviour
{
    /// <summary>
    /// Each enum member name is sent verbatim as a PlayMaker event.
    /// </summary>
    public enum ActivePowerUpState { ACTIVATE, NEW_CHARGE, USE_CHARGE }
    public enum PowerUpState { START_TIMER }
    public enum ShotsState { NEW_SHOT }
    public enum RedLightsState { HIT }

    public PlayMakerFSM atomBombFSM;
    public PlayMakerFSM laserFSM;
    public PlayMakerFSM timeStopFSM;
    public PlayMakerFSM atomBombTimerFSM;
    public PlayMakerFSM laserTimerFSM;
    public PlayMakerFSM timeStopTimerFSM;
    public PlayMakerFSM shotsFSM;
    public PlayMakerFSM redLightsFSM;

    public void SetAtomBombState(ActivePowerUpState state) { atomBombFSM.SendEvent(state.ToString()); }
    public void SetLaserState(ActivePowerUpState state) { laserFSM.SendEvent(state.ToString()); }
    public void SetTimeStopState(ActivePowerUpState state) { timeStopFSM.SendEvent(state.ToString()); }
    public void SetShotsState(ShotsState state) { shotsFSM.SendEvent(state.ToString()); }
    public void SetRedLightsState(RedLightsState state) { redLightsFSM.SendEvent(state.ToString()); }

    public void SetAtombBombTimerState(PowerUpState state, float time) { SetTimerState(atomBombTimerFSM, state, time); }
    public void SetLaserTimerState(PowerUpState state, float time) { SetTimerState(laserTimerFSM, state, time); }
    public void SetTimeStopTimerState(PowerUpState state, float time) { SetTimerState(timeStopTimerFSM, state, time); }

    /// <summary>
    /// The timer FSM reads its duration in seconds from the "time" variable, so it is set before
    /// the event.
    /// </summary>
    public static void SetTimerState(PlayMakerFSM timerFSM, PowerUpState state, float time)
    {
        timerFSM.FsmVariables.GetFsmFloat("time").Value = time;
        timerFSM.SendEvent(state.ToString());
    }
}
