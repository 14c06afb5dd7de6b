/*
 * Sends the per-frame world-space pointer movement, measured relative to the camera, to onPan
 * while the primary button is held. After release it keeps sending a shrinking copy of the last
 * movement. A press that starts over UI suppresses both until the next press.
 */
using System;
using UnityEngine;

public class PanGesture : Gesture
{
	public Action<Vector2> onPan = null;
	
	protected Vector2 startMousePosition;
	protected Vector2 lastMousePosition;

	private Vector2 delta;
    private Camera mainCamera;

	private bool valid = true;

    private void Awake()
    {
        mainCamera = Camera.main;
    }

    public static void Add(GameObject gameObject, Action<Vector2> callback)
	{
		PanGesture panGestureRecognizer = gameObject.AddComponent<PanGesture>();
		panGestureRecognizer.onPan = callback;
	}

	private void Update()
	{
		//	Update mouse position
		Vector3 mousePos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		mousePos -= mainCamera.transform.localPosition;

        //	Initial touch
        if(Input.GetMouseButtonDown(0))
        {
            startMousePosition = lastMousePosition = mousePos;
            valid = !UIHelper.ContainsTouch();
        }

		//	Cancel this touch
		if (!valid)
			return;

		//	Touch down
		if(Input.GetMouseButton(0))
		{
			delta = new Vector2(mousePos.x, mousePos.y) - lastMousePosition;

			if (onPan != null)
				onPan(delta);
		}
		//	Touch end
		else
		{
			// Each frame the delta keeps 96% of its length, e.g. 1.0, 0.96, 0.92, until its
			// squared length is approximately 0.
			delta *= 0.96f;

			if (onPan != null && !Mathf.Approximately(delta.sqrMagnitude, 0) )
				onPan(delta);
		}

		lastMousePosition = mousePos;
	}
}
