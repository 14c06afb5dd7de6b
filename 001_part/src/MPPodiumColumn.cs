/*
 * Shows one podium entry. It fills the avatar, name, score and coin labels from userData, counts
 * the coin label up to a new value, and sets its height either instantly or by tween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class MPPodiumColumn : MonoBehaviour
{
    public bool isMe;
    [Range(1, 3)] public int position;
    public WebImage image;
    public TextMeshProUGUI nameLabel;
    public TextMeshProUGUI coinsLabel;
    public TextMeshProUGUI scoreLabel;
    [System.NonSerialized] public UserScoreData userData;

    public void UpdateContent()
    {
        // A column with no data keeps its current labels.
        if (userData == null)
        {
            return;
        }
        coinsLabel.text = MPGameController.Instance.CoinsPerPlayer.ToCoinsString();
        scoreLabel.text = userData.score.ToScoreString();
        // The player's own column takes its picture from the logged-in user, or null when no one
        // is logged in, and its name label is left untouched.
        if (isMe)
        {
            var data = LoginManager.Instance.UserData;
            image.Url = data == null ? null : data.imageUrl;
        }
        else
        {
            nameLabel.text = userData.user.name.ToUpper();
            image.Url = userData.user.imageUrl;
        }
    }

    public void UpdateCoins(int coins, float duration)
    {
        // The label tweens to the new amount, scrambling its numerals during the count.
        coinsLabel.DOText(coins.ToCoinsString(), duration, true, ScrambleMode.Numerals).SetEase(Ease.InCubic);
    }

    public void UpdateHeight(float height, float duration, Ease ease)
    {
        var rectTransform = (RectTransform)transform;
        var size = rectTransform.sizeDelta;
        size.y = height;
        // A zero or negative duration sets the height at once. Only the y size changes.
        if (duration <= 0)
        {
            rectTransform.sizeDelta = size;
        }
        else
        {
            rectTransform.DOSizeDelta(size, duration).SetEase(ease);
        }
    }
}
