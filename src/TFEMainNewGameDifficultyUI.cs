/*
 * Makes three toggles act as a radio group that never lets the user clear the current choice, and
 * stores the matching difficulty. Turning one on sets difficulty and its localized description,
 * enables the next step through the two PlayMaker FSMs, then switches the other two off. Turning
 * off the only selected toggle switches it straight back on. Reset is the only way to reach a
 * state with nothing selected, and it does not change the difficulty field. Listeners are attached
 * on the first enable only.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TFEMainNewGameDifficultyUI : MonoBehaviour
{
    public TFE.Difficulty difficulty;

    public Toggle noviceToggle, advancedToggle, aceToggle;
    public TextMeshProUGUI difficultyText;

    [Header("FSMs")]
    public PlayMakerFSM buttonFSM;
    public PlayMakerFSM eventsFSM;

    /// <summary>
    /// Guards OnEnable so repeated enables do not stack duplicate listeners.
    /// </summary>
    bool initialized;
    /// <summary>
    /// True only while Reset runs, so the listeners return early instead of reacting to the
    /// programmatic changes.
    /// </summary>
    bool reset;

    public void Reset()
    {
        // Without the flag, clearing the selected toggle would trigger its snap-back and turn it
        // on again, undoing the reset.
        reset = true;

        noviceToggle.isOn = false;
        advancedToggle.isOn = false;
        aceToggle.isOn = false;

        reset = false;
    }

    private void OnEnable()
    {
        if (!initialized)
        {
            noviceToggle.onValueChanged.AddListener
            (
                delegate (bool b) 
                {
                    // The advanced and ace listeners below follow the same pattern, each with its
                    // own difficulty and description key.
                    if(reset)
                    {
                        return;
                    }
                    if (b)
                    {
                        difficulty = TFE.Difficulty.Easy;
                        difficultyText.text = Lang.GetText("TFE_UI", "NOVICE_DESC");
                        EnableNext();

                        // Switching the others off calls their listeners with false, and because
                        // novice is already on, neither of them snaps back.
                        advancedToggle.isOn = false;
                        aceToggle.isOn = false;
                    }
                    else
                    {
                        // For example, clicking the already selected novice toggle fires false
                        // while the other two are off, so novice is turned back on.
                        if (!advancedToggle.isOn && !aceToggle.isOn)
                        {
                            noviceToggle.isOn = true;
                        }
                    }
                }
            );

            advancedToggle.onValueChanged.AddListener
            (
                delegate (bool b) 
                {
                    if (reset)
                    {
                        return;
                    }
                    if (b)
                    {
                        difficulty = TFE.Difficulty.Medium;
                        difficultyText.text = Lang.GetText("TFE_UI", "ADVANCED_DESC");
                        EnableNext();

                        noviceToggle.isOn = false;
                        aceToggle.isOn = false;
                    }
                    else
                    {
                        if (!noviceToggle.isOn && !aceToggle.isOn)
                        {
                            advancedToggle.isOn = true;
                        }
                    }
                }
            );

            aceToggle.onValueChanged.AddListener
            (
                delegate (bool b) 
                {
                    if (reset)
                    {
                        return;
                    }
                    if (b)
                    {
                        difficulty = TFE.Difficulty.Hard;
                        difficultyText.text = Lang.GetText("TFE_UI", "ACE_DESC");
                        EnableNext();

                        noviceToggle.isOn = false;
                        advancedToggle.isOn = false;
                    }
                    else
                    {
                        if (!noviceToggle.isOn && !advancedToggle.isOn)
                        {
                            aceToggle.isOn = true;
                        }
                    }
                }
            );

            initialized = true;
        }
    }

    /// <summary>
    /// Activates the next button only if it is not already in ENABLE, then always sends ENABLE to
    /// the events FSM.
    /// </summary>
    void EnableNext()
    {
        if (buttonFSM.ActiveStateName != "ENABLE")
        {
            buttonFSM.SendEvent("ACTIVATE");
        }
        eventsFSM.SendEvent("ENABLE");
    }
}
