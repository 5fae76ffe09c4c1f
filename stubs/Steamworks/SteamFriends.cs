// Stand-in for Steamworks.NET's SteamFriends: names the signed-in user; with nobody signed in,
// asking is an error, as it is before Steam has initialised.
using System;

namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamManager.persona ?? throw new InvalidOperationException("Steamworks is not initialized.");
    }
}
