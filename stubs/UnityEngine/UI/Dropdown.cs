// Stand-in for the engine's Dropdown: a list of options and the chosen one's index (kept within
// the list). Its caption shows the chosen option; a click on it opens the list of options below it
// (above it where the screen ends first), and a click on an option picks it and closes the list.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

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
        readonly List<DropdownText> shownOptions = new List<DropdownText>();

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

        void Awake() => Text(-1, 0);

        float Height => ((RectTransform)transform).rect.height;

        /// The caption (index -1) or an option's line, over the dropdown's rect moved by place heights.
        DropdownText Text(int index, int place)
        {
            var go = new GameObject(index < 0 ? "Caption" : "Item " + index, typeof(RectTransform));
            go.transform.SetParent(transform, false);
            var rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = new Vector2(0f, place * Height);
            DropdownText text = go.AddComponent<DropdownText>();
            text.dropdown = this;
            text.index = index;
            return text;
        }

        /// A click on the caption opens or closes the list; one on an option picks it and closes it.
        internal void Clicked(int index)
        {
            bool open = shownOptions.Count > 0;
            foreach (DropdownText option in shownOptions) Destroy(option.gameObject);
            shownOptions.Clear();
            if (index >= 0) value = index;
            else if (!open && IsActive())
            {
                for (int i = 0; i < options.Count; i++) shownOptions.Add(Text(i, -1 - i));
                if (shownOptions.Count > 0 && shownOptions[shownOptions.Count - 1].ScreenRect(out Rect last) && last.yMin < 0f)
                    for (int i = 0; i < shownOptions.Count; i++)
                        shownOptions[i].rectTransform.anchoredPosition = new Vector2(0f, (shownOptions.Count - i) * Height);
            }
        }
    }

    /// The dropdown's caption (the chosen option) or a line of its open list, which a click reaches.
    internal sealed class DropdownText : Graphic, IPointerClickHandler
    {
        internal Dropdown dropdown;
        internal int index;

        internal override string shownText =>
            dropdown.options.Count == 0 ? null : dropdown.options[index < 0 ? dropdown.value : index].text;

        public void OnPointerClick(PointerEventData eventData) => dropdown.Clicked(index);
    }
}
