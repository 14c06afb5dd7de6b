using UnityEngine;
using UnityEngine.Networking;

public class MoreApps : MonoBehaviour
{

    public string AndroidUrl;
    public string AppleUrl;

    public void ShowMoreApps()
    {
        // Always opens AndroidUrl whatever the platform.
        Application.OpenURL(AndroidUrl);
    }
}
