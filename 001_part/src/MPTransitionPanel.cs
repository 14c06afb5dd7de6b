/*
 * Slides one player panel in and out along a line tilted by angle, and drives its randomization
 * roulette. Start records the anchored position as home and moves the panel 600 units away. Show
 * bounces it home and starts randomizing, and Hide sends it back out. The controller assigns
 * pictureUrl and playerName before calling StopRoulette, which uses both.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MPTransitionPanel : MonoBehaviour
{		
	public MPRandomizationController randomizationController;
	public MPTransitionUserDetails details;
	
	public float angle = -6.4f;
	
	private float AnimationOffset = 600f;
	
	private Vector2 defaultPosition;
	
	/// <summary>
	/// Not saved with the component; it is assigned at runtime just before StopRoulette.
	/// </summary>
	[System.NonSerialized]
	public string pictureUrl;

	[System.NonSerialized]
	public string playerName;
	
	//--------------------------------------
	// Start / Data Functions
	//--------------------------------------
	
	void Start()
	{
		RectTransform rTransform = (RectTransform)transform;
		defaultPosition = rTransform.anchoredPosition;
		
		rTransform.anchoredPosition = GetPosition(AnimationOffset);
	}
	
	//--------------------------------------
	// Misc
	//--------------------------------------
	
	Vector2 GetPosition(float offset)
	{
		// For angle -6.4: cos ≈ 0.9938, sin ≈ -0.1115, and the sign is -1. An offset of 600
		// therefore gives about (+596, +67) from home. A positive angle mirrors x and flips y,
		// giving about (-596, -67).
		return defaultPosition + new Vector2(-Mathf.Cos(angle * Mathf.Deg2Rad) * offset * Mathf.Sign(angle), -Mathf.Sin(angle * Mathf.Deg2Rad) * offset);
	}
	
	//--------------------------------------
	// Animate move
	//--------------------------------------
	
	public void Show()
	{
		RectTransform rTransform = (RectTransform)transform;
		
		rTransform.DOAnchorPos(defaultPosition, 0.7f).SetEase(Ease.OutBounce);
		
		// Set before starting; Hide sets it to false again.
		randomizationController.playsEffect = true;
		randomizationController.StartRandomization();
	}
	
	public void Hide()
	{
		randomizationController.playsEffect = false;
		
		RectTransform rTransform = (RectTransform)transform;
		
		rTransform.DOAnchorPos(GetPosition(AnimationOffset), 0.4f).SetEase(Ease.InQuint);
	}
	
	//--------------------------------------
	// Animate rotation
	//--------------------------------------
	
	public void StopRoulette()
	{
		randomizationController.StopRandomization(pictureUrl);
		
		details.Show(playerName);
	}
}
