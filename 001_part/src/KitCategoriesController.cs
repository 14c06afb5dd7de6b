using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The category bar over the kit list: one KitCategoryButton per server category that has kits,
/// ordered by Order, then the "downloaded" category. There is always a current category.
/// </summary>
public class KitCategoriesController : MonoBehaviour
{
    [Serializable]
    class CategoriesData
    {
        public KitCategoryData[] categories = new KitCategoryData[0];
        public KitCategoryRelationshipData[] categoryKits = new KitCategoryRelationshipData[0];
    }

    public const string DownloadedCategoryId = "downloaded";
    private const string DataPersistKey = "kit_categories";

    public static KitCategoriesController Instance;

    public Transform buttonsContainer;
    public KitCategoryButton buttonPrefab;

    private List<KitCategory> categories = new List<KitCategory>();
    private List<KitCategoryButton> buttons = new List<KitCategoryButton>();
    private KitCategory currentCategory;
    private string selectedCategoryId;
    private bool isHidden;

    public KitCategory CurrentCategory
    {
        get { return currentCategory; }
    }

    void Awake()
    {
        Instance = this;
        BuildCategories(Persistor.Restore<CategoriesData>(DataPersistKey));
    }

    void Start()
    {
        StartCoroutine(UpdateCategories());
    }

    /// <summary>
    /// KitsManager keeps only the kits, so the categories and their kit lists are read from a full
    /// catalogue fetch each time the list is built. The last answer is kept for offline starts.
    /// </summary>
    IEnumerator UpdateCategories()
    {
        GetKitsData result = null;
        yield return API.GetKitsList(0, (int)MainManager.Instance.Difficulty, data => result = data);

        if (result == null)
            yield break;

        var data = new CategoriesData { categories = result.categories, categoryKits = result.categoryKits };
        Persistor.Persist(DataPersistKey, data);
        BuildCategories(data);

        KitCardsController.Instance.ReloadList();
    }

    void BuildCategories(CategoriesData data)
    {
        categories.Clear();

        if (data != null)
        {
            var relationships = data.categoryKits.Select(x => new KitCategoryRelationship(x)).Where(x => !x.IsDeleted).ToArray();

            foreach (var categoryData in data.categories.OrderBy(x => x.order))
            {
                var category = new KitCategory(categoryData);
                category.KitIds = relationships.Where(x => x.CategoryId == category.Id).OrderBy(x => x.Order).Select(x => x.KitId).ToArray();

                if (category.IsValid)
                    categories.Add(category);
            }
        }

        // Its kits are the ones on disk (KitCategory.ContainsKit) and nothing else, so with none
        // downloaded the list is empty and the no-results panel shows.
        categories.Add(new KitCategory {
            Id = DownloadedCategoryId,
            Name = "Downloaded",
            Order = int.MaxValue,
            HideIfHasNoKits = false,
            WantsOtherCards = false
        });

        // The player's choice survives a rebuild while its category still exists.
        currentCategory = categories.FirstOrDefault(x => x.Id == selectedCategoryId) ?? categories[0];

        CreateButtons();
    }

    void CreateButtons()
    {
        foreach (var button in buttons)
            Destroy(button.gameObject);
        buttons.Clear();

        foreach (var category in categories)
        {
            var button = Instantiate(buttonPrefab, buttonsContainer);
            button.Category = category;
            button.IsSelected = category == currentCategory;

            if (isHidden)
                button.Button.Hide(false);

            buttons.Add(button);
        }
    }

    public void SelectCategory(string id)
    {
        selectedCategoryId = id;
        currentCategory = categories.First(x => x.Id == id);

        foreach (var button in buttons)
            button.IsSelected = button.Category == currentCategory;

        KitCardsController.Instance.ShowList();
    }

    public void Show(bool animated)
    {
        isHidden = false;
        foreach (var button in buttons)
            button.Button.Show(animated);
    }

    public void Hide(bool animated)
    {
        isHidden = true;
        foreach (var button in buttons)
            button.Button.Hide(animated);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
