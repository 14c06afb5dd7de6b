using UnityEngine;
using UnityEngine.Networking;

public class MoreApps : MonoBehaviour
{

    public string AndroidUrl;
    public string AppleUrl;

    public void ShowMoreApps()
    {
        // Opens AppleUrl on Apple devices and AndroidUrl elsewhere.
        Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? AppleUrl : AndroidUrl);
    }
}
