using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Speaks the story's lines one at a time: each line's voice event plays and its text is shown
/// (drawn by the page that calls Draw, else by the manager itself) until the voice has ended and
/// the line's hold time has passed; then the line's callback gets the line's tag and the next
/// queued line starts. Lines wait in order of priority, then of arrival. The manager lives for
/// the whole session; a scene loaded in place of the others drops the lines still waiting, whose
/// callers are gone.
/// </summary>
public class DialogManager : MonoBehaviour
{
	public enum Speaker
	{
		BACS,
		LiHua,
		Pirate,
		WCG
	}

	private class Line
	{
		public Speaker speaker;
		public string audioEvent;
		public string text;
		public Action<string> onDialogEnd;
		public string tag;
		public bool playSound;
		public int priority;
		public float holdTime;
		public float startTime;
		public uint playingID;
		public bool voiceEnded;
		public float endTime = -1f;
	}

	/// <summary>
	/// Posted as a line appears, for lines that ask for it.
	/// </summary>
	public string openSound = "Play_UI_Dialog_Open";
	/// <summary>
	/// Reading time of a line without its own hold time: a minimum, and so much per character.
	/// </summary>
	public float minHoldTime = 1.5f;
	public float holdTimePerCharacter = 0.05f;

	private static DialogManager _instance;
	private readonly List<Line> queue = new List<Line>();
	private Line current;
	private int pageDrawFrame = -1;

	public static DialogManager instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject manager = new GameObject("DialogManager");
				DontDestroyOnLoad(manager);
				_instance = manager.AddComponent<DialogManager>();
			}
			return _instance;
		}
	}

	void OnEnable()
	{
		SceneManager.sceneLoaded += onSceneLoaded;
	}

	void OnDisable()
	{
		SceneManager.sceneLoaded -= onSceneLoaded;
	}

	/// <summary>
	/// Queues a line. After delay seconds it may start; with dropIfBusy it is dropped instead
	/// when another line is showing or waiting. holdTime is how long the text stays once the
	/// voice has ended (by default the time to read it).
	/// </summary>
	public void ShowDialog(Speaker speaker, string audioEvent, string text, Action<string> onDialogEnd = null, string tag = "",
		bool playSound = true, float delay = 0f, bool dropIfBusy = false, int priority = 0, float holdTime = -1f)
	{
		if (dropIfBusy && isBusy())
		{
			return;
		}
		Line line = new Line
		{
			speaker = speaker,
			audioEvent = audioEvent,
			text = text ?? string.Empty,
			onDialogEnd = onDialogEnd,
			tag = tag,
			playSound = playSound,
			priority = priority,
			startTime = Time.time + Mathf.Max(delay, 0f)
		};
		line.holdTime = holdTime >= 0f ? holdTime : Mathf.Max(minHoldTime, line.text.Length * holdTimePerCharacter);
		// Behind every line of the same or a higher priority.
		int index = queue.FindLastIndex(other => other.priority >= priority) + 1;
		queue.Insert(index, line);
	}

	/// <summary>
	/// A line is showing or waiting.
	/// </summary>
	public bool isBusy()
	{
		return current != null || queue.Count > 0;
	}

	/// <summary>
	/// A line's text is on the screen.
	/// </summary>
	public bool isDisplaying()
	{
		return current != null;
	}

	/// <summary>
	/// The key of one of count numbered variants of a line: "_1_" in the key becomes "_n_", e.g.
	/// "ThawRespawn_1_BACS" with 3 gives one of ThawRespawn_1_BACS .. ThawRespawn_3_BACS.
	/// </summary>
	public static string selectRandom(string key, int count)
	{
		int variant = UnityEngine.Random.Range(1, count + 1);
		int at = key.IndexOf("_1_", StringComparison.Ordinal);
		return at < 0 ? key : key.Substring(0, at) + "_" + variant + "_" + key.Substring(at + 3);
	}

	void Update()
	{
		if (current != null)
		{
			if (current.voiceEnded && current.endTime < 0f)
			{
				current.endTime = Time.time + current.holdTime;
			}
			if (current.endTime >= 0f && Time.time >= current.endTime)
			{
				Line finished = current;
				current = null;
				if (finished.onDialogEnd != null)
				{
					finished.onDialogEnd(finished.tag);
				}
			}
		}
		if (current == null)
		{
			int next = queue.FindIndex(line => Time.time >= line.startTime);
			if (next >= 0)
			{
				current = queue[next];
				queue.RemoveAt(next);
				begin(current);
			}
		}
	}

	private void begin(Line line)
	{
		if (line.playSound && !string.IsNullOrEmpty(openSound))
		{
			AkSoundEngine.PostEvent(openSound, gameObject);
		}
		if (!string.IsNullOrEmpty(line.audioEvent))
		{
			line.playingID = AkSoundEngine.PostEvent(line.audioEvent, gameObject, (uint)AkCallbackType.AK_EndOfEvent, onVoiceEnd, line);
		}
		// Without a voice, the line is only read.
		line.voiceEnded = line.playingID == 0;
	}

	private void onVoiceEnd(object cookie, AkCallbackType type, object info)
	{
		((Line)cookie).voiceEnded = true;
	}

	/// <summary>
	/// The line's voice stops with the scenes it was spoken in; the waiting lines are dropped.
	/// </summary>
	private void onSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (mode != LoadSceneMode.Single)
		{
			return;
		}
		if (current != null && !current.voiceEnded)
		{
			AkSoundEngine.StopPlayingID(current.playingID);
		}
		current = null;
		queue.Clear();
	}

	/// <summary>
	/// Where no page drew the line in the last frame (missions, the star map, the workbench...),
	/// the manager draws it itself, over the whole screen.
	/// </summary>
	void LateUpdate()
	{
		if (current != null && FUI.getInstance() != null && pageDrawFrame < Time.frameCount - 1)
		{
			FUI.setProjection(1f, 1f, 0f, 0f, false, false);
			drawLine();
		}
	}

	/// <summary>
	/// Draws the showing line over the page: the speaker's name above the text, in a dark band
	/// across the bottom of the screen.
	/// </summary>
	public void Draw()
	{
		pageDrawFrame = Time.frameCount;
		drawLine();
	}

	private void drawLine()
	{
		FUI fui = FUI.getInstance();
		if (current == null || fui == null)
		{
			return;
		}
		float width = FUI.width * 0.6f;
		float height = 150f;
		float x = FUI.width * 0.5f;
		float y = FUI.height - height * 0.5f - 40f;
		FUI.darken(x, y, width, height, 0.75f);
		string speaker = ScriptLocalization.GetSafe("Speaker/" + current.speaker);
		FUI.drawString(fui.buttonLabelFont, speaker != string.Empty ? speaker : current.speaker.ToString(), "DialogSpeaker", x, y - height * 0.5f + 25f, width - 40f, 40f);
		FUI.drawString(fui.tooltipFont, current.text, "DialogText", x, y + 15f, width - 40f, height - 60f);
	}
}
