/*
 * Alert that also fills a title and a message label from Data whenever Data is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AlertWithoutButton : Alert {
    public TextMeshProUGUI titleLabel;
    public TextMeshProUGUI messageLabel;

    protected override void UpdateContent() {
        base.UpdateContent();

        titleLabel.text = Data.title;
        messageLabel.text = Data.message;
    }
}
