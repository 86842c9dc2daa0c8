/*
 * Routes the five UIPin outcomes to localized status messages: correct, wrong, first entry of a
 * new PIN, matching repeat and mismatching repeat. The callbacks are assigned rather than added,
 * so each enable replaces any handlers already set on that UIPin. Wrong and mismatched entries
 * appear as warnings and the other three as normal messages, all with the same duration value of
 * 5.
 */
using UnityEngine;
using TMPro;


public class TFEMainPinUI : MonoBehaviour
{ 
    public UIPin uiPin;

    void OnEnable()
    {
        uiPin.OnPinCorrect = OnPinCorrect;
        uiPin.OnPinWrong = OnPinWrong;
        uiPin.OnPinNew = OnPinNew;

        uiPin.OnPinAgainCorrect = OnPinAgainCorrect;
        uiPin.OnPinAgainWrong = OnPinAgainWrong;
    }

    void OnPinCorrect()
    {
        UIStatusMessage.ShowMessage(Lang.GetText(TFE.TFEDictionaryUI, "PIN_CORRECT", "PIN is correct."), 5, UIStatusMessage.MessageEnum.Normal);
    }

    void OnPinWrong()
    {
        UIStatusMessage.ShowMessage(Lang.GetText(TFE.TFEDictionaryUI, "PIN_TRY_AGAIN", "PIN is not correct! Try again."), 5, UIStatusMessage.MessageEnum.Warning);
    }

    void OnPinNew()
    {
        UIStatusMessage.ShowMessage(Lang.GetText(TFE.TFEDictionaryUI, "PIN_ENTER_AGAIN", "Enter PIN again!"), 5, UIStatusMessage.MessageEnum.Normal);
    }

    void OnPinAgainCorrect()
    {
        UIStatusMessage.ShowMessage(Lang.GetText(TFE.TFEDictionaryUI, "PIN_SAVED", "PIN saved."), 5, UIStatusMessage.MessageEnum.Normal);
    }

    void OnPinAgainWrong()
    {
        UIStatusMessage.ShowMessage(Lang.GetText(TFE.TFEDictionaryUI, "PIN_NOT_MATCH", "PINs not match! Try again."), 5,UIStatusMessage.MessageEnum.Warning);
    }
}
