using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OverlayBackground : MonoBehaviour
{		
	private Image image;
	
	[Range(0f, 1f)]
	public float opacity = 0.7f;
	
	//--------------------------------------
	// Init
	//--------------------------------------
	
	void Awake()
	{
		image = GetComponent<Image>();
		// Starts transparent and disabled, so it neither shows nor catches raycasts until Show.
		image.color = new Color(0, 0, 0, 0);
		image.enabled = false;
	}
	
	//--------------------------------------
	// Show / Hide
	//--------------------------------------
	
	public void Show()
	{
		// Kills a running Hide fade, so its completion cannot disable the shown image.
		image.DOKill();
		image.enabled = true;
		image.DOColor(new Color(0, 0, 0, opacity), 0.5f).SetEase(Ease.OutCirc);
	}
	
	public void Hide()
	{
		image.DOColor(new Color(0, 0, 0, 0), 0.4f).SetEase(Ease.InCirc).OnComplete(delegate
		{
			// The image is disabled only after the fade finishes, so the fade stays visible.
			image.enabled = false;
		});
	}
}
