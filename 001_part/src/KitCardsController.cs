/*
 * Fills the kit card list from KitsManager's catalogue, filtered by the selected category or a
 * search query, and opens the kit a card stands for. ReloadList is the single rebuild path; it
 * runs on kit updates, subscription changes, new queries and ShowList. ShowList and HideList
 * stagger the entry and exit of the visible cards. OpenKit restarts the LoadKit coroutine, which
 * downloads the kit when needed behind a cancellable loading alert, loads its asset bundle and
 * presents MusicPreviewCanvas, or shows a failure alert. OnDestroy removes the listeners added in
 * Awake and Start.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using SoomlaContentEditor.AssetBundles;
using System.Collections.Generic;

public class KitCardsController : MonoBehaviour
{
    public static KitCardsController Instance;

    public Transform cardsContainer;
    public GameObject cardPrefab;
    public GameObject noKitsInCategory;

    private KitCardsList cardsList;
    private string filterQuery;

    /// <summary>
    /// True only when SuperTiles.IsDebug is set and the serialized flag is on. It makes LoadKit
    /// download even kits that are already downloaded.
    /// </summary>
    public bool ForceKitDownload => SuperTiles.IsDebug && forceKitDownload;
    [SerializeField] private bool forceKitDownload = false;

    public KitCardsList CardsList => cardsList;

    public bool IsSearching
    {
        // FilterByQuery trims the query, so a whitespace-only search such as "  " does not count
        // as searching.
        get { return !String.IsNullOrEmpty(filterQuery) && filterQuery.Length > 0; }
    }

    private void Awake()
    {
        Instance = this;
        cardsList = GetComponent<KitCardsList>();

        KitsManager.Instance.onKitsUpdated.AddListener(OnKitsUpdated);
    }

    private void OnSubscriptionUpdate(bool value)
    {
        ReloadList();
    }

    private void Start()
    {
        InAppPurchaseManager.Instance.onSubscriptionUpdate += OnSubscriptionUpdate;

        // Fetches the catalogue here only if it has not been updated since the app opened.
        if (!KitsManager.Instance.UpdatedSinceAppOpen)
            KitsManager.Instance.UpdateKits(null);
    }

    public void ShowList()
    {
        ReloadList();

        KitCategoryNoResults.Instance.Hide(false);
        // Hides the no-results panel at once, then checks it again by method name after 0.7 s.
        KitCategoryNoResults.Instance.Invoke("ShowIfNeeded", 0.7f);

        var cards = cardsList.GetVisibleRows<KitCard>();
        foreach (var card in cards)
        {
            card.PrepareForPresent();
        }

        // Every visible card is prepared before any card presents. The card with index 3 starts
        // 0.3 s after the call.
        foreach (var card in cards)
        {
            card.Present(card.index * 0.1f);
        }
    }

    public void HideList()
    {
        var cards = cardsList.GetVisibleRows<KitCard>();
        var index = 0;

        KitCategoryNoResults.Instance.Hide(true);

        foreach (var card in cards)
        {
            // Staggers in reverse: with four cards, the first waits 0.15 s and the last leaves at
            // once.
            card.GoAway((cards.Length - index - 1) * 0.05f);
            index++;
        }
    }

    private void OnKitsUpdated()
    {
        ReloadList();
    }

    void OnCancelOpenKit()
    {
        StopCoroutine("LoadKit");
    }

    /// <summary>
    /// Stops any running load before CurrentKit changes, because LoadKit reads CurrentKit when it
    /// starts. LoadKit is started by name so it can be stopped by name.
    /// </summary>
    public void OpenKit(Kit kit)
    {
        StopCoroutine("LoadKit");

        MainManager.Instance.CurrentKit = kit;
        StartCoroutine("LoadKit");
    }

    private IEnumerator LoadKit()
    {
        var kit = MainManager.Instance.CurrentKit;

        // The alert's cancel action sets this flag, and progress reports that arrive after a
        // cancel are ignored.
        bool canceled = false;
        bool needsDownload = !kit.IsDownloaded || ForceKitDownload;

        if (needsDownload)
        {
            var loading = AlertManager.Instance.ShowLoading(LanguageManager.GetText("app_kits_downloading_kit"), true,
                () =>
                {
                    canceled = true;
                    OnCancelOpenKit();
                });

            yield return KitsManager.Instance.DownloadKit(kit, ForceKitDownload, progress =>
            {
                if (canceled) return;
                loading.SetProgress(progress);
            }, null);
        }

        yield return kit.LoadAssetBundleAsync();

        AlertManager.Instance.HideLoading();

        // A null asset bundle is treated as a failure, whether or not a download ran.
        if (kit.AssetBundle != null)
        {
            kit.IsNew = false;

            var card = cardsList.GetVisibleRows<KitCard>().FirstOrDefault(x => x.kit == kit);
            if (card != null)
                card.DidOpenKit();

            MainManager.Instance.CurrentKit = kit;
            MusicPreviewCanvas.Instance.Present();

            if (KitCategoriesController.Instance.CurrentCategory?.ReloadListOnSelectCard == true)
                ReloadList();

            yield break;
        }

        // Deletes the stored data of a kit that counted as downloaded but whose bundle did not
        // load, then shows the failure alert.
        if (kit.IsDownloaded)
            kit.DeletePersistentData();

        AlertManager.Instance.ShowMessage(LanguageManager.GetText("app_kits_download_failed_title"),
            LanguageManager.GetText("app_kits_download_failed_message"),
            LanguageManager.GetText("app_generic_close"));
    }

    public void ReloadList()
    {
        Kit[] kits = KitsManager.Instance.Kits;
        KitCategory category = KitCategoriesController.Instance.CurrentCategory;

        List<Kit> others = new List<Kit>();
        List<Kit> categoryKits = new List<Kit>();
        var isFiltering = !string.IsNullOrEmpty(filterQuery);

        foreach (var kit in kits)
        {
            // With no query every kit matches. With a query, a kit matches if SearchCompare
            // accepts its name, author name or music title.
            bool matchesQuery = !isFiltering;

            if (isFiltering)
            {
                string[] properties = { kit.Name, kit.AuthorName, kit.MusicTitle };
                foreach (string property in properties)
                {
                    if (property.SearchCompare(filterQuery))
                    {
                        matchesQuery = true;
                        break;
                    }
                }
            }

            var inCategory = category == null || category.ContainsKit(kit);
            // With no query, kits in the category (or every kit when no category is selected) go
            // to the main group, and the rest go to others only if the category WantsOtherCards.
            // With a query, matches come from the whole catalogue into others, whatever the
            // category.
            if (!isFiltering && inCategory)
            {
                categoryKits.Add(kit);
            }
            else if (matchesQuery)
            {
                if (isFiltering || category != null && category.WantsOtherCards)
                {
                    others.Add(kit);
                }
            }
        }

        // Category kits keep the order of the category's KitIds; with no category every kit is
        // listed in the catalogue's order.
        if (category != null)
            categoryKits.Sort((Kit a, Kit b) => Array.IndexOf(category.KitIds, a.Id).CompareTo(Array.IndexOf(category.KitIds, b.Id)));

        if (isFiltering)
        {
            cardsList.SetKits(others.ToArray());
        }
        else
        {
            cardsList.SetKits(categoryKits.ToArray(), others.ToArray());
        }

        // The no-results panel is wanted only when the list is empty and no search is running.
        KitCategoryNoResults.Instance.WantsVisibility = !isFiltering && cardsList.GetRowCount() == 0;
        KitCategoryNoResults.Instance.UpdateVisibility();
    }

    public void FilterByQuery(string query)
    {
        filterQuery = String.IsNullOrEmpty(query) ? String.Empty : query.Trim();
        ReloadList();
    }

    private void OnDestroy()
    {
        if (KitsManager.Instance != null)
            KitsManager.Instance.onKitsUpdated.RemoveListener(OnKitsUpdated);

        if (InAppPurchaseManager.Instance != null)
            InAppPurchaseManager.Instance.onSubscriptionUpdate -= OnSubscriptionUpdate;

        // Clears the singleton only if it still points at this instance.
        if (Instance == this)
            Instance = null;
    }
}

/// <summary>
/// A serializable pair of a kit array and a timestamp.
/// </summary>
[Serializable]
internal class KitsManagerData
{
    public Kit[] kits;
    public long timestamp;
}
