/*
 * Calls a callback when the primary button is released without having moved from its press point,
 * unless the press started over UI.
 */
using System;
using UnityEngine;

public class TapGesture : Gesture
{
	private Action onTap = null;

	protected Vector3 startMousePosition;
	protected Vector3 lastMousePosition;
	protected bool canceled;

	public static void Add(GameObject gameObject, Action callback)
	{
		TapGesture tapGestureRecognizer = gameObject.AddComponent<TapGesture>();
		tapGestureRecognizer.onTap = callback;
	}

	void Update()
	{
		if (onTap == null)
			return;

		//	Update mouse position
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        //	Initial touch
        if (Input.GetMouseButtonDown(0))
        {
            canceled = UIHelper.ContainsTouch();
            startMousePosition = lastMousePosition = mousePos;
        }
        //	Touch down
        else if (Input.GetMouseButton(0))
        {
            // A squared distance of 0.02 is about 0.14 world units; moving that far while held
            // cancels the tap.
            if ((mousePos - startMousePosition).sqrMagnitude >= 0.02)
            {
                canceled = true;
            }
        }
        //	Touch end
        else if (Input.GetMouseButtonUp(0) && !canceled)
        {
            onTap();
        }

		lastMousePosition = mousePos;
	}
}
