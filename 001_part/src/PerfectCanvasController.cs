/*
 * Singleton that counts consecutive and total perfect hits and tracks the best streak. Once the
 * streak reaches MinimumCombo, it drives a combo animator and two labels.
 */
using TMPro;
using UnityEngine;

public class PerfectCanvasController : MonoBehaviour
{
	public static PerfectCanvasController Instance;
	public Animator ComboAnimator;
	
	public TextMeshProUGUI NewValue;
	public TextMeshProUGUI OldValue;

	public int ComboCounter;
	public int PerfectsCounter;
	public int MaxCombo;

	public int MinimumCombo = 5;

	public void Awake()
	{
		// A second instance destroys its own object, so the first one stays as Instance.
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		ComboCounter = 0;
	}

	[ContextMenu("Add Combo")]
	public void AddCombo()
	{
		ComboCounter++;
		PerfectsCounter++;

		if (ComboCounter > MaxCombo)
			MaxCombo = ComboCounter;

		if (ComboCounter < MinimumCombo)
			return;

		OldValue.text = string.Empty + ComboCounter;

		// With MinimumCombo 5, the fifth hit sets combo_on. The sixth writes 6 and 5 to the labels
		// and fires add_combo.
		if (ComboCounter == MinimumCombo)
		{
			ComboAnimator.SetBool("combo_on",true);
		}
		else
		{
			UpdateTextUI();
			ComboAnimator.SetTrigger("add_combo");
		}
	}

	[ContextMenu("Kill Combo")]
	public void KillCombo()
	{
		OldValue.text = string.Empty + ComboCounter;
		ComboCounter = 0;
		ComboAnimator.SetBool("combo_on",false);
	}

	public void UpdateTextUI()
	{
		NewValue.text = string.Empty + ComboCounter;
		OldValue.text = string.Empty + (ComboCounter - 1);
    }
}
