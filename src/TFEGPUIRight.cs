using UnityEngine;

/// <summary>
/// Right HUD panel: the core and hit controls that flash on damage, and the passive power-ups
/// (antiradar and AA defense) with their cooldown timers.
/// </summary>
public class TFEGPUIRight : MonoBehaviour
{
    /// <summary>
    /// Each enum member name is sent verbatim as a PlayMaker event.
    /// </summary>
    public enum CoreControlState { HIT }
    public enum HitControlState { HIT }
    public enum PasivePowerUpState { ACTIVE, USE }

    public PlayMakerFSM coreControlFSM;
    public PlayMakerFSM hitControlFSM;
    public PlayMakerFSM antiRadarFSM;
    public PlayMakerFSM aaDefenseFSM;
    public PlayMakerFSM antiradarTimerFSM;
    public PlayMakerFSM aaDefendTimerFSM;

    public void SetCoreControlState(CoreControlState state) { coreControlFSM.SendEvent(state.ToString()); }
    public void SetHitControlState(HitControlState state) { hitControlFSM.SendEvent(state.ToString()); }
    public void SetAntiRadarState(PasivePowerUpState state) { antiRadarFSM.SendEvent(state.ToString()); }
    public void SetAADefenseState(PasivePowerUpState state) { aaDefenseFSM.SendEvent(state.ToString()); }

    public void SetAntiradarTimerState(TFEGPUILeft.PowerUpState state, float time) { TFEGPUILeft.SetTimerState(antiradarTimerFSM, state, time); }
    public void SetAADefendTimerState(TFEGPUILeft.PowerUpState state, float time) { TFEGPUILeft.SetTimerState(aaDefendTimerFSM, state, time); }
}
