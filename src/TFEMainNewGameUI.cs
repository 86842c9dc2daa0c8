/*
 * Collects a new game's name, takes difficulty and mode from the two sub-panels, and starts the
 * game with NewGame. The name listener keeps the next step enabled only while the name is
 * non-empty and not already used by a player. Submitting a valid name sends NEXT; otherwise a
 * status message says why it was rejected. Reset clears the name and both sub-panels.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class TFEMainNewGameUI : MonoBehaviour
{
    public TFEMainNewGameDifficultyUI difficultyUI;
    public TFEMainNewGameModeUI modeUI;

    [Header("Game Name")]
    public TMP_InputField gameNameInput;

    [Header("PIN")]
    public Button pinButton;

    [Header("FSMs")]
    public PlayMakerFSM buttonFSM;
    public PlayMakerFSM eventsFSM;

    /// <summary>
    /// Makes sure the listeners are attached on the first enable only.
    /// </summary>
    bool initialized;

    public void Reset()
    {
        // Assigning text raises onValueChanged, so the empty name also disables the next step.
        gameNameInput.text = "";

        difficultyUI.Reset();
        modeUI.Reset();
    }

    public void NewGame()
    {
        // The name is not checked again here, so this relies on the listener having held back the
        // next step for an invalid name.
        TFE.NewGame(gameNameInput.text, difficultyUI.difficulty, modeUI.mode);
    }

    void OnEnable()
    {
        if (!initialized)
        {
            gameNameInput.onValueChanged.AddListener
            (
                delegate (string s) 
                {
                    // Reads the field rather than s. For example, an empty name or an existing
                    // name disables the next step, while an unused name enables it.
                    if (!string.IsNullOrEmpty(gameNameInput.text) && !PlayerManager.PlayerNameExists(gameNameInput.text))
                    {
                        if (buttonFSM.ActiveStateName != "ENABLE")
                        {
                            buttonFSM.SendEvent("ACTIVATE");
                        }
                        eventsFSM.SendEvent("ENABLE");
                    }
                    else
                    {
                        // Disabling runs in the reverse order of enabling: the events FSM first,
                        // then the button.
                        eventsFSM.SendEvent("DISABLE");
                        if (buttonFSM.ActiveStateName != "DISABLE")
                        {
                            buttonFSM.SendEvent("DEACTIVATE");
                        }
                    }

                }
            );

            gameNameInput.onSubmit.AddListener
            (
                delegate (string s) 
                {
                    if (!string.IsNullOrEmpty(gameNameInput.text) && !PlayerManager.PlayerNameExists(gameNameInput.text))
                    {
                        eventsFSM.SendEvent("NEXT");
                    }
                    else
                    {
                        ShowStatusMessage();
                    }
                }
            );
        }
        initialized = true;
    }

    /// <summary>
    /// Shows nothing when the name is valid. An empty name takes precedence and gets a normal
    /// message, and an existing name gets a warning.
    /// </summary>
    void ShowStatusMessage()
    {
        if (string.IsNullOrEmpty(gameNameInput.text))
        {
            UIStatusMessage.ShowMessage(Lang.GetText(TFE.TFEDictionaryUI, "ENTER_NAME", "Enter game name!"), 5, UIStatusMessage.MessageEnum.Normal);
        }
        else
        if(PlayerManager.PlayerNameExists(gameNameInput.text))
        {
            UIStatusMessage.ShowMessage(Lang.GetText(TFE.TFEDictionaryUI, "GAME_EXISTS", "Game name exists!"), 5, UIStatusMessage.MessageEnum.Warning);
        }
    }
}
