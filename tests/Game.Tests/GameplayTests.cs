using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Host;
using Object = UnityEngine.Object;

/// <summary>Plays a downloaded kit from the start to a won level, pressing each pad's column key when it is due.</summary>
public class GameplayTests : GameTest, IClassFixture<ServerFixture>
{
    [Fact]
    public void AKitIsPlayedToAWinWithEveryPadHitAndTheScoreIsKept()
    {
        StartApp();
        Assert.True(Player.RunUntil(() => KitsManager.Instance.UpdatedSinceAppOpen, 20), "the catalogue was not fetched");
        var kit = KitsManager.Instance.Kits.First(k => k.Id == 1);
        ServerFixture.Run(KitsManager.Instance.DownloadKit(kit));
        MainManager.Instance.CurrentKit = kit;

        // The start's loading screen leaves first; then the kit is entered as its play button does.
        Assert.True(Player.RunUntil(() => Object.FindObjectsOfType<LoadSceneCanvas>().Length == 0, 5), "the loading screen stayed");
        // The start's Main scene is a bare menu (its canvas lacks the bookmark); only the level's own errors count here.
        lock (Player.Exceptions) Player.Exceptions.Clear();
        TransitionsManager.Instance.TilesTransition("Game");
        Assert.True(Player.RunUntil(() => LevelController.Instance != null && !LevelController.Instance.IsInputLocked, 20), "the level did not start");

        const float dt = 1f / 60f;
        for (int frame = 0; frame < 60 * 600 && !LevelController.Instance.IsGameOver; frame++)
        {
            // A key pressed now is read by its TrackColumn in the next frame, when the pad is on the hit line.
            foreach (Pad pad in PadsManager.Instance.pool.GetActives<Pad>())
                if (!pad.IsPressed && pad.TimeToPerfect <= dt / 2 && pad.TimeToPerfect > -0.1f) { Player.SetKey(ColumnKeys[pad.column], true); Player.SetKey(ColumnKeys[pad.column], false); }
            Player.Tick(dt);
        }

        var level = LevelController.Instance;
        int points = PointsCounterUI.Instance.GetPoints();
        Assert.True(level.IsGameOver && level.IsGameOverSuccess, "the level was not won");
        Assert.True(level.MaxHitCount > 0 && level.HitCount == level.MaxHitCount, $"{level.HitCount} of {level.MaxHitCount} pads hit");
        Assert.Equal(5, level.ScoreStars);
        Assert.True(points > 0 && level.IsHighestScore, $"{points} points is not the new best");
        Assert.Equal(points, kit.HighestScore);

        Player.Run(2);
        Assert.Equal(points.ToString(), level.gameOverWin.scoreLabel.text);
        Assert.Equal(points.ToString(), PointsCounterUI.Instance.pointsUI.scoreText.text);
        Assert.Empty(Player.Exceptions);
    }
}
