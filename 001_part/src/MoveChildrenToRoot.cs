/*
 * On Awake, detaches every child to the scene root and then destroys its own object. It always
 * takes index 0, because each detach shrinks childCount.
 */
using UnityEngine;

public class MoveChildrenToRoot : MonoBehaviour
{
    private void Awake() {
        int i = 0;
        while (transform.childCount > 0) {
            var child = transform.GetChild(0);
            child.SetParent(null);
            i++;
        }
        Destroy(gameObject);
    }
}
