using UnityEngine;

/// <summary>
/// Game camera; Rect is the part of the world it shows, in world units.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    public static CameraController Instance;

    private Camera gameCamera;

    public Rect Rect
    {
        get
        {
            Vector3 min = gameCamera.ScreenToWorldPoint(Vector3.zero);
            Vector3 max = gameCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
    }

    void Awake()
    {
        Instance = this;
        gameCamera = GetComponent<Camera>();
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
