/*
 * Awake fades the label out and raises the panel 200 units above its home position. Show
 * optionally replaces the text with an upper-cased name, then fades the label in and drops the
 * panel back to its home Y.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class MPTransitionUserDetails : MonoBehaviour
{
	public TextMeshProUGUI label;
	public MPTransitionCoinsBadge coinsBadge;
	
	private const float AnimationOffset = 200f;
	
	private Vector2 defaultPosition;
	
	//--------------------------------------
	// Start / Data Functions
	//--------------------------------------
	
	void Awake()
	{
		label.alpha = 0;
		
		RectTransform rTransform = (RectTransform)transform;
		defaultPosition = rTransform.anchoredPosition;

		rTransform.anchoredPosition = defaultPosition + (Vector2.up * AnimationOffset);
	}
	
	//--------------------------------------
	// Misc
	//--------------------------------------
	
	public void SetText(string text)
	{
		label.text = text;
	}
	
	public void Show ()
	{
		// Passing null keeps the current label, for example the "ME" text the controller sets with
		// SetText.
		Show(null);	
	}
	
	//--------------------------------------
	// Animate
	//--------------------------------------
	
	public void Show (string userName)
	{
		// Null or empty keeps the existing text; otherwise, for example, "ana" becomes "ANA".
		if (!string.IsNullOrEmpty(userName))
		{
			label.text = userName.ToUpper();
		}
		
		label.DOFade(1, 0.5f).SetEase(Ease.InCubic);
		
		RectTransform rTransform = (RectTransform)transform;

		rTransform.DOAnchorPosY(defaultPosition.y, 0.8f).SetEase(Ease.OutQuint);
	}
}
