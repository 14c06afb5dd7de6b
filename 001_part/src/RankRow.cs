using TMPro;
using UnityEngine;

/// <summary>
/// One line of a ranking: place, picture, name and score, with its end separator.
/// </summary>
public class RankRow : MonoBehaviour
{
    public TextMeshProUGUI positionLabel;
    public TextMeshProUGUI nameLabel;
    public TextMeshProUGUI scoreLabel;
    public WebImage picture;
    public RankRowEndSeparator separator;

    public void SetContent(int position, RankItemData item)
    {
        positionLabel.text = position.ToString();
        scoreLabel.text = item.score.ToScoreString();

        var user = item.user;
        nameLabel.text = user == null ? string.Empty : (user.name ?? user.username ?? string.Empty).ToUpper();
        picture.Url = string.IsNullOrEmpty(item.imageUrl) && user != null ? user.imageUrl : item.imageUrl;
        separator.SeparatesPlayer = false;
    }
}
