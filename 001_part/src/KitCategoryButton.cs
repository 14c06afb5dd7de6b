/*
 * A tab button for one KitCategory that shows a selected or unselected look and a localized label.
 * Clicking it passes the category id to KitCategoriesController, and selection state only changes
 * when something assigns IsSelected. Awake captures the background sprite and label color set in
 * the scene as the selected look, while the unselected look comes from the inspector fields.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(AnimatedButton))]
public class KitCategoryButton : MonoBehaviour
{
	private AnimatedButton button;

	public Image background;

	public TextMeshProUGUI label;

	/// <summary>
	/// Taken from the background in Awake, so the prefab must be authored in its selected look.
	/// </summary>
	private Sprite selectedSprite;

	private Color selectedColor;

	public Sprite unselectedSprite;
	public Color unselectedColor = Color.black;

	private bool isSelected;

	[HideInInspector] private KitCategory category;
	

	#region Accessors ////////////////////////////////////////////////////////////
	public AnimatedButton Button {
		get {
			return button;
		}
	}

	/// <summary>
	/// The look is refreshed only when the value actually changes; assigning the same value again
	/// does nothing.
	/// </summary>
	public bool IsSelected {
		get {
			return isSelected;
		}
		set {
			if (isSelected != value) {
				isSelected = value;
				UpdateContent();
			}
		}
	}

	public KitCategory Category {
		get {
			return category;
		}
		// Always refreshes both text and look, even when the same category is assigned again.
		set {
			category = value;
			UpdateText();
			UpdateContent();
		}
	}

	private void UpdateText()
	{
		if (category == null) {
			label.text = "-";
			return;
		}

		// Builds the localization key from the lowercased name with hyphens removed. For example,
		// "Hip-Hop" gives "app_category_hiphop", and the raw name is passed as the fallback text.
		var key = "app_category_" + category.Name.ToLower().Replace("-", string.Empty);
		label.text = LanguageManager.GetText(key, category.Name);
	}
	#endregion ////////////////////////////////////////////////////////////////////



	#region UnityMethods /////////////////////////////////////////////////////////

	/// <summary>
	/// Captures the selected look before UpdateContent first swaps in the unselected sprite and
	/// color; after that, those values could no longer be read from the components.
	/// </summary>
	void Awake()
	{
		// store selected sprite and color
		selectedSprite = background.sprite;
		selectedColor = label.color;

		// store reference to button component
		button = GetComponent<AnimatedButton>();
		button.onClick.AddListener(OnButtonClick);

		// starts unselected
		isSelected = false;
		UpdateContent();
	}

	/// <summary>
	/// Re-applies text and look in case Category was assigned before this object became active.
	/// </summary>
	void Start()
	{
		// force update on start
		UpdateText();
		UpdateContent();
	}
	#endregion ////////////////////////////////////////////////////////////////////



	#region private Methods /////////////////////////////////////////////////////////

	/// <summary>
	/// The click does not set IsSelected on this button; the selection request goes through the
	/// controller using the category id.
	/// </summary>
	void OnButtonClick()
	{
		KitCategoriesController.Instance.SelectCategory(category.Id);
	}

	private void UpdateContent()
	{
		if (isSelected)
		{
			// update sprite and color
			background.sprite = selectedSprite;
			label.color = selectedColor;
		}
		else
		{
			// update sprite and color
			background.sprite = unselectedSprite;
			label.color = unselectedColor;
		}
	}
	#endregion ////////////////////////////////////////////////////////////////////
}
