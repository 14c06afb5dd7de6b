// The host's part for the main menu and the kits screens: the Main scene, its canvases and managers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Host
{
    static TextMeshProUGUI KitTxt(Component parent, string name) => Ui<TextMeshProUGUI>(parent, name);

    static Sprite filledStar, emptyStar;

    static StarsProgress KitStars(Component parent) => With(Ui<StarsProgress>(parent, "Stars"), s =>
    {
        // Only filledStar is tested, so both sprites must be set together, as here. Otherwise a
        // null emptyStar would never be filled in.
        if (filledStar == null) { filledStar = Blank("star_filled", 2); emptyStar = Blank("star_empty", 2); }
        // There are five star images, Star0 to Star4. Every card and the preview canvas get the
        // same two static Sprite objects for filled and empty.
        s.stars = Enumerable.Range(0, 5).Select(i => Ui<Image>(s, "Star" + i)).ToArray();
        s.filledSprite = filledStar;
        s.emptySprite = emptyStar;
    });

    /// <summary>
    /// This is an iterator, so the AppStatsManager prefab is made only when a caller enumerates it,
    /// and it is made again on each enumeration.
    /// </summary>
    static IEnumerable<GameObject> KitsManagers()
    {
        yield return Prefab("AppStatsManager", typeof(AppStatsManager));
    }

    /// <summary>
    /// Each canvas prefab is paired with the id it is registered under. Because this is an
    /// iterator, each enumeration calls KitCardsPrefab and MusicPreviewPrefab again.
    /// </summary>
    static IEnumerable<(string id, GameObject prefab)> KitsCanvases()
    {
        yield return ("kit_cards", KitCardsPrefab());
        yield return ("music_preview", MusicPreviewPrefab());
    }

    static void KitsAlerts(AlertManager alerts)
    {
        // It is called with no button titles, so AlertPrefab gives it an empty buttonLabels array
        // and the Close button below has to be wired by hand.
        var difficulty = AlertPrefab<AlertDifficultySelection>("AlertDifficultySelection");
        // The alert window gets the same Easy, Normal and Hard toggles as the kit list's
        // difficulty sheet.
        DifficultyGroup(difficulty.window);
        Button(difficulty.window, "Close", difficulty, "OnButtonClose");
        Set(alerts, "selectDifficultyPrefab", difficulty.gameObject);

        var purchase = AlertPrefab<AlertPurchaseWithCoins>("AlertPurchaseWithCoins");
        // The order matters: cancel label first, purchase label second. This is the same order
        // AlertPrefab uses when it wires the first button to OnButtonClose and the second to
        // OnButtonSuccess.
        purchase.buttonLabels = new[] { KitTxt(purchase.window, "CancelLabel"), KitTxt(purchase.window, "PurchaseLabel") };
        purchase.descriptionLabel = KitTxt(purchase.window, "Description");
        purchase.priceLabel = KitTxt(purchase.window, "Price");
        // This wallet pill has showStoreOnClick turned off, unlike the one in the kit list header.
        purchase.walletController = With(Wallet(purchase.window), w => w.showStoreOnClick = false);
        purchase.purchaseButton = Button(purchase.window, "Purchase", purchase, "Purchase");
        purchase.cancelButton = Button(purchase.window, "Cancel", purchase, "OnButtonClose");
        Set(alerts, "purchaseWithCoinsPrefab", purchase.gameObject);
    }

    /// <summary>The three difficulty toggles, as the difficulty alert and sheet hold them.</summary>
    static DifficultyToggleGroup DifficultyGroup(Component parent)
    {
        var group = Ui<DifficultyToggleGroup>(parent, "Difficulties");
        // The group starts with a fresh UnityEvent that has no listeners.
        group.onStateChange = new UnityEvent();
        // Each toggle is a child named after its difficulty, with Normal and Active children as
        // its two visual states.
        AnimatedToggleButton Toggle(string name) =>
            With(Ui<AnimatedToggleButton>(group, name), b => { b.normalContent = Go(b, "Normal"); b.activeContent = Go(b, "Active"); });
        group.easyButton = Toggle("Easy");
        group.normalButton = Toggle("Normal");
        group.hardButton = Toggle("Hard");
        return group;
    }

    // The kit list: header (difficulty, search), category bar, the table of cards and the empty-category panel.
    static GameObject KitCardsPrefab()
    {
        var canvas = Screen<KitCardsCanvas>("KitCardsCanvas");
        Back(canvas);

        var list = Ui<ScrollRect>(canvas, "Cards");
        list.horizontal = false;
        list.viewport = With(Ui<RectTransform>(list, "Viewport"), v => v.sizeDelta = new Vector2(1080, 1500));
        // Anchor and pivot sit at the top centre and the height is zero. Any height the content
        // later gets extends downward from the viewport's top edge, and the 1080 width matches the
        // viewport.
        list.content = With(Ui<RectTransform>(list.viewport, "Content"), c =>
            { c.anchorMin = c.anchorMax = c.pivot = new Vector2(0.5f, 1); c.sizeDelta = new Vector2(1080, 0); });
        // The table view has a single reusable cell, id card, whose prefab is a freshly built
        // KitCard. The list and its controller share the ScrollRect's object.
        list.gameObject.AddComponent<KitCardsList>().reusableCells = new[] { new TableViewReusableCell { id = "card", prefab = KitCardPrefab() } };
        list.gameObject.AddComponent<KitCardsController>();
        Ui<KitCategoryNoResults>(canvas, "NoKitsInCategory");

        var categories = Ui<KitCategoriesController>(canvas, "Categories");
        // The category buttons are created as children of the Categories object itself.
        categories.buttonsContainer = categories.transform;
        categories.buttonPrefab = With(Prefab("CategoryButton", typeof(RectTransform), typeof(AnimatedButton), typeof(KitCategoryButton))
            .GetComponent<KitCategoryButton>(), b => { b.background = Ui<Image>(b, "Background"); b.label = KitTxt(b, "Label"); });

        var header = Ui<Animation>(canvas, "Header");
        // The header's animation controller is handed the card list's ScrollRect.
        header.gameObject.AddComponent<MenuAnimationController>().scrollView = list;
        var indicator = Ui<DifficultyIndicator>(header, "Difficulty");
        indicator.text = KitTxt(indicator, "Label");
        // The difficulty label becomes tappable only through the AnimatedButton added here, whose
        // event calls OpenDifficultyModal on the indicator.
        OnEvent(indicator.gameObject.AddComponent<AnimatedButton>(), indicator, "OpenDifficultyModal");

        var sheet = Ui<SelectDifficultySheet>(canvas, "DifficultySheet");
        sheet.background = Ui<Image>(sheet, "Dim");
        sheet.sheet = Ui<Image>(sheet, "Sheet");
        DifficultyGroup(sheet.sheet);
        // Done calls Hide on the sheet with the string argument true.
        Button(sheet.sheet, "Done", sheet, "Hide", "true");

        var search = Ui<SearchCardsController>(header, "Search");
        // The query field calls OnQueryChange from onValueChanged, so the search runs on every
        // change to the text, not only on submit.
        search.inputField = OnEvent(Ui<InputField>(search, "Query"), search, "OnQueryChange", "onValueChanged");
        // The no-results panel is a child of the canvas, not the header.
        search.noResults = With(Ui<SearchCardsNoResults>(canvas, "NoSearchResults"), n =>
            { n.content = Go(n, "Content"); n.image = Ui<Image>(n, "Image"); n.titleLabel = KitTxt(n, "Title"); n.messageLabel = KitTxt(n, "Message"); });
        search.cancelSearchButton = Button(search, "Cancel", search, "CancelSearch");
        search.walletController = Wallet(header);
        // The search button and the sheet button are handed over as buttonsToHide. The sheet
        // button calls Toggle on the sheet built above.
        search.buttonsToHide = new[] { Button(header, "SearchButton", search, "StartTyping"), Button(header, "DifficultySheetButton", sheet, "Toggle") };
        return canvas.gameObject;
    }

    static GameObject KitCardPrefab()
    {
        // This KitCard is the template of the reusable card cell. Tapping anywhere on it calls
        // Select.
        var card = Prefab("KitCard", typeof(RectTransform), typeof(KitCard)).GetComponent<KitCard>();
        OnEvent(card.gameObject.AddComponent<AnimatedButton>(), card, "Select");
        var content = card.content = Ui<RectTransform>(card, "Content");
        card.background = Ui<Image>(content, "Background");
        card.nameLabel = KitTxt(content, "Name");
        card.artistLabel = KitTxt(content, "Artist");
        card.songLabel = KitTxt(content, "Song");
        card.starsProgress = KitStars(content);
        card.lockedContainer = Go(content, "Locked");
        card.premiumContainer = Go(content, "Premium");
        // The assignment inside the call stores the Price container on the card first, and then
        // its Label child becomes the price label.
        card.priceLabel = KitTxt((card.priceContainer = Go(content, "Price")).transform, "Label");
        card.newContainer = Go(content, "New");
        var king = card.kingInfo = Ui<KitCardKing>(content, "King");
        king.noKingContainer = Go(king, "NoKing");
        king.kingContainer = Go(king, "King");
        king.nameLabel = KitTxt(king.kingContainer.transform, "Name");
        king.scoreLabel = KitTxt(king.kingContainer.transform, "Score");
        // The WebImage is added to the same object as the Picture Image.
        king.profileImage = Ui<Image>(king.kingContainer.transform, "Picture").gameObject.AddComponent<WebImage>();
        return card.gameObject;
    }

    // The opened kit: its details, the two-layer preview with its waveform, and the play buttons.
    static GameObject MusicPreviewPrefab()
    {
        var canvas = Screen<MusicPreviewCanvas>("MusicPreviewCanvas");
        Back(canvas);
        canvas.colorBackground = Ui<Image>(canvas, "Color");
        canvas.nameLabel = KitTxt(canvas, "Name");
        canvas.artistLabel = KitTxt(canvas, "Artist");
        canvas.songLabel = KitTxt(canvas, "Song");
        canvas.scoreLabel = KitTxt(canvas, "Score");
        // The preview shares the static star sprites with the cards.
        canvas.starsProgress = KitStars(canvas);
        canvas.lockedContainer = Go(canvas, "Locked");
        canvas.premiumContainer = Go(canvas, "Premium");
        canvas.priceLabel = KitTxt((canvas.priceContainer = Go(canvas, "Price")).transform, "Label");

        var slider = canvas.musicSlider = Ui<MusicPreviewSlider>(canvas, "Preview");
        slider.playSprite = Blank("play", 2);
        slider.stopSprite = Blank("stop", 2);
        slider.previewButton = OnEvent(Ui<Button>(slider, "PlayButton"), slider, "TogglePlay");
        // The added Image becomes the button's target graphic, and the play and stop sprites are
        // held by the slider component.
        slider.previewButton.image = slider.previewButton.gameObject.AddComponent<Image>();
        // OnSliderDrag is wired through onValueChanged, which also fires when code sets the
        // slider's value, not only on drags.
        slider.slider = OnEvent(Ui<Slider>(slider, "Slider"), slider, "OnSliderDrag", "onValueChanged");

        var wave = canvas.clipPreview = Ui<AudioClipPreview>(canvas, "Wave");
        // The waveform is 60 by 20 units.
        wave.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 20);
        wave.background = Ui<Image>(wave, "Background");
        wave.foreground = Ui<Image>(wave, "Foreground");
        wave.playButton = OnEvent(Ui<Button>(wave, "PlayButton"), wave, "TogglePlay");
        wave.playButton.gameObject.AddComponent<Image>();

        // Play and Multiplayer both call methods on the preview canvas itself.
        Button(canvas, "Play", canvas, "Play");
        Button(canvas, "Multiplayer", canvas, "PlayMultiplayer");
        return canvas.gameObject;
    }

    // The Main scene: the menu canvas (bookmark, settings button, the column of buttons, season labels),
    // the coin transfers, and the prepare-for-level sheet; woken together once built.
    public static void BuildMain()
    {
        SceneAlerts();
        // Unity runs Awake and OnEnable for components on an inactive object only once the object
        // becomes active. So every field assigned below is in place before those run.
        var menu = Canvas<MainMenuCanvas>(With(new GameObject("MainMenuCanvas"), g => g.SetActive(false)));
        menu.isInitialCanvas = true;
        // This is an empty, non-null array, so the menu has nothing to animate in.
        menu.itemsToAnimate = new RectTransform[0];
        var controller = Ui<MainMenuController>(menu, "MainMenuController");

        var bookmark = menu.bookmark = Ui<SuperBookmark>(menu, "Bookmark");
        bookmark.pinkShape = Ui<Image>(bookmark, "Pink");
        bookmark.logo = Ui<Image>(bookmark, "Logo");
        bookmark.shine = Ui<Image>(bookmark, "Shine");
        menu.settingsButton = Button(menu, "Settings", controller, "PresentSettings").GetComponent<RectTransform>();

        var buttons = controller.buttonsParent = Ui<RectTransform>(menu, "Buttons");
        var play = Button(buttons, "Play", controller, "PlayGame");
        Ui<NewKitsBadge>(play, "NewKitsBadge");
        var subscription = Button(buttons, "Subscription", controller, "PresentSubscription");
        // The Subscription button's object doubles as the controller's signature button.
        controller.signatureButton = subscription.gameObject;
        // menu.buttons and controller.buttons are the same array instance, in the order Play,
        // Subscription, SeasonRanking.
        menu.buttons = controller.buttons = new[] { play, subscription, Button(buttons, "SeasonRanking", controller, "PresentSeasonRanking") };
        controller.seasonLabel = KitTxt(menu, "Season");
        controller.seasonDurationLabel = KitTxt(menu, "SeasonEndsIn");
        Ui<TransactionController>(menu, "Transactions").coinPrefab =
            Once("MenuCoin", () => Prefab("MenuCoin", typeof(RectTransform), typeof(Image)));

        // The prepare-for-level parts go under the menu canvas while it is still inactive.
        PrepareForLevelParts(menu.transform);
        menu.gameObject.SetActive(true);
    }
}
