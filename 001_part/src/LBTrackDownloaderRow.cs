/*
 * One kit entry in the downloader list. Start fills the labels and pad colour from kitData and
 * wires the row's button to onPress. Both fields must be assigned after instantiation and before
 * Start runs, as the downloader does.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LBTrackDownloaderRow : MonoBehaviour {

	public TextMeshProUGUI kitNameLabel;
	public TextMeshProUGUI inspirationLabel;
	public Image pad;

	[HideInInspector]
	public KitData kitData;

	[HideInInspector]
	public Action<LBTrackDownloaderRow> onPress;

	#region LifeCycle

	void Start() {
		kitNameLabel.text = ("KIT " + kitData.name).ToUpper();
		inspirationLabel.text = kitData.authorName + " - " + kitData.musicTitle;
		pad.color = ColorHelper.FromString(kitData.colorBackground);
		Button button = GetComponentInChildren<Button>();
		button.onClick.AddListener(() => {
		    // Guarded, so a row without a callback ignores clicks.
		    if (onPress != null) {
				onPress(this);
			}
		});
	}

	#endregion

}
