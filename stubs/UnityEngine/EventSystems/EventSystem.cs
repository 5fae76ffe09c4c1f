// Stand-in for the engine's EventSystem (with its mouse input): the first enabled one is current.
// Each frame it finds the topmost UI graphic under the mouse and sends pointer enter and exit, down,
// up and click (a press and release over the same handler) up its hierarchy, and sends submit
// ("Submit" pressed) to the selected object.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        internal GameObject selected;
        GameObject hovered, pressed, clickTarget;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!systems.Contains(this)) systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this) return;
            var data = new PointerEventData(this) { position = Input.mousePosition };
            GameObject over = Graphic.TopmostAt(data.position);
            if (over != hovered)
            {
                ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(hovered, data, (h, d) => h.OnPointerExit((PointerEventData)d));
                hovered = over;
                ExecuteEvents.ExecuteHierarchy<IPointerEnterHandler>(over, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
            }
            if (Input.GetMouseButtonDown(0))
            {
                pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(over, data, (h, d) => h.OnPointerDown((PointerEventData)d));
                clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            }
            if (Input.GetMouseButtonUp(0))
            {
                ExecuteEvents.Execute<IPointerUpHandler>(pressed, data, (h, d) => h.OnPointerUp((PointerEventData)d));
                if (clickTarget != null && clickTarget == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
                    ExecuteEvents.Execute<IPointerClickHandler>(clickTarget, data, (h, d) => h.OnPointerClick((PointerEventData)d));
                pressed = clickTarget = null;
            }
            if (Input.WentDown("Submit") && selected != null)
                ExecuteEvents.Execute<ISubmitHandler>(selected, new BaseEventData(this), (h, d) => h.OnSubmit(d));
        }
    }
}
