/*
 * Each press of Space calls ScrollTo on this object's ScrollRect, passing the target and true.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScrollToAnimatedTests : MonoBehaviour
{
    public RectTransform target;

    // Update is called once per frame
    void Update()
    {
    	if (Input.GetKeyDown(KeyCode.Space)) {
    		var scroll = GetComponent<ScrollRect>();
    		scroll.ScrollTo(target, true);
    	}
    }
}
