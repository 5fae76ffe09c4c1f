using UnityEngine;

/// <summary>
/// Helpers for the uGUI screens.
/// </summary>
public class UIUtils
{
	/// <summary>
	/// The colour as rich-text hex, RRGGBBAA, for "&lt;color=#...&gt;" tags.
	/// </summary>
	public static string ColorToHex(Color color)
	{
		Color32 c = color;
		return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
	}

	/// <summary>
	/// An empty layer stretched over the whole parent, for stacking content drawn later (e.g.
	/// roads under locations).
	/// </summary>
	public static GameObject createLayer(string name, GameObject parent)
	{
		GameObject layer = new GameObject(name);
		RectTransform rect = layer.AddComponent<RectTransform>();
		rect.SetParent(parent.transform, false);
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		return layer;
	}
}
