// Stand-in for Steamworks.NET's SteamManager: the Steam client is not rebuilt, so it never
// initialises and nobody is signed in.
public static class SteamManager
{
    public static bool Initialized => false;
}
