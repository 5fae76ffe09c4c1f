using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows a tooltip for a piece of the older screens while the pointer is over it: the tooltip
/// object is shown with this handler's text and hidden again when the pointer leaves.
/// </summary>
public class TooltipEventHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public string tooltipText = string.Empty;
	public GameObject tooltip;
	public TextMeshProUGUI tooltipLabel;

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (tooltip == null || string.IsNullOrEmpty(tooltipText))
		{
			return;
		}
		if (tooltipLabel != null)
		{
			tooltipLabel.text = tooltipText;
		}
		tooltip.SetActive(true);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (tooltip != null)
		{
			tooltip.SetActive(false);
		}
	}
}
