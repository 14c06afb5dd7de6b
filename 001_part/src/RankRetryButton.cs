/*
 * When its animated button is clicked, refreshes the nearest RankController above it in the
 * hierarchy.
 */
using UnityEngine;

public class RankRetryButton : MonoBehaviour
{
    void Awake() {
        var button = GetComponent<AnimatedButton>();
        button.onClick.AddListener(OnButtonClick);
    }

    void OnButtonClick() {
        var ranking = GetComponentInParent<RankController>();
        ranking.Refresh();
    }
}
