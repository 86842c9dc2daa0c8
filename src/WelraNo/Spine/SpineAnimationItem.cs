using System;

namespace WelraNo.Spine
{
    /// <summary>
    /// One animation to play on a track, as ApplySpineAnimationItem plays it: set or added, how
    /// many times, at what speed and weight. pickupCounter is GetRandomItem's use count.
    /// </summary>
    [Serializable]
    public class SpineAnimationItem
    {
        /// <summary>
        /// Single plays loopCount times, Range a random count from loopCountMIN up to loopCountMAX
        /// - 1, Infinite loops. Once and None are a single play; Loop is Infinite.
        /// </summary>
        public enum LoopEnum
        {
            Single,
            Range,
            Infinite,
            Once = Single,
            None = Single,
            Loop = Infinite
        }

        public enum CommandEnum
        {
            Set,
            Add
        }

        public string animation;
        public int track;
        public CommandEnum command;
        public LoopEnum loopType;
        public int loopCount = 1;
        public int loopCountMIN = 1;
        public int loopCountMAX = 1;
        public float timeScale = 1;
        public float alpha = 1;
        public int pickupCounter;
    }
}
