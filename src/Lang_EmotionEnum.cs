public static partial class Lang
{
    /// <summary>
    /// The mouth's emotion; Undefined is the neutral face a speech bubble leaves behind.
    /// </summary>
    public enum EmotionEnum
    {
        Undefined
    }
}
