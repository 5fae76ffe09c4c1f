using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sprite animations of an NPC, container or terminal by animation state: an OnStateChange
/// message (broadcast by its owner) starts the clip made for that state (and button, when the clip
/// names one); frames advance at the clip's rate; the owner hears AnimStart when a clip begins and
/// AnimEnd when a clip that does not loop has played out. Flinch shows the hurt frame for a moment.
/// </summary>
public class FL_Animator : MonoBehaviour
{
    public class AnimStateMessage
    {
        public readonly AnimState state;
        public readonly GameObject source;
        public readonly int id;

        public AnimStateMessage(AnimState state, GameObject source, int id = -1)
        {
            this.state = state;
            this.source = source;
            this.id = id;
        }
    }

    [Serializable]
    public class Clip
    {
        public AnimState state;
        public int id = -1;
        public Sprite[] frames = new Sprite[0];
        public float framesPerSecond = 10f;
        public bool loop = true;

        public float length { get { return framesPerSecond > 0f ? frames.Length / framesPerSecond : 0f; } }
    }

    public List<Clip> clips = new List<Clip>();
    public SpriteRenderer spriteRenderer;
    public Sprite flinchSprite;
    public float flinchDuration = 0.2f;

    Clip current;
    float clipStart;
    bool clipEnded;
    float flinchEnd = -1f;

    public AnimState currentState { get; private set; } = AnimState.None;

    void Awake()
    {
        if (spriteRenderer == null) spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    public bool HasAnimation(AnimState state)
    {
        return find(state, -1) != null;
    }

    Clip find(AnimState state, int id)
    {
        return clips.Find(c => c != null && c.state == state && (c.id < 0 || id < 0 || c.id == id));
    }

    void OnStateChange(AnimStateMessage message)
    {
        currentState = message.state;
        current = find(message.state, message.id);
        clipStart = Time.time;
        clipEnded = false;
        if (current != null)
        {
            show(0);
            SendMessageUpwards("AnimStart", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Update()
    {
        if (current == null) return;
        float elapsed = Time.time - clipStart;
        int frame = Mathf.FloorToInt(elapsed * current.framesPerSecond);
        if (!current.loop && elapsed >= current.length)
        {
            frame = current.frames.Length - 1;
            if (!clipEnded)
            {
                clipEnded = true;
                SendMessageUpwards("AnimEnd", null, SendMessageOptions.DontRequireReceiver);
            }
        }
        show(frame);
    }

    void show(int frame)
    {
        if (spriteRenderer == null || current == null) return;
        if (flinchEnd >= 0f && Time.time < flinchEnd && flinchSprite != null)
        {
            spriteRenderer.sprite = flinchSprite;
        }
        else if (current.frames.Length > 0)
        {
            spriteRenderer.sprite = current.frames[Mathf.Max(frame, 0) % current.frames.Length];
        }
    }

    public void Flinch()
    {
        flinchEnd = Time.time + flinchDuration;
    }

    public void StopFlinch()
    {
        flinchEnd = -1f;
    }
}
