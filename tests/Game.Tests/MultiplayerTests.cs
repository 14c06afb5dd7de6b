/*
 * Drives the multiplayer flow through the UI as a player would. ToTheSheet signs in, downloads kit
 * 1, sets the wallet and taps through to the prepare-for-level sheet, and Play starts matchmaking
 * from there. The three tests then branch off: a full match played through to the podium, with the
 * bid and the prize checked against the wallet; a quit confirmed during the round; and matchmaking
 * with every host unreachable. Each test ends by checking that Player.Exceptions is still empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>A multiplayer match from the prepare-for-level sheet: matchmaking, the round with the opponents' badges, the podium and payout.</summary>
public class MultiplayerTests : GameTest, IClassFixture<ServerFixture>
{
    /// <summary>
    /// Reads the top alert's title through AccountsTests, so every test class checks alert titles
    /// the same way.
    /// </summary>
    static string TopTitle => AccountsTests.TopTitle;

    // Signed in with the coins, kit 1 downloaded; then its preview's multiplayer button, as the player goes, up to the sheet.
    Kit ToTheSheet(int coins)
    {
        // Starts the app as far as StartReady takes it; the sign-in below needs it.
        StartReady();
        AccountsTests.SignIn("test.user@example.com", "YOUR_PASSWORD");
        // Sign-in is asynchronous: this waits up to 10 seconds for the user data to arrive.
        Assert.True(Player.RunUntil(() => LoginManager.Instance.UserData != null, 10));
        // ServerFixture.Run blocks until the download coroutine ends, or throws a
        // TimeoutException, before the wallet and the menu are touched.
        ServerFixture.Run(KitsManager.Instance.DownloadKit(KitsManager.Instance.Kits.First(k => k.Id == 1)));
        // Gives the balance the tests subtract the bid from; each test here starts with 100.
        WalletManager.Instance.Coins = coins;
        Tap(MainMenuCanvas.Instance, "Play");
        Player.Run(1);
        // First throws if the card for kit 1 is not among the visible rows, which fails the test
        // here rather than later.
        KitCardsController.Instance.CardsList.GetVisibleRows<KitCard>().First(c => c.kit.Id == 1).GetComponent<AnimatedButton>().Click();
        Assert.True(Player.RunUntil(() => MusicPreviewCanvas.Instance?.IsVisible == true, 10), "the preview did not open");
        Tap(MusicPreviewCanvas.Instance, "Multiplayer");
        Player.Run(1);
        // The caller reads MultiplayerBid from this kit.
        return MainManager.Instance.CurrentKit;
    }

    // The sheet's play button, which starts the matchmaking under its overlay.
    static void Play()
    {
        Tap(PrepareForLevelCanvas.Instance, "Play");
        // The matchmaking overlay must exist as soon as the tap returns; the tests below hold on
        // to it.
        Assert.NotNull(MPTransitionController.Instance);
    }

    [Fact]
    public void AMatchIsFoundPlayedRankedOnThePodiumAndPaid()
    {
        var kit = ToTheSheet(100);
        Play();
        var overlay = MPTransitionController.Instance;
        // The 30-second wait covers matchmaking and the scene load, and ends only once the level
        // accepts input.
        Assert.True(Player.RunUntil(() => Active == "Game" && LevelController.Instance != null && !LevelController.Instance.IsInputLocked, 30), "the round did not start");
        var match = MultiplayerManager.Instance.matchData.matches;
        // The match data holds the two opponents, shown on the two panels with their names in
        // upper case.
        Assert.Equal(2, match.Length);
        Assert.Equal(match[0].user.name.ToUpper(), overlay.player1Panel.details.label.text);
        Assert.Equal(match[1].user.name.ToUpper(), overlay.player2Panel.details.label.text);
        int bid = kit.MultiplayerBid;
        // The bid is already charged when the round starts: with 100 coins and a bid of b, the
        // wallet holds 100 - b.
        Assert.Equal(100 - bid, WalletManager.Instance.Coins);
        // Unity's overloaded == makes the held reference compare equal to null once the overlay is
        // destroyed.
        Assert.True(Player.RunUntil(() => overlay == null, 5), "the overlay stayed");

        // Quitting asks first; staying keeps the round going.
        MPHeader.Instance.quitButton.Click();
        // Closing the alert is the "stay" choice.
        Assert.Equal("mp_quit_confirm_title".Text(), TopTitle);
        AccountsTests.TopAlert.OnButtonClose();
        var badges = MPPositionsController.Instance.GetComponentsInChildren<PlayerPerformanceBadge>();
        // One badge each for the player and the two opponents.
        Assert.Equal(3, badges.Length);

        var mainX = new HashSet<float>();
        // Each step records the player's badge x and stops once the game is over; the all-true
        // predicate and the empty tile set are passed through to GameplayRulesTests.Play.
        GameplayRulesTests.Play(() =>
        {
            mainX.Add(((RectTransform)PlayerPerformanceBadge.Main.transform).anchoredPosition.x);
            return LevelController.Instance.IsGameOver;
        }, _ => true, new HashSet<TileData>(), 600);
        // The badges moved as the scores passed each other: the all-perfect player fell to last, then climbed.
        Assert.Contains(200f, mainX);
        Assert.True(((RectTransform)PlayerPerformanceBadge.Main.transform).anchoredPosition.x < 200f);
        var opponents = badges.Where(b => b != PlayerPerformanceBadge.Main).OrderByDescending(b => b.scoreData.score).ToArray();
        // The higher-scoring opponent sits further left, so x grows as rank falls.
        Assert.True(((RectTransform)opponents[0].transform).anchoredPosition.x < ((RectTransform)opponents[1].transform).anchoredPosition.x);

        // The podium ranks the three players; the winner's prize goes to the wallet.
        int prize = MultiplayerManager.CalculatePrize(bid, 1);
        Assert.Equal(100 - bid + prize, WalletManager.Instance.Coins);
        // Gives the podium time to appear.
        Player.Run(4);
        var podium = MPPodium.Instance;
        // The positions are exactly 1, 2 and 3 in some order, and the first column holds the
        // winner.
        Assert.Equal(new[] { 1, 2, 3 }, podium.columns.Select(c => c.position).OrderBy(p => p));
        Assert.Equal(1, podium.columns[0].position);
        // The player won, so the higher-scoring opponent takes second place.
        Assert.Equal(match.OrderByDescending(m => m.score).First().user.name.ToUpper(), podium.columns.First(c => c.position == 2).nameLabel.text);
        Assert.Equal("mp_first".Text(), MPGameOver.Instance.titleLabel.text);
        Assert.Equal(prize.ToCoinsString(), podium.columns[0].coinsLabel.text);

        // A rematch needs the bid in coins.
        WalletManager.Instance.Coins = bid - 1;
        MPGameOver.Instance.restartButton.Click();
        Assert.Equal("app_alert_not_enough_coins_title".Text(), TopTitle);
        AccountsTests.TopAlert.OnButtonClose();
        // No overlay means the rematch never reached matchmaking.
        Assert.True(MPTransitionController.Instance == null, "the overlay stayed");

        MPGameOver.Instance.backButton.Click();
        Assert.True(Player.RunUntil(() => Active == "Main" && Presented<MusicPreviewCanvas>(), 10), "back did not return to the kit's preview");
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void QuitConfirmedDuringAMatchReturnsToTheKitsPreview()
    {
        ToTheSheet(100);
        Play();
        // Comparing the null-conditional result with false also keeps waiting while
        // LevelController is null.
        Assert.True(Player.RunUntil(() => Active == "Game" && LevelController.Instance?.IsInputLocked == false && MPTransitionController.Instance == null, 30), "the round did not start");
        Tap(MPHeader.Instance, "Quit");
        Tap(AccountsTests.TopAlert, "OK");
        Assert.True(Player.RunUntil(() => Active == "Main" && Presented<MusicPreviewCanvas>(), 10), "quitting did not return to the kit's preview");
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void NoMatchFoundEndsWithItsMessage()
    {
        ToTheSheet(100);
        // Every host points at a stopped server for the length of the lambda, and the previous map
        // is restored afterwards even if an assert throws.
        ServerFixture.OutOfReach(() =>
        {
            Play();
            // The no-match alert is the only outcome awaited, for up to 15 seconds.
            Assert.True(Player.RunUntil(() => TopTitle == "mp_no_match_title".Text(), 15), "no message");
        });
        AccountsTests.TopAlert.OnButtonClose();
        Player.Run(2);
        Assert.True(MPTransitionController.Instance == null, "the overlay stayed");
        Assert.Equal("Main", Active);
        // Still 100 coins: no bid is charged when no match is found.
        Assert.Equal(100, WalletManager.Instance.Coins);
        Assert.Empty(Player.Exceptions);
    }
}
