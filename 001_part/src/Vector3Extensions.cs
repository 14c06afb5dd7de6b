/*
 * Returns a copy of a Vector3 with one component replaced; as Vector3 is a struct, the original is
 * unchanged.
 */
using UnityEngine;

public static class Vector3Extensions
{
    public static Vector3 WithX(this Vector3 vector, float x) {
        return new Vector3(x, vector.y, vector.z);
    }
    public static Vector3 WithY(this Vector3 vector, float y) {
        return new Vector3(vector.x, y, vector.z);
    }
    public static Vector3 WithZ(this Vector3 vector, float z) {
        return new Vector3(vector.x, vector.y, z);
    }
}
