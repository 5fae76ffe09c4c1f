using UnityEngine;

/// <summary>
/// Sits on a comic scene's camera and keeps the gutters (the borders between comic pages) lined up
/// with the page strip: the page manager gives the offset of the strip in normalised screen units
/// as it scrolls, and the gutter shader reads it from the globals _GutterOffsetX/_GutterOffsetY.
/// </summary>
public class ComicGutters : MonoBehaviour
{
	public Vector2 offset;

	public void setOffset(float x, float y)
	{
		offset = new Vector2(x, y);
		Shader.SetGlobalFloat("_GutterOffsetX", x);
		Shader.SetGlobalFloat("_GutterOffsetY", y);
	}
}
