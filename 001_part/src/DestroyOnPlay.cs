/*
 * Destroys the target's GameObject, or its own when no target is set, then itself.
 */
using UnityEngine;

public class DestroyOnPlay : MonoBehaviour
{
    public Transform target;

    void Awake() {
        Destroy(target == null ? gameObject : target.gameObject);
        Destroy(this);
    }
}
