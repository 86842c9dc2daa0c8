namespace WelraNo.Spine
{
    /// <summary>
    /// Where a queued animation's delay counts from: Spine's own rule (the start of the last queued
    /// animation) or the present moment.
    /// </summary>
    public enum SpineDelayType
    {
        SinceLastQueuedAnimationStartTime,
        FromNow
    }
}
