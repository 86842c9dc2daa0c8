/// <summary>
/// A character's mouth that a speech bubble drives while it speaks.
/// </summary>
public interface ISBProMouth
{
    void DoMouthEmotion(Lang.EmotionEnum emotion);
    void DoMouthPhoneme(Lang.PhonemeEnum phoneme);
    void DoMouthSpeak();
    void DoMouthShutup();
}
