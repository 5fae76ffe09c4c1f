// Stand-in for Wwise's callback types: the delegate an event's callback is given as, its kinds and
// the information an end-of-event callback carries.
using System;

public static class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
}

[Flags]
public enum AkCallbackType : uint { AK_EndOfEvent = 1 }

public sealed class AkEventCallbackInfo
{
    public readonly uint playingID;
    internal readonly string eventName;

    internal AkEventCallbackInfo(uint playingID, string eventName)
    {
        this.playingID = playingID; this.eventName = eventName;
    }
}
