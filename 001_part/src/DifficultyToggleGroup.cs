/*
 * Single-choice toggle group of easy, normal and hard buttons kept in step with MainManager's
 * difficulty both ways: selecting a button sets the difficulty, and a difficulty change selects
 * the matching button. Button ids are the lowercase enum names, which is how Start and
 * OnDifficultyChange find the button to select. Clicks are also forwarded through onButtonClick.
 */
using UnityEngine;

public class DifficultyToggleGroup : AnimatedToggleGroup
{
    [System.Serializable]
    public class ButtonClickedEvent : UnityEngine.Events.UnityEvent<AnimatedToggleButton>
    {}

    [Header("Difficulty Buttons")]
    public AnimatedToggleButton easyButton;
    public AnimatedToggleButton normalButton;
    public AnimatedToggleButton hardButton;

    [Header("Events")]
    public ButtonClickedEvent onButtonClick = new ButtonClickedEvent();

    void Awake() {
        // Turns off multiple and empty selection in the base group, so one difficulty stays
        // chosen.
        allowsMultipleSelection = false;
        allowsEmptySelection = false;

        // These ids must equal the lowercase GameDifficulty names, since Start and
        // OnDifficultyChange select by Difficulty.ToString().ToLower().
        easyButton.id = "easy";
        normalButton.id = "normal";
        hardButton.id = "hard";
        buttons = new AnimatedToggleButton[] {easyButton, normalButton, hardButton};
        // Subscribed here and removed in OnDestroy.
        MainManager.Instance.onDifficultyChange += OnDifficultyChange;
    }

    protected override void Start() {
        // The current difficulty is selected before base.Start runs.
        Select(MainManager.Instance.Difficulty.ToString().ToLower());
        base.Start();
        foreach (AnimatedToggleButton button in buttons) {
            // Each foreach pass has its own button variable, so each listener forwards its own
            // button.
            button.onClick.AddListener(() => OnButtonClick(button));
        }
    }

    void OnButtonClick(AnimatedToggleButton button) {
        if (onButtonClick != null) {
            onButtonClick.Invoke(button);
        }
    }

    protected override void OnButtonStateChange(AnimatedToggleButton button, bool state) {
        base.OnButtonStateChange(button, state);
        if (state) {
            // Only a newly selected button changes the difficulty; an unknown id is ignored.
            switch (button.id) {
                case "easy":
                    MainManager.Instance.Difficulty = GameDifficulty.Easy; 
                    break;
                case "normal":
                    MainManager.Instance.Difficulty = GameDifficulty.Normal; 
                    break;
                case "hard":
                    MainManager.Instance.Difficulty = GameDifficulty.Hard; 
                    break;
            }
        } 
    }

    void OnDifficultyChange() {
        string id = MainManager.Instance.Difficulty.ToString().ToLower();
        Select(id);
    }

    void OnDestroy() {
        if (MainManager.Instance != null) {
            MainManager.Instance.onDifficultyChange -= OnDifficultyChange;
        }
    }
}
