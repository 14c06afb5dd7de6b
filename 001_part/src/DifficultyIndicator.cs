/*
 * Shows the current difficulty as upper-case localized text, refreshes it whenever MainManager
 * raises onDifficultyChange, and opens the difficulty selector through AlertManager. The handler
 * added in Start is removed in OnDestroy.
 */
using TMPro;
using UnityEngine;

public class DifficultyIndicator : MonoBehaviour
{
  public TextMeshProUGUI text;

  void Start() {
    MainManager.Instance.onDifficultyChange += UpdateContent;
    UpdateContent();
  }

  void UpdateContent() {
    string key = null;
    switch (MainManager.Instance.Difficulty) {
        case GameDifficulty.Easy:
            key = "app_difficulty_easy";
            break;
        case GameDifficulty.Normal:
            key = "app_difficulty_normal";
            break;
        case GameDifficulty.Hard:
            key = "app_difficulty_hard";
            break;
        // Any value outside the three known ones falls back to the unknown label key.
        default:
            key = "app_difficulty_unknown";
            break;
    }
    text.text = LanguageManager.GetText(key, null).ToUpper();
  }

  public void OpenDifficultyModal() {
    AlertManager.Instance.ShowDifficultySelector();
  }

  void OnDestroy() {
    // Guarded so teardown works when the manager instance is null.
    if (MainManager.Instance != null) {
        MainManager.Instance.onDifficultyChange -= UpdateContent;
    }
  }
}
