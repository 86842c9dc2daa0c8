using System;

/// <summary>
/// A pooled speech bubble as its canvas pool handles it: shown, spoken, hidden, paused and killed.
/// </summary>
public interface ISBProBubble
{
    void DoIn(Action onFinished);
    void DoAudio(Action onFinished);
    void DoOut(Action onFinished);
    void DoPause();
    void DoUnpause();
    void DoKill();
}
