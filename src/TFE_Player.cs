public static partial class TFE
{
    public partial class Player
    {
        /// <summary>
        /// Folds the finished mission into the profile and moves on to the next mission, which
        /// also opens it as LastMission.
        /// </summary>
        private void MissionCompleted()
        {
            Add(gamePlay);
            Mission++;
        }
    }
}
