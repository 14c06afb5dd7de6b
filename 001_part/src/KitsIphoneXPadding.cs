using UnityEngine;
using UnityEngine.UI;

public class KitsIphoneXPadding : MonoBehaviour {

    HorizontalLayoutGroup Hor;

	void Start ()
	{
	    Hor = GetComponent<HorizontalLayoutGroup>();
        if (Hor == null) return;
        float iPhoneXAspectRatio = 1125f / 2436f;
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        // Screens within 0.01 of the 1125:2436 ratio get 220 top padding instead of 180 to clear
        // the notch.
        if (Mathf.Abs(aspectRatio - iPhoneXAspectRatio) > 0.01f)
        {
            Hor.padding.top = (int)180;
        }
        else
        {
            Hor.padding.top = (int)220;
        }
    }
	
	void Update () {
	
	}
}
