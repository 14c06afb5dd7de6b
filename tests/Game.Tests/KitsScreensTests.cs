using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing.StandIn;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu and the kits screens, from the start, against the server stand-in.</summary>
public class KitsScreensTests : GameTest, IClassFixture<ServerFixture>
{
    public KitsScreensTests()
    {
        // Both the catalogue and the stats must be in before any test runs, because the menu's
        // season labels and the list's cards are built from them; a failure here names which fetch
        // did not finish in time.
        StartApp();
        Assert.True(Player.RunUntil(() => KitsManager.Instance.UpdatedSinceAppOpen && AppStatsManager.Instance.Stats != null, 20), "catalogue or stats not fetched");
        Player.Run(3); // the menu's show animation runs to its end
    }

    /// <summary>
    /// Looks up a component by the name of its game object; First throws when no object has that
    /// name, so a missing element fails the test at the lookup rather than later.
    /// </summary>
    static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(x => x.name == name);
    static string Text(string name) => Find<TextMeshProUGUI>(name).text;

    [Fact]
    public void MainMenuShowsTheSeasonAndTheNewKitsBadgeAndPlayOpensTheKitList()
    {
        var stats = AppStatsManager.Instance.Stats;
        // The season label joins "Season " with the season number, and the countdown uses the same
        // ranking duration format the code under test applies.
        Assert.Equal("Season " + stats.currentSeason.number, Text("Season"));
        Assert.Equal(stats.currentSeason.endsIn.GetFormattedRankingDuration(), Text("SeasonEndsIn"));
        Assert.True(Find<TextMeshProUGUI>("Season").gameObject.activeSelf);
        // The menu records the stats timestamp it has shown, which is the value a later launch
        // compares against to decide whether kits are new.
        Assert.Equal(MainMenuController.StatsTimestamp, stats.timestamp);

        // On a first launch no kit is new; a later launch after kits came out shows the badge on Play.
        Assert.False(KitsManager.Instance.HasNewKits);
        Assert.Equal(Vector3.zero, NewKitsBadge.Instance.transform.localScale);
        Assert.True(Find<AnimatedButton>("Subscription").gameObject.activeSelf);
        // Storing an earlier timestamp and saving it before relaunching makes the next launch
        // treat the kits released since then as new.
        MainMenuController.StatsTimestamp = 1;
        UserPreferences.Save();
        NewLaunch();
        StartApp();
        // Instance is read with ?. because right after the relaunch the badge may not exist yet;
        // the wait ends once it has scaled up to full size.
        Assert.True(Player.RunUntil(() => NewKitsBadge.Instance?.transform.localScale == Vector3.one, 10), "the badge did not show");
        Assert.True(KitsManager.Instance.HasNewKits);

        // Settings, Subscription and Season ranking present their canvases and come back.
        foreach (var (button, canvas) in new (string, System.Func<CanvasToggler>)[] { ("Settings", () => SettingsCanvas.Instance),
            ("Subscription", () => SubscriptionCanvas.Instance), ("SeasonRanking", () => SeasonRankCanvas.Instance) })
        {
            Tap(button);
            // The button name is the failure message, so a failing pass names which of the three
            // canvases did not appear.
            Assert.True(canvas().IsVisible && canvas().IsPresented, button);
            canvas().Dismiss();
            Player.Run(1);
        }

        Tap("Play");
        Player.Run(1);
        // Opening the kit list through Play clears the new-kits state and scales the badge back to
        // zero.
        Assert.False(KitsManager.Instance.HasNewKits);
        Assert.Equal(Vector3.zero, NewKitsBadge.Instance.transform.localScale);
        Assert.True(KitCardsCanvas.Instance.IsVisible);
        Assert.Empty(Player.Exceptions);
    }

    /// <summary>
    /// The rows the list currently shows, cast to kit cards; it is read afresh on each use, so it
    /// reflects any rebuild of the list.
    /// </summary>
    static KitCard[] Cards => KitCardsController.Instance.CardsList.GetVisibleRows<KitCard>();

    /// <summary>
    /// Opens the kit list from the menu and waits for all five category buttons to exist before
    /// returning, then runs a little longer so the cards are in place when a test reads them.
    /// </summary>
    static void OpenList()
    {
        Tap("Play");
        Assert.True(Player.RunUntil(() => Object.FindObjectsOfType<KitCategoryButton>().Length == 5, 10), "the category bar was not built");
        Player.Run(1);
    }

    [Fact]
    public void TheKitListsWalletOpensTheStore()
    {
        OpenList();
        Tap(KitCardsCanvas.Instance, "Wallet");
        Assert.True(StoreCanvas.Instance.IsVisible && StoreCanvas.Instance.IsPresented);
        Assert.Empty(Player.Exceptions);
    }

    /// <summary>
    /// Counts the star images of a card whose sprite is the filled star; the other stars count as
    /// empty.
    /// </summary>
    static int FilledStars(KitCard card) => card.starsProgress.stars.Count(s => s.sprite.name == "star_filled");

    [Fact]
    public void TheKitListShowsTheCardsWithTheirBadgesAndKingsAndFollowsCatalogueUpdates()
    {
        OpenList();
        // The first category (Popular: kits 1, 2, 3) then, past a separator, the others.
        Assert.Equal(new[] { 1, 2, 3, 4 }, Cards.Select(c => c.kit.Id));
        // The first three cards are kits 1, 2 and 3, so they are named after those kits' titles.
        var (neon, sunset, iron) = (Cards[0], Cards[1], Cards[2]);
        Assert.Equal(("IRON PULSE", "Cora Lind", "Forge"), (iron.nameLabel.text, iron.artistLabel.text, iron.songLabel.text));
        // Kit 3 is locked behind a coin price of 150 and is not premium; kit 2 is locked as
        // premium and shows no price; kit 1 has none of the three marks.
        Assert.Equal((true, false, true, "150"), (iron.lockedContainer.activeSelf, iron.premiumContainer.activeSelf, iron.priceContainer.activeSelf, iron.priceLabel.text));
        Assert.Equal((true, true, false), (sunset.lockedContainer.activeSelf, sunset.premiumContainer.activeSelf, sunset.priceContainer.activeSelf));
        Assert.False(neon.lockedContainer.activeSelf || neon.premiumContainer.activeSelf || neon.priceContainer.activeSelf);

        // The best player of each kit, from the seeded bots' scores.
        Assert.True(neon.kingInfo.kingContainer.activeSelf);
        Assert.Contains(neon.kingInfo.nameLabel.text, new[] { "Bruna Beats", "Caio Drums", "Dani Keys" });
        // The king's score is formatted with N0, which adds the current culture's group
        // separators, and then suffixed with " PTS".
        Assert.Equal(neon.kit.KingScore.ToString("N0") + " PTS", neon.kingInfo.scoreLabel.text);
        Assert.Equal(0, FilledStars(neon));

        // A level played well (best ratio 0.8) shows as four stars once the catalogue updates.
        neon.kit.BestPerfectRatio = 0.8f;
        // Stays null until the update's callback runs, so the wait below tells apart a callback
        // that has not come yet from one that reported failure.
        bool? updated = null;
        KitsManager.Instance.UpdateKits(ok => updated = ok);
        Assert.True(Player.RunUntil(() => updated == true, 10));
        // The first card is read again after the update rather than through the neon variable, so
        // the check is made on the list as it stands after the update.
        Assert.Equal(4, FilledStars(Cards[0]));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ACategoryListsItsKitsFirstAndAnEmptyOneShowsTheNoResultsPanel()
    {
        OpenList();
        var buttons = Object.FindObjectsOfType<KitCategoryButton>();
        // The check relies on FindObjectsOfType returning the buttons in the order they appear on
        // the bar.
        Assert.Equal(new[] { "Popular", "Electronic", "Premium", "Chill", "Downloaded" }, buttons.Select(b => b.label.text));
        Assert.True(buttons[0].IsSelected);

        buttons[1].Button.Click();
        Player.Run(1);
        // Electronic lists its own kits, 1 and 3, first and then the others in catalogue order, 2
        // and 4; the no-results panel stays at zero scale because the list is not empty.
        Assert.Equal(new[] { 1, 3, 2, 4 }, Cards.Select(c => c.kit.Id));
        Assert.True(buttons[1].IsSelected && !buttons[0].IsSelected);
        Assert.Equal(Vector3.zero, KitCategoryNoResults.Instance.transform.localScale);

        // Nothing is downloaded yet, and this category lists no other kits.
        buttons[4].Button.Click();
        Player.Run(1.5f);
        Assert.Empty(Cards);
        Assert.Equal(Vector3.one, KitCategoryNoResults.Instance.transform.localScale);

        // Chill puts kit 4 first, and the panel hides again once there are cards to show.
        buttons[3].Button.Click();
        Player.Run(1);
        Assert.Equal(4, Cards[0].kit.Id);
        Assert.Equal(Vector3.zero, KitCategoryNoResults.Instance.transform.localScale);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void SearchMatchesNameAuthorOrMusicTitleAndCancelRestoresTheCategory()
    {
        OpenList();
        var query = Find<InputField>("Query");
        var noResults = Object.FindObjectOfType<SearchCardsNoResults>();
        // Opening search scales every category button down to zero, hiding the bar.
        Tap("SearchButton");
        Player.Run(0.5f);
        Assert.True(Object.FindObjectsOfType<KitCategoryButton>().All(b => b.transform.localScale == Vector3.zero));

        // Each query must leave exactly one card; "CORA" finds kit 3 through its artist in another
        // case, so matching ignores case.
        foreach (var (text, id) in new[] { ("rain", 4), ("CORA", 3), ("golden hour", 2) })
        {
            // The cards are read right after the text changes, with no frame run, so the list has
            // to filter as soon as the text changes.
            query.text = text;
            Assert.Equal(new[] { id }, Cards.Select(c => c.kit.Id));
        }
        query.text = "nothing like it";
        Player.Run(0.6f);
        Assert.Empty(Cards);
        // With no match, search's own no-results image shows while the category no-results panel
        // stays hidden, so only one of the two empty states is visible at a time.
        Assert.Equal(Vector3.one, noResults.image.transform.localScale);
        Assert.Equal(Vector3.zero, KitCategoryNoResults.Instance.transform.localScale);

        // Cancel clears the query, hides the search no-results image and brings back the first
        // category's order and the category bar.
        Tap("Cancel");
        Player.Run(0.5f);
        Assert.Equal("", query.text);
        Assert.Equal(Vector3.zero, noResults.image.transform.localScale);
        Assert.Equal(new[] { 1, 2, 3, 4 }, Cards.Select(c => c.kit.Id));
        Assert.True(Object.FindObjectsOfType<KitCategoryButton>().All(b => b.transform.localScale == Vector3.one));
        Assert.Empty(Player.Exceptions);
    }

    /// <summary>Opens the list and the kit's preview, the kit being on disk already.</summary>
    static KitCard OpenDownloaded(int id)
    {
        // The download is run to its end before the card is tapped, so the tap opens the preview
        // directly instead of downloading under the loading alert.
        OpenList();
        var kit = KitsManager.Instance.Kits.First(k => k.Id == id);
        ServerFixture.Run(KitsManager.Instance.DownloadKit(kit));
        var card = Cards.First(c => c.kit == kit);
        card.GetComponent<AnimatedButton>().Click();
        // The slider becoming interactable is the sign that the preview has loaded the kit's
        // music.
        Assert.True(Player.RunUntil(() => MusicPreviewCanvas.Instance.IsVisible && MusicPreviewCanvas.Instance.musicSlider.IsInteractable, 10), "the preview did not load");
        return card;
    }

    [Fact]
    public void TheMusicPreviewPlaysStopsAndSeeksBothLayersOfTheOpenedKit()
    {
        var card = OpenDownloaded(1);
        var preview = MusicPreviewCanvas.Instance;
        // Tapping a card makes its kit the current one, and the preview shows that kit's title,
        // artist and song.
        Assert.Same(card.kit, MainManager.Instance.CurrentKit);
        Assert.Equal(("NEON DRIVE", "Ada Ray", "Night Run"), (preview.nameLabel.text, preview.artistLabel.text, preview.songLabel.text));
        Assert.False(preview.lockedContainer.activeSelf);

        var slider = preview.musicSlider;
        // The slider carries one audio source per music layer, and every check below applies to
        // all of them, so the layers stay in step.
        var sources = slider.GetComponents<AudioSource>();
        Assert.All(sources, s => Assert.NotNull(s.clip));
        slider.previewButton.onClick.Invoke();
        Player.Run(1);
        Assert.All(sources, s => Assert.True(s.isPlaying && s.time > 0.9f));
        // After about one second of play the slider's value is the elapsed time over the clip
        // length, so it must lie between 0.9 and 1.1 seconds' worth of the clip.
        Assert.InRange(slider.slider.value, 0.9f / sources[0].clip.length, 1.1f / sources[0].clip.length);

        // Moving the slider seeks: a value of 0.5 puts every source at half the first clip's
        // length, compared to two decimal places.
        slider.slider.value = 0.5f;
        Assert.All(sources, s => Assert.Equal(sources[0].clip.length / 2, s.time, 2));

        // A second press of the preview button stops all sources and sets the slider back to zero.
        slider.previewButton.onClick.Invoke();
        Assert.All(sources, s => Assert.False(s.isPlaying));
        Assert.Equal(0, slider.slider.value);

        // Leaving the preview stops the music.
        slider.previewButton.onClick.Invoke();
        preview.backButton.GetComponent<AnimatedButton>().Click();
        Assert.All(sources, s => Assert.False(s.isPlaying));
        Assert.True(KitCardsCanvas.Instance.IsVisible);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheDifficultyAlertAndSheetChangeTheDifficultyRefetchTheKitsAndTheLabelsFollow()
    {
        OpenList();
        // The indicator's text is kept so that the tests can watch it change as each difficulty is
        // picked.
        var label = Object.FindObjectOfType<DifficultyIndicator>().text;
        Assert.Equal("NORMAL", label.text);
        var neon = KitsManager.Instance.Kits.First(k => k.Id == 1);

        Tap("Difficulty");
        Player.Run(0.5f);
        var alert = Object.FindObjectOfType<AlertDifficultySelection>();
        var group = alert.GetComponentInChildren<DifficultyToggleGroup>();
        Assert.True(group.IsSelected("normal"));
        // Picking Hard changes the manager's difficulty and the label at once, and leaves Hard as
        // the only active toggle.
        group.hardButton.Click();
        Assert.Equal(GameDifficulty.Hard, MainManager.Instance.Difficulty);
        Assert.Equal("HARD", label.text);
        Assert.Equal(new[] { "hard" }, group.ActiveIds);
        // The catalogue is fetched again for the new difficulty: the kings are those of Hard.
        Assert.True(Player.RunUntil(() => UserPreferences.GetInt("kits_difficulty") == (int)GameDifficulty.Hard, 10));
        Assert.Equal(neon.KingScore.ToString("N0") + " PTS", Cards[0].kingInfo.scoreLabel.text);
        Tap(alert, "Close");
        Player.Run(1);
        // The alert is compared with == null, which Unity overloads to be true for a destroyed
        // object, so this checks that Close destroyed it.
        Assert.True(alert == null);

        // The sheet opens on the current difficulty; picking one and closing it keeps it.
        Tap("DifficultySheetButton");
        var sheet = SelectDifficultySheet.Instance;
        var sheetGroup = sheet.GetComponentInChildren<DifficultyToggleGroup>();
        // One tick lets the sheet's toggle group pick up the current difficulty before its
        // selection is checked.
        Player.Tick();
        Assert.True(sheetGroup.IsSelected("hard"));
        sheetGroup.easyButton.Click();
        Assert.Equal(GameDifficulty.Easy, MainManager.Instance.Difficulty);
        Assert.Equal("EASY", label.text);
        Tap(sheet, "Done");
        Player.Run(0.5f);
        // Done hides the sheet and keeps Easy, so closing the sheet does not undo the choice.
        Assert.False(sheet.gameObject.activeSelf);
        Assert.Equal(GameDifficulty.Easy, MainManager.Instance.Difficulty);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheDebugPanelsAndTheMenuScrollAnimation()
    {
        OpenList();
        // The header's clip follows the list's scroll: 90 of 180 units is half the clip.
        KitCardsController.Instance.CardsList.ScrollRect.content.anchoredPosition = new Vector2(0, 90);
        Player.Tick();
        Assert.Equal(0.5f, Object.FindObjectOfType<Animation>()["MenuQuandoScrolla"].time);

        // TestKit makes its kit the current one and downloads it.
        var rain = KitsManager.Instance.Kits.First(k => k.Id == 4);
        // The object is created inactive so the kit can be set before the component's activation
        // code runs; that code makes the kit current and starts its download.
        var panel = new GameObject("TestKit");
        panel.SetActive(false);
        panel.AddComponent<TestKit>().kit = rain;
        panel.SetActive(true);
        Assert.Same(rain, MainManager.Instance.CurrentKit);
        Assert.True(Player.RunUntil(() => rain.IsDownloaded, 10), "the test kit was not downloaded");

        // The label is set before UpdateState, which writes the mute state into it.
        var muted = new GameObject("TestMuted").AddComponent<TestMuted>();
        muted.label = new GameObject("Label").AddComponent<TextMeshProUGUI>();
        muted.UpdateState();
        Assert.Equal("NOT MUTED", muted.label.text);
        // Starting the game moves to the Intro screen on the next tick, and the app then comes
        // back to Main by itself.
        muted.StartGame();
        Player.Tick();
        Assert.Equal("Intro", Active);
        Assert.True(Player.RunUntil(() => Active == "Main", 10), "Main was not reached again");
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void OpeningAKitDownloadsItUnderTheLoadingAlertAndABrokenOrCanceledDownloadLeavesNothing()
    {
        var kit = KitsManager.Instance.Kits.First(k => k.Id == 4);
        // Marking the kit new before the list is opened makes its card show the new badge.
        kit.IsNew = true;
        OpenList();
        var card = Cards.First(c => c.kit == kit);
        Assert.True(card.newContainer.activeSelf);

        // A broken file left by an earlier download is deleted and the failure told.
        System.IO.Directory.CreateDirectory(kit.DataPath);
        // A file at the asset bundle path makes the kit look present on disk although its content
        // is not a valid bundle.
        System.IO.File.WriteAllText(kit.AssetBundlePath, "partial");
        card.GetComponent<AnimatedButton>().Click();
        Assert.True(Player.RunUntil(() => Object.FindObjectOfType<AlertMessage>() != null, 5), "no failure message");
        Assert.Equal("Download failed", Object.FindObjectOfType<AlertMessage>().titleLabel.text);
        // After the failure the kit does not count as downloaded, so the next tap downloads again.
        Assert.False(kit.IsDownloaded);
        Object.FindObjectOfType<AlertMessage>().OnButtonClose();
        Player.Run(0.5f);

        // Canceled under the loading alert: no download, no preview.
        card.GetComponent<AnimatedButton>().Click();
        // The loading alert is present straight after the tap, before any frame runs, with the
        // downloading label.
        var loading = Object.FindObjectOfType<AlertLoading>();
        Assert.Equal("DOWNLOADING KIT...", loading.label.text);
        loading.cancelButton.GetComponent<AnimatedButton>().Click();
        Player.Run(2);
        // Unity's == null is true once the alert has been destroyed, which canceling does within
        // the time run.
        Assert.True(loading == null);
        Assert.False(kit.IsDownloaded);
        Assert.Null(Object.FindObjectOfType<MusicPreviewCanvas>());

        // Downloaded to the end: the kit is no longer new and its preview opens.
        card.GetComponent<AnimatedButton>().Click();
        Assert.NotNull(Object.FindObjectOfType<AlertLoading>());
        Assert.True(Player.RunUntil(() => Object.FindObjectOfType<MusicPreviewCanvas>()?.IsVisible == true, 10), "the preview did not open");
        Assert.True(kit.IsDownloaded);
        // A completed download clears the new mark on the kit and hides the card's new badge.
        Assert.False(kit.IsNew);
        Assert.False(card.newContainer.activeSelf);
        Player.Run(1);
        Assert.Null(Object.FindObjectOfType<AlertLoading>());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ALockedKitIsRefusedWhenShortThenBoughtWithCoinsAndTheLevelPrepared()
    {
        // 100 coins are fewer than the kit's price of 150, so Play must refuse the purchase.
        WalletManager.Instance.Coins = 100;
        var card = OpenDownloaded(3);
        var preview = MusicPreviewCanvas.Instance;
        Assert.True(preview.lockedContainer.activeSelf && preview.priceContainer.activeSelf);
        Assert.Equal("150", preview.priceLabel.text);
        Tap(preview, "Play");
        var refusal = Object.FindObjectOfType<AlertNotEnoughCoins>();
        Assert.NotNull(refusal);
        // Only the refusal alert appears; the purchase alert is not offered as well.
        Assert.Null(Object.FindObjectOfType<AlertPurchaseWithCoins>());
        Tap(refusal, "Cancel");
        Player.Run(1);

        WalletManager.Instance.Coins = 200;
        Tap(preview, "Play");
        // With 200 coins the purchase alert shows the price, and no coins leave the wallet until
        // the purchase button is pressed.
        var alert = Object.FindObjectOfType<AlertPurchaseWithCoins>();
        Assert.Equal("150", alert.priceLabel.text);
        Assert.Equal(200, WalletManager.Instance.Coins);
        alert.purchaseButton.Click();
        Assert.True(Player.RunUntil(() => PrepareForLevelCanvas.Instance.IsVisible, 10), "the level was not prepared");
        // The purchase takes the price: 200 − 150 leaves 50, and the kit is unlocked on both the
        // card and the preview.
        Assert.Equal(50, WalletManager.Instance.Coins);
        Assert.False(card.kit.IsLocked);
        Assert.False(card.lockedContainer.activeSelf || card.priceContainer.activeSelf);
        Assert.False(preview.lockedContainer.activeSelf);
        // A purchase made from the kit list leads to a single-player level.
        Assert.False(MainManager.Instance.isMultiplayer);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void APremiumKitNeedsTheSubscriptionWhichBillingLeavesUnpaidUntilItPays()
    {
        // The menu button is found before the list opens, since FindObjectsOfType finds active
        // objects only and the menu may no longer be active afterwards.
        var menuSubscription = Find<AnimatedButton>("Subscription");
        OpenDownloaded(2);
        var preview = MusicPreviewCanvas.Instance;
        Assert.True(preview.lockedContainer.activeSelf && preview.premiumContainer.activeSelf);
        // Play on a premium kit presents the subscription screen instead of a coin purchase.
        Tap(preview, "Play");
        var subscription = SubscriptionCanvas.Instance;
        Assert.True(subscription.IsVisible && subscription.IsPresented);
        Player.Run(1);
        var month = subscription.GetComponentsInChildren<SubscriptionButton>().First(b => b.period == SubscriptionButton.SubscriptionPeriod.Month);

        Tap(month, "Buy");
        var message = Object.FindObjectOfType<AlertMessage>();
        Assert.Equal("Purchase failed", message.titleLabel.text);
        message.OnButtonClose();
        Assert.False(InAppPurchaseManager.Instance.IsSubscribed);
        Assert.True(subscription.IsPresented && preview.lockedContainer.activeSelf);

        // Paid: the screen closes, the kit opens, and the menu loses its Subscription button (the others close up).
        StoreStandIn.PayNextPurchase();
        Tap(month, "Buy");
        Assert.False(subscription.IsPresented);
        Assert.False(preview.lockedContainer.activeSelf || preview.premiumContainer.activeSelf);
        Assert.False(menuSubscription.gameObject.activeSelf);
        // With the Subscription button gone, the two remaining visible buttons sit at y positions
        // 68 and −68.
        Assert.Equal(new[] { 68f, -68f }, Object.FindObjectOfType<MainMenuController>().buttons
            .Where(b => b.gameObject.activeSelf).Select(b => ((RectTransform)b.transform).anchoredPosition.y));
        Tap(preview, "Play");
        Assert.True(Player.RunUntil(() => PrepareForLevelCanvas.Instance.IsVisible, 10), "the level was not prepared");
        Assert.Empty(Player.Exceptions);
    }
}
