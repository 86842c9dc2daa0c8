namespace WelraNo
{
    public static class Publishing
    {
        public enum ReleaseVersions { NONE, DEMO, EARLY, FULL }
        /// <summary>
        /// Hard-coded, so every edition check in this build sees FULL.
        /// </summary>
        public static ReleaseVersions ReleaseVersion { get { return ReleaseVersions.FULL; } }

        /// <summary>
        /// The Steam edition: a Steam build runs under the Steam client, and its licence is valid
        /// only when the client says the account owns the app.
        /// </summary>
        public static class Steam
        {
            public static bool IsSteam()
            {
                return Steamworks.SteamAPI.IsSteamRunning();
            }

            public static bool IsValid(uint appId)
            {
                return IsSteam() && Steamworks.SteamApps.BIsSubscribedApp(appId);
            }
        }
    }
}
