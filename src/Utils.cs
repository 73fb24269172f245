using UnityEngine;

/// <summary>
/// Helpers for aim angles, object sizes in world units and circle overlap.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Brings an angle in degrees into -180..180, then clamps it into [min, max]. So -200 (a touch
    /// below and to the left) counts as 160 and clamps to the left limit.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        angle = Mathf.Repeat(angle + 180f, 360f) - 180f;
        return Mathf.Clamp(angle, min, max);
    }

    public static float GetWidthByRenderer(GameObject obj)
    {
        return obj.GetComponent<Renderer>().bounds.size.x;
    }

    public static float GetHeightByRenderer(GameObject obj)
    {
        return obj.GetComponent<Renderer>().bounds.size.y;
    }

    public static float GetWidthByBoxCollider(GameObject obj)
    {
        return obj.GetComponent<BoxCollider2D>().size.x * obj.transform.localScale.x;
    }

    /// <summary>
    /// Circles that only touch (distance equal to r1 + r2) do not intersect.
    /// </summary>
    public static bool DoCirclesIntersect(float x1, float y1, float r1, float x2, float y2, float r2)
    {
        float dx = x2 - x1;
        float dy = y2 - y1;
        float radii = r1 + r2;
        return dx * dx + dy * dy < radii * radii;
    }
}
