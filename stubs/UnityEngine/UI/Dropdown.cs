// Stand-in for the engine's Dropdown: a list of options and the chosen one's index (kept within
// the list).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : Events.UnityEvent<int> { }

        int chosen;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => chosen;
            set
            {
                int next = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (next == chosen) return;
                chosen = next;
                onValueChanged.Invoke(chosen);
            }
        }

        public void ClearOptions() { options.Clear(); chosen = 0; }
        public void AddOptions(List<string> texts) { foreach (string t in texts) options.Add(new OptionData(t)); }
    }
}
