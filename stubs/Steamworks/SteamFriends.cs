// Stand-in for Steamworks.NET's SteamFriends: there is no Steam user to name, so asking is an error,
// as it is before Steam has initialised.
using System;

namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName() => throw new InvalidOperationException("Steamworks is not initialized.");
    }
}
