namespace WelraNo
{
    public static class Publishing
    {
        public enum ReleaseVersions { NONE, DEMO, EARLY, FULL }
        /// <summary>
        /// Hard-coded, so every edition check in this build sees FULL.
        /// </summary>
        public static ReleaseVersions ReleaseVersion { get { return ReleaseVersions.FULL; } }
    }
}
