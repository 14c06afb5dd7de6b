using UnityEngine;

public class TrackTriggers : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Only the x scale follows the pad width. It is read once at Start, so later changes to
        // padScale are not applied.
        transform.localScale = new Vector3(PadsManager.Instance.padScale, 1, 1);
    }
}
