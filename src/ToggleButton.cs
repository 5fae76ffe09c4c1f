using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An on/off button of the older screens: a click flips it and reports the new value; its image
/// takes the colour of its colour block for the pointer's state (normal, highlighted while the
/// pointer is over it, pressed while held down). Setting the colours shows them at once.
/// </summary>
public class ToggleButton : Selectable, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	public bool isOn;
	public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

	[SerializeField]
	private ColorBlock m_colors = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f) };
	private bool pointerOver;
	private bool pointerDown;

	public ColorBlock colors
	{
		get { return m_colors; }
		set
		{
			m_colors = value;
			applyColour();
		}
	}

	void Start()
	{
		applyColour();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!IsActive())
		{
			return;
		}
		isOn = !isOn;
		onValueChanged.Invoke(isOn);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		pointerOver = true;
		applyColour();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		pointerOver = false;
		applyColour();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		pointerDown = true;
		applyColour();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		pointerDown = false;
		applyColour();
	}

	private void applyColour()
	{
		if (image != null)
		{
			image.color = pointerDown ? m_colors.pressedColor : pointerOver ? m_colors.highlightedColor : m_colors.normalColor;
		}
	}
}
