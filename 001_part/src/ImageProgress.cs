/*
 * Shows the sprite from sequence picked by progress; setting Progress or editing it in the
 * Inspector refreshes the Image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageProgress : MonoBehaviour {
	[SerializeField]
	[Range(0, 5)]
	private int progress;
	public Sprite[] sequence = new Sprite[0];

	public int Progress {
		get => progress;
		set {
			progress = value;
			UpdateImage();
		}
	}

	private void UpdateImage() {
		if (sequence == null || sequence.Length == 0) {
			return;
		}
		// Out-of-range values clamp: with four sprites, progress 5 shows index 3.
		int index = Mathf.Clamp(progress, 0, sequence.Length - 1);

		var image = GetComponent<Image>();
		image.sprite = sequence[index];
	}

	private void OnValidate() {
		UpdateImage();
	}
}
