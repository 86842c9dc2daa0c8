using System;
using UnityEngine;
using TMPro;


/// <summary>
/// PIN entry for the current game. With a PIN stored under the game's PIN key, a submitted PIN is
/// checked against it; without one, the PIN is asked twice and saved when both match.
/// </summary>
public class UIPin : MonoBehaviour
{
    public TMP_InputField pinInput;

    public Action OnPinCorrect, OnPinWrong, OnPinNew, OnPinAgainCorrect, OnPinAgainWrong;

    string firstPin;

    void Awake()
    {
        pinInput.onSubmit.AddListener(Submit);
    }

    void Submit(string pin)
    {
        var stored = PlayerManager.player.GetString("PIN");
        pinInput.text = "";

        if (stored != "")
        {
            (pin == stored ? OnPinCorrect : OnPinWrong)?.Invoke();
        }
        else if (firstPin == null)
        {
            firstPin = pin;
            OnPinNew?.Invoke();
        }
        else if (pin == firstPin)
        {
            firstPin = null;
            PlayerManager.player.SetString("PIN", pin);
            OnPinAgainCorrect?.Invoke();
        }
        else
        {
            firstPin = null;
            OnPinAgainWrong?.Invoke();
        }
    }
}
