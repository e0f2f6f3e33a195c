/*
 * Reads the parts of a TRS matrix from its columns: position from column 3 with w dropped,
 * rotation from LookRotation of columns 2 and 1, with identity if column 2 is zero, and scale from
 * the column lengths, so any sign of a negative scale is lost. GetDirection returns column 2 as it
 * is, so its length equals the z scale.
 */
using UnityEngine;

public static class Matrix4x4Extensions
{
    public static Vector3 GetPosition(this Matrix4x4 transform)
    {
        return transform.GetColumn(3);
    }

    public static Quaternion GetRotation(this Matrix4x4 transform)
    {
        Vector3 forward = transform.GetColumn(2);
        Vector3 upwards = transform.GetColumn(1);
        if (forward == Vector3.zero)
        {
            return Quaternion.identity;
        }
        return Quaternion.LookRotation(forward, upwards);
    }

    public static Vector3 GetDirection(this Matrix4x4 transform)
    {
        return transform.GetColumn(2);
    }

    public static Vector3 GetScale(this Matrix4x4 transform)
    {
        return new Vector3(transform.GetColumn(0).magnitude, transform.GetColumn(1).magnitude, transform.GetColumn(2).magnitude);
    }
}
