/*
 * Reparents a transform and resets its local position, rotation and scale.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static void MoveToParentAndReset(this Transform t, Transform parent) {
        // SetParent keeps the world pose here, but Reset then overwrites the local values, so the
        // object ends at the parent's origin with no rotation and unit local scale.
        t.SetParent(parent);
        t.Reset();
    }

    public static void Reset(this Transform t) {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }

}
