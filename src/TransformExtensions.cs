/*
 * Sets a transform's local position, rotation and scale to identity values, copies them from
 * another transform, or takes them from a TRS matrix using Matrix4x4Extensions. Only local values
 * are touched, so copying between transforms with different parents gives different world poses.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static void Reset(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    public static void Copy(this Transform transform, Transform otherTransform)
    {
        transform.localPosition = otherTransform.localPosition;
        transform.localRotation = otherTransform.localRotation;
        transform.localScale = otherTransform.localScale;
    }

    public static void SetTRS(this Transform transform, Matrix4x4 trs)
    {
        transform.localPosition = trs.GetPosition();
        transform.localRotation = trs.GetRotation();
        transform.localScale = trs.GetScale();
    }
}
