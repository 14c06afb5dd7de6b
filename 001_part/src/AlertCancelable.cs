/*
 * Fills the title and message labels from Data after the base update, keeping a label's current
 * text when its field is empty.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class AlertCancelable : Alert {

	public TextMeshProUGUI titleLabel;
	public TextMeshProUGUI messageLabel;

	protected override void UpdateContent()
	{
		base.UpdateContent();

		if(!string.IsNullOrEmpty(Data.title))
			titleLabel.text = Data.title;
		if(!string.IsNullOrEmpty(Data.message))
			messageLabel.text = Data.message;
	}
}
