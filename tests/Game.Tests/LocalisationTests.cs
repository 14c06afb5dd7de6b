/*
 * Checks that translated texts follow the device language, using a localisation table and config
 * that each test writes into a resources folder under its own data root. A LanguageManager is
 * added to the scene, translated components are added, and one tick lets them take their texts.
 * The tests cover CSV quoting, upper-casing, arguments, missing keys, a language changed later,
 * text lists, coin amounts and the fallback when the device language has no column.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class LocalisationTests : GameTest
{
    void UseTable(string csv)
    {
        // Pointing the player's resources at the data root makes the manager read the config and
        // table written here.
        Player.ResourcesPath = Path.Combine(DataRoot, "Resources");
        WriteFile("Resources/Localization/Config.json", "{\"appLanguage\":10}");
        WriteFile("Resources/Localization/Localization.csv", csv);
    }

    [Fact]
    public void TextsFollowTheDeviceLanguageAndLaterChanges()
    {
        // The table mixes CRLF and LF line ends and has a quoted comma, doubled quotes, an empty
        // row and a quoted field that spans two lines, all of which must parse.
        UseTable("key,English,Portuguese\r\n" +
                 "greeting,\"Hello, {0}\",\"Olá, {0}\"\r\n" +
                 "quote,\"Say \"\"hi\"\"\",\"Diga \"\"oi\"\"\"\n" +
                 ",,\n" +
                 "lines,\"one\ntwo\",\"um\ndois\"\n");
        Player.SystemLanguage = SystemLanguage.Portuguese;
        new GameObject("language").AddComponent<LanguageManager>();

        var label = new GameObject("label");
        var text = label.AddComponent<Text>();
        var translate = label.AddComponent<TranslateText>();
        translate.TranslationKey = "greeting";
        translate.arguments = new[] { "Ana" };
        translate.TextTransformation = TranslateText.Transformation.UpperCase;
        Player.Tick();

        // The header row's cells become the languages list, including its first cell, "key".
        Assert.Equal(new[] { "key", "English", "Portuguese" }, LanguageManager.Instance.AvailableLanguages);
        // Upper-casing applies to the translated text but not to the inserted argument, which
        // stays "Ana".
        Assert.Equal("OLÁ, Ana", text.text);
        Assert.Equal("Diga \"oi\"", LanguageManager.GetText("quote"));
        Assert.Equal("um\ndois", LanguageManager.GetText("lines"));

        Assert.Equal(SystemLanguage.Portuguese, LanguageManager.Instance.CurrentLanguage);
        // Both calls must return a Portuguese culture, so a second call agrees with the first.
        Assert.All(new[] { CultureHelper.GetCurrentCulture(), CultureHelper.GetCurrentCulture() }, c => Assert.StartsWith("Portuguese", c.EnglishName));
        Assert.Equal("Missing", LanguageManager.GetText("nope", "Missing"));
        // Without a fallback, a missing key returns a fixed message instead of throwing.
        Assert.Equal("Translation key not found!", LanguageManager.GetText("nope"));

        Player.SystemLanguage = SystemLanguage.English; // the device's language changes and the table is read again
        LanguageManager.Instance.Setup();
        Assert.Equal("HELLO, Ana", text.text);
        // LoadLanguage reports success and re-translates the labels already on screen, as a choice
        // made in settings would.
        Assert.True(LanguageManager.Instance.LoadLanguage(SystemLanguage.Portuguese)); // chosen in the settings
        Assert.Equal("OLÁ, Ana", text.text);
    }

    [Fact]
    public void TextListsAndCoinAmountsShowTheDeviceLanguage()
    {
        UseTable("key,English,Portuguese\napp_generic_coins,coins,moedas\nplay,Play,Jogar\nstore,Store,Loja\n");
        Player.SystemLanguage = SystemLanguage.Portuguese;
        new GameObject("language").AddComponent<LanguageManager>();

        var screen = new GameObject("screen");
        var play = new GameObject("play").AddComponent<Text>();
        var store = new GameObject("store").AddComponent<TextMeshProUGUI>();
        screen.AddComponent<TranslatableTextsController>().TranslatableTexts = new[] { new TranslatableText { Text = play, TranslationKey = "play" } };
        screen.AddComponent<TranslatableTextsMeshProController>().TranslatableTextsMeshPro =
            new[] { new TranslatableTextMeshPro { TextMesh = store, TranslationKey = "store" } };
        var coins = new GameObject("coins");
        var amount = coins.AddComponent<Text>();
        // The amount is combined with the translated coins word, giving "150 moedas" in
        // Portuguese.
        coins.AddComponent<TranslateCoinAmount>().Amount = 150;
        Player.Tick();

        Assert.Equal("Jogar", play.text);
        Assert.Equal("Loja", store.text);
        Assert.Equal("150 moedas", amount.text);
    }

    [Fact]
    public void AnUnknownDeviceLanguageFallsBackToTheConfiguredOne()
    {
        UseTable("key,English\nok,OK\n");
        // The table has no Japanese column, so the manager falls back to English, the language
        // taken from the config.
        Player.SystemLanguage = SystemLanguage.Japanese;
        new GameObject("language").AddComponent<LanguageManager>();

        var label = new GameObject("label");
        var tmp = label.AddComponent<TextMeshProUGUI>();
        label.AddComponent<TranslateTextMeshPro>().TranslationKey = "ok";
        Player.Tick();

        Assert.Equal(SystemLanguage.English, LanguageManager.Instance.CurrentLanguage);
        Assert.Equal("OK", tmp.text);
    }
}
