// Stand-in for the FPS framework's helpers: object creation and removal, active checks, the
// cursor lock flag, and the maths helpers the game calls.
using UnityEngine;

public static class vp_Utility
{
    public static Object Instantiate(Object original) => Object.Instantiate(original);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Object.Instantiate(original, position, rotation);
    public static void Destroy(Object obj) => Object.Destroy(obj);
    public static bool IsActive(GameObject obj) => obj != null && obj.activeInHierarchy;

    /// Whether the mouse cursor is locked to the game view (held here; nothing draws a cursor).
    public static bool LockCursor { get; set; }
}

public static class vp_MathUtility
{
    /// The vector with any NaN component replaced by zero.
    public static Vector2 NaNSafeVector2(Vector2 vector) =>
        new Vector2(float.IsNaN(vector.x) ? 0f : vector.x, float.IsNaN(vector.y) ? 0f : vector.y);
}

public static class vp_3DUtility
{
    /// Horizontal angle in degrees (-180..180) from a forward direction at a point to a target;
    /// positive when the target is to the right.
    public static float LookAtAngleHorizontal(Vector3 startPos, Vector3 startForward, Vector3 endPos)
    {
        Vector3 to = endPos - startPos;
        float cross = startForward.z * to.x - startForward.x * to.z;
        float dot = startForward.x * to.x + startForward.z * to.z;
        return Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;
    }
}
