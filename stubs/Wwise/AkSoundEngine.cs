// Stand-in for Wwise's sound engine: nothing is heard. Posted events, states, switches and RTPC values
// are recorded (the last value of each kept); an event ends on the frame after it was posted, when
// its end-of-event callback is delivered.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    internal sealed class Playing
    {
        internal uint id;
        internal string eventName;
        internal GameObject gameObject;
        internal int postedFrame;
        internal bool stopped;
        internal uint flags;
        internal AkCallbackManager.EventCallback callback;
        internal object cookie;
    }

    static uint lastPlayingID;
    static readonly List<Playing> playing = new List<Playing>();
    /// Per event name: how often it was posted and on which object last.
    internal static readonly Dictionary<string, (int count, GameObject lastOn)> posted = new Dictionary<string, (int, GameObject)>();
    internal static readonly Dictionary<string, string> states = new Dictionary<string, string>();
    internal static readonly Dictionary<(string group, GameObject gameObject), string> switches = new Dictionary<(string, GameObject), string>();
    internal static readonly Dictionary<(string name, GameObject gameObject), float> rtpcValues = new Dictionary<(string, GameObject), float>();

    static AkSoundEngine() => EngineLoop.Rendered += EndEvents;

    public static bool IsInitialized() => true;

    internal static void Reset()
    {
        playing.Clear(); posted.Clear(); states.Clear(); switches.Clear(); rtpcValues.Clear();
    }

    public static uint PostEvent(string eventName, GameObject gameObject) => PostEvent(eventName, gameObject, 0, null, null);

    public static uint PostEvent(string eventName, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        posted[eventName] = ((posted.TryGetValue(eventName, out var seen) ? seen.count : 0) + 1, gameObject);
        var p = new Playing { id = ++lastPlayingID, eventName = eventName, gameObject = gameObject, postedFrame = Time.frameCount,
            flags = flags, callback = callback, cookie = cookie };
        playing.Add(p);
        return p.id;
    }

    public static void StopPlayingID(uint playingID)
    {
        Playing p = playing.Find(x => x.id == playingID);
        if (p != null) p.stopped = true;
    }

    public static void SetState(string stateGroup, string state) => states[stateGroup] = state;
    public static void SetSwitch(string switchGroup, string switchState, GameObject gameObject) => switches[(switchGroup, gameObject)] = switchState;
    public static void SetRTPCValue(string rtpcName, float value, GameObject gameObject) => rtpcValues[(rtpcName, gameObject)] = value;

    /// True while the event plays on the object: from its post until the frame after, unless stopped first.
    internal static bool IsPlaying(string eventName, GameObject gameObject) =>
        playing.Exists(p => p.eventName == eventName && p.gameObject == gameObject && !p.stopped);

    /// Events posted on an earlier frame end now; their end-of-event callbacks are delivered.
    static void EndEvents()
    {
        List<Playing> ended = playing.FindAll(p => p.postedFrame < Time.frameCount || p.stopped);
        playing.RemoveAll(ended.Contains);
        foreach (Playing p in ended)
            if (p.callback != null && (p.flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
                p.callback(p.cookie, AkCallbackType.AK_EndOfEvent, new AkEventCallbackInfo(p.id, p.eventName));
    }
}
