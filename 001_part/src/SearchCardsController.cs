/*
 * Drives the card search UI. StartTyping reveals and focuses the input field and hides the
 * categories and other buttons. OnQueryChange filters the shared cards list by the trimmed query
 * and toggles the no-results view. CancelSearch reverses all of this and clears the filter. The
 * isSearching flag makes repeated start or cancel calls do nothing, and the cards canvas's
 * will-hide event cancels any active search.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SearchCardsController : MonoBehaviour
{
    public InputField inputField;
    public SearchCardsNoResults noResults;
    public WalletController walletController;
    public AnimatedButton cancelSearchButton;
    public AnimatedButton[] buttonsToHide;

    private bool isSearching;

    void Awake() {
    	inputField.transform.localScale = Vector3.zero;
        cancelSearchButton.gameObject.SetActive(false);
    }

    void Start() {
    	KitCardsCanvas.Instance.onWillHide.AddListener(CancelSearch);
    }

    public void OnQueryChange() {
    	var query = inputField.text.Trim();

        KitCardsController.Instance.FilterByQuery(query);

        // The no-results view appears only for a non-empty query, so an empty or all-space query
        // keeps it hidden.
        if (KitCardsController.Instance.CardsList.VisibleRows.Length == 0 && query.Length > 0) {
        	noResults.Show();
        }
        else {
        	noResults.Hide();
        }
    }

    public void StartTyping() {
    	if (isSearching) { return; }

        isSearching = true;

        inputField.gameObject.SetActive(true);
        inputField.ActivateInputField();

        // Killing running scale tweens first stops a quick start after a cancel from fighting the
        // shrink animation.
        inputField.transform.DOKill();
        inputField.transform.DOScale(1, 0.3f).SetEase(Ease.OutCubic);

        cancelSearchButton.gameObject.SetActive(true);
        cancelSearchButton.Show();
        
        KitCategoriesController.Instance.Hide(true);
        SetButtonsHidden(true);
    }

    public void CancelSearch() {
        if (!isSearching) { return; }

        isSearching = false;

        noResults.Hide();

        inputField.text = string.Empty;
        inputField.DeactivateInputField();

        inputField.transform.DOKill();
        inputField.transform.DOScale(0, 0.3f).SetEase(Ease.InCubic);

        KitCardsController.Instance.FilterByQuery(string.Empty);

        KitCategoriesController.Instance.Show(true);

        cancelSearchButton.Hide();
        SetButtonsHidden(false);
    }

    void SetButtonsHidden(bool hidden) {
        foreach (var button in buttonsToHide) {
            if (hidden) {
                button.Hide();
            }
            else {
                button.Show();
            }
        }
    }

    void OnDestroy() {
        // The canvas singleton may already be gone during teardown, so unregistering is skipped in
        // that case.
        if (KitCardsCanvas.Instance != null) {
            KitCardsCanvas.Instance.onWillHide.RemoveListener(CancelSearch);
        }
    }
}
