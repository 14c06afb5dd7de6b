/*
 * Scales this object to the touch pad's width and centres it in a slot chosen by id, with an
 * optional divider moved to that slot's right edge.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AreaResize : MonoBehaviour {

	public RectTransform touchPadReference;
    public Transform divider;
	public int id; //[0-3] to left-middle-left-right positions

	int[] pos = {-2,-1,0,1};

	void Awake ()
    {
        setup();
    }

    void Start()
    {
        setup();
    }


    void Update ()
	{
		
	}

	public void setup()
	{
		Vector3 newPos = transform.position;
		// For id 1 and a width of 100: -1 * 100 + 50 = -50, the slot's centre; the divider then
		// lands at -100 + 100 = 0.
		newPos.x = pos[id]*touchPadReference.rect.width +touchPadReference.rect.width*0.5f;
		transform.position = newPos;

		Vector3 newScale = transform.localScale;
		newScale.x = touchPadReference.rect.width ;
		transform.localScale = newScale;

        if (divider == null)
            return;

        Vector3 newDividerPosition = divider.position;
        newDividerPosition.x = pos[id] * touchPadReference.rect.width + touchPadReference.rect.width;
        divider.position = newDividerPosition;
	}


}
