namespace WelraNo.Spine
{
    /// <summary>
    /// How GetRandomItem picks from a list of animation items: at random, at random but not the
    /// last one again, at random among the least used, or in list order.
    /// </summary>
    public enum PickupItemEnum
    {
        Random,
        RandomNoRepeat,
        CycleRandom,
        Cycle
    }
}
