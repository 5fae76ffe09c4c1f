// Stand-in for Steamworks.NET's SteamManager: the Steam client is not rebuilt, so it never
// initialises and nobody is signed in, unless a test's own call signs someone in.
public static class SteamManager
{
    internal static string persona;

    public static bool Initialized => persona != null;

    /// A test's own call: initialises Steam with a user signed in under that name (null: nobody).
    public static void SignIn(string name) => persona = name;
}
