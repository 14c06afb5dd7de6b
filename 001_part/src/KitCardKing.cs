/*
 * Switches a card between its king and no-king views from the kit's stored king data, filling in
 * the name, score and profile image when a king exists.
 */
using TMPro;
using UnityEngine;

public class KitCardKing : MonoBehaviour
{
    public GameObject noKingContainer;
    public GameObject kingContainer;
    public TextMeshProUGUI nameLabel;
    public TextMeshProUGUI scoreLabel;
    public WebImage profileImage;

    [System.NonSerialized]
    public Kit kit;

    void Start()
    {
        UpdateContainers();
    }

    public void UpdateContainers()
    {
        // A missing kit counts as having no king.
        bool hasKing = (kit != null && kit.HasKing);
        noKingContainer.SetActive(!hasKing);
        kingContainer.SetActive(hasKing);

        if (hasKing) {
            UpdateKingUI();
        }
    }

    void UpdateKingUI()
    {
        nameLabel.text = kit.KingName;
        scoreLabel.text = kit.KingScore.ToScoreString() + " " + LanguageManager.GetText("app_kits_rank_item_points").ToUpper();
        // The image URL is cleared and reassigned only when it changed; an unchanged URL is left
        // alone.
        if (kit.KingImageUrl != profileImage.Url) {
            profileImage.Url = null;
            profileImage.Url = kit.KingImageUrl;
        }
    }
}
