/*
 * Sets both labels from Data's title and message after the base update, even when those fields are
 * empty.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class AlertMessage : Alert {

    public TextMeshProUGUI titleLabel;
    public TextMeshProUGUI messageLabel;

    protected override void UpdateContent() {
        base.UpdateContent( );

        titleLabel.text = Data.title;
        messageLabel.text = Data.message;


    }

}
