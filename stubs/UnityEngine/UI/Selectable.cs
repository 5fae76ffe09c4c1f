// Stand-in for the engine's Selectable: a UI element that can be selected (the current event
// system's selected object receives submit); its image is the Image beside it unless set.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        Image imageRef;

        public Image image { get => imageRef != null ? imageRef : imageRef = GetComponent<Image>(); set => imageRef = value; }

        public virtual void Select()
        {
            if (EventSystem.current != null && IsActive()) EventSystem.current.selected = gameObject;
        }
    }
}
