using UnityEngine;

/// <summary>
/// Keeps the NPCs' managed speech (alert calls and mutters) from piling up: one line plays at a time
/// across all NPCs, a more urgent line (high alert over medium over low over a mutter) cuts off the one
/// playing, and a mutter waits until minGap seconds after the last line ended.
/// </summary>
public class NPCSpeechManager : MonoBehaviour
{
    public static NPCSpeechManager instance;

    public float minGap = 1f;

    WiseAudioPropagator currentSource;
    WiseAudioPropagator.AudioInstance currentLine;
    int currentUrgency;
    float lastLineEnd = -1000f;

    void Awake()
    {
        if (instance == null) instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    static int urgency(string tag)
    {
        switch (tag)
        {
        case "npcalerthigh": return 3;
        case "npcalertmedium": return 2;
        case "npcalertlow": return 1;
        default: return 0;
        }
    }

    public WiseAudioPropagator.AudioInstance playAudio(WiseAudioPropagator source, string audioEvent, string tag, bool loop, bool propagateToAI, float pitch, WiseAudioPropagator.AudioCallback callback)
    {
        int lineUrgency = urgency(tag);
        if (currentLine != null)
        {
            if (lineUrgency <= currentUrgency) return null;
            if (currentSource != null) currentSource.Stop(currentLine);
            currentLine = null;
        }
        else if (Time.time - lastLineEnd < minGap && lineUrgency == 0)
        {
            return null;
        }

        bool ended = false;
        WiseAudioPropagator.AudioInstance line = source.Play(audioEvent, tag, loop, propagateToAI, pitch, finished =>
        {
            ended = true;
            if (currentLine == finished)
            {
                currentLine = null;
                lastLineEnd = Time.time;
            }
            if (callback != null) callback(finished);
        });
        if (line != null && !ended)
        {
            currentLine = line;
            currentSource = source;
            currentUrgency = lineUrgency;
        }
        return line;
    }
}
