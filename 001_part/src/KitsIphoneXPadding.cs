/*
 * Sets the attached horizontal layout group's top padding once at start: 220 when the screen
 * aspect ratio is within 0.01 of 1125/2436, otherwise 180, and nothing without a group.
 */
using UnityEngine;
using UnityEngine.UI;

public class KitsIphoneXPadding : MonoBehaviour {

    HorizontalLayoutGroup layoutGroup;

	void Start ()
	{
	    layoutGroup = GetComponent<HorizontalLayoutGroup>();
        if (layoutGroup == null) return;
        float iPhoneXAspectRatio = 1125f / 2436f;
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        if (Mathf.Abs(aspectRatio - iPhoneXAspectRatio) > 0.01f)
        {
            layoutGroup.padding.top = 180;
        }
        else
        {
            layoutGroup.padding.top = 220;
        }
    }
	
	void Update () {
	
	}
}
