public static partial class Lang
{
    /// <summary>
    /// Mouth shapes named in a voice clip's phoneme file (Phonemes.Init parses them by name,
    /// ignoring case): the Preston Blair set plus rest.
    /// </summary>
    public enum PhonemeEnum
    {
        Undefined,
        Rest,
        AI,
        E,
        O,
        U,
        MBP,
        FV,
        L,
        WQ,
        Etc
    }
}
