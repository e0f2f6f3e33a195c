/*
 * Builds a Rect from a RectTransform's four world corners, dropping z. The x and y hold the
 * average of the corners, their centre, while width and height span their axis-aligned bounds; for
 * a unit square turned 45° that is about 1.414 each way. GetLocalRect does the same computation on
 * world corners, so its result is in world space as well.
 */
using UnityEngine;

public static class RectTransformExtensions
{
    public static Rect GetWorldRect(this RectTransform transform)
    {
        Vector3[] corners = new Vector3[4];
        transform.GetWorldCorners(corners);
        Vector2 position = (corners[0] + corners[1] + corners[2] + corners[3]) * 0.25f;
        Vector2 max = Vector2.Max(Vector2.Max(Vector2.Max(corners[0], corners[1]), corners[2]), corners[3]);
        Vector2 min = Vector2.Min(Vector2.Min(Vector2.Min(corners[0], corners[1]), corners[2]), corners[3]);
        Vector2 size = new Vector2(max.x - min.x, max.y - min.y);
        return new Rect(position, size);
    }

    public static Rect GetLocalRect(this RectTransform transform)
    {
        Vector3[] corners = new Vector3[4];
        transform.GetWorldCorners(corners);
        Vector2 position = (corners[0] + corners[1] + corners[2] + corners[3]) * 0.25f;
        Vector2 max = Vector2.Max(Vector2.Max(Vector2.Max(corners[0], corners[1]), corners[2]), corners[3]);
        Vector2 min = Vector2.Min(Vector2.Min(Vector2.Min(corners[0], corners[1]), corners[2]), corners[3]);
        Vector2 size = new Vector2(max.x - min.x, max.y - min.y);
        return new Rect(position, size);
    }
}
