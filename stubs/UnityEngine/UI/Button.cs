// Stand-in for the engine's Button: clicked (or submitted) while active, it calls its onClick
// listeners, which the start's scene builders add.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent
        {
            List<UnityAction> listeners = new List<UnityAction>();
            public void AddListener(UnityAction call) => listeners.Add(call);
            public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive()) onClick.Invoke(); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive()) onClick.Invoke(); }
    }
}
