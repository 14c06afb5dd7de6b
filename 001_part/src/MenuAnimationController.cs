/*
 * Scrubs a frozen animation clip so the menu's shape follows the ScrollRect's vertical offset
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MenuAnimationController : MonoBehaviour
{
    public ScrollRect scrollView;
    public float scrollpos;
	public bool PauseAnimation = false;

    private Animation anim;

    private void Start()
    {
		if (scrollView != null || PauseAnimation)
		{
	        anim = this.GetComponent<Animation>();
	        anim.Play("MenuQuandoScrolla");
	        // Zero speed stops the clip from advancing, so only the time set in Update moves it.
	        anim["MenuQuandoScrolla"].speed = 0.0f;
		}
    }

    private void Update()
    {
		if (scrollView == null)
		{
			return;
		}
        // 0.00: Posição inicial (o menu fica exibido completo)
        // 1.00: Posição final (o menu fica exibido reduzido)
        float pos = Mathf.Clamp(scrollView.content.anchoredPosition.y, 0, 220);
        // The offset is clamped to 0–220 and divided by 180, so y = 90 gives time 0.5, and
        // anything at or above 220 gives about 1.22.
        float percPos = pos / 180;
        scrollpos = percPos;
        anim["MenuQuandoScrolla"].time = scrollpos;
    }

}
