/*
 * Implements the mouth interface by sending speak and shut-up requests to a PlayMaker state
 * machine as events named by two editable strings; emotion and phoneme requests do nothing.
 */
using UnityEngine;
using static Lang;

public class TFECharacter : MonoBehaviour, ISBProMouth
{
    public PlayMakerFSM mouthController;
    public string speakEventName = "SPEAK";
    public string shutupEventName = "SHUTUP";

    public void DoMouthEmotion(EmotionEnum emotion)
    {
    }

    public void DoMouthPhoneme(PhonemeEnum phoneme)
    {
    }

    public void DoMouthSpeak()
    {
        mouthController.SendEvent(speakEventName);
    }

    public void DoMouthShutup()
    {
        mouthController.SendEvent(shutupEventName);
    }
}
