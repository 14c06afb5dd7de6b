/*
 * Checks that tile times are derived from beat and eighth-note position at the level's tempo,
 * using level JSON parsed with JsonUtility.
 */
using UnityEngine;
using Xunit;

public class LevelDataTests
{
    [Fact]
    public void TileTimesComeFromBeatsAndEighthsAtTheLevelsTempo()
    {
        var level = JsonUtility.FromJson<LevelData>(
            "{\"bpm\":120,\"tiles\":[{\"color\":\"blue\",\"column\":2,\"position\":4,\"beat\":3},{\"column\":0,\"position\":0,\"beat\":1}]}");
        // At 120 bpm a beat lasts 0.5 s; beat 3 at position 4 is 2 + 4 / 8 = 2.5 beats from the
        // start, 1.25 s, and beat 1 at position 0 is 0 s.
        level.tiles.ForEach(t => t.CalculateTime(level.bpm));

        Assert.Equal(1.25f, level.tiles[0].time, 4);
        Assert.Equal(0f, level.tiles[1].time);
    }
}
