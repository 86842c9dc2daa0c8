// Stand-in for the Steam client API (Steamworks): no Steam client runs on this machine, so it is
// never running and its licence check always refuses.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool IsSteamRunning()
        {
            return false;
        }
    }

    public static class SteamApps
    {
        public static bool BIsSubscribedApp(uint appId)
        {
            return false;
        }
    }
}
