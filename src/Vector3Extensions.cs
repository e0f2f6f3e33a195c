/*
 * Flattens a vector onto the XZ plane, either as a Vector2 with z in y or as a Vector3 with y set
 * to 0.
 */
using UnityEngine;

public static class Vector3Extensions
{
    public static Vector2 GetXZ2(this Vector3 vector)
    {
        return new Vector2(vector.x, vector.z);
    }

    public static Vector3 GetXZ3(this Vector3 vector)
    {
        return new Vector3(vector.x, 0.0f, vector.z);
    }
}
