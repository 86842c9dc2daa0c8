using SRF.Components;
using TMPro;
using UnityEngine;

/// <summary>
/// Mission panel of the HUD: the target ship or the timer, and a text with the ships or seconds
/// left that follows the wave manager's counters.
/// </summary>
public class TFEGPUIMission : MonoBehaviour
{
    /// <summary>
    /// Each enum member name is sent verbatim as a PlayMaker event.
    /// </summary>
    public enum MainState { SHOW, HIDE, HIT }
    public enum MissionState { SHOW_SHIP, SHOW_TIMER, HIDE, HIT }
    public enum MissionTextState { SET_BOSSES_LEFT, SET_SHIPS_LEFT, SET_TIME_LEFT, HIDE }

    public PlayMakerFSM mainFSM;
    public PlayMakerFSM missionFSM;
    public PlayMakerFSM missionTextFSM;
    public TextMeshProUGUI missionText;

    void Start()
    {
        SRSingleton<TFEGPWaveManager>.Instance.onShipsLeftUpdated += SetShipsLeft;
        SRSingleton<TFEGPWaveManager>.Instance.onTimeLeftUpdated += SetTimeLeft;
    }

    public void SetMainState(MainState state) { mainFSM.SendEvent(state.ToString()); }
    public void SetMissionState(MissionState state) { missionFSM.SendEvent(state.ToString()); }
    public void SetMissionTextState(MissionTextState state) { missionTextFSM.SendEvent(state.ToString()); }

    void SetShipsLeft(int shipsLeft)
    {
        missionText.text = shipsLeft.ToString();
    }

    /// <summary>
    /// Seconds as minutes and seconds, e.g. 75 gives "1:15".
    /// </summary>
    void SetTimeLeft(int secondsLeft)
    {
        missionText.text = (secondsLeft / 60) + ":" + (secondsLeft % 60).ToString("00");
    }
}
