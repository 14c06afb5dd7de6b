// Stand-in for the game server's data: accounts, kits catalogue, scores, seasons and stored files, in memory, seeded by code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace GameServerStandIn;

sealed class KitData
{
    public int id;
    public string name, authorName, musicTitle, colorBackground;
    public int maxScore, difficult, price, bid;
    public bool isDeleted, isPremium;
    public float bpm, bpmMetronome;
    public int coins, order;
    public float speed;
    [JsonIgnore] public long Stamp;
    [JsonIgnore] public List<Tile> Tiles;
    [JsonIgnore] public byte[] Bundle, Audios;
}

sealed class Category
{
    public string id, name;
    public int order;
    public bool isDeleted;
    [JsonIgnore] public long Stamp;
}

sealed class CategoryKit
{
    public string id;
    public int order, kitId;
    public string categoryId;
    public bool isDeleted;
    [JsonIgnore] public long Stamp;
}

sealed class Account
{
    public string Id, Name, Email, PasswordHash, ImageUrl, FacebookToken, ClientData;
    public int Coins;
    public List<(int kitId, string id, long at)> Purchases = new();
}

sealed class Score
{
    public string Id, Performance;
    public Account User;
    public int Kit, Points, Diff;
    public float Hits;
    public long At;
}

sealed class Store
{
    public static readonly JsonSerializerOptions Json = new() { IncludeFields = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    public const long SeasonMs = 14L * 24 * 3600 * 1000;
    public readonly long Epoch;
    public readonly Dictionary<int, KitData> Kits = new();
    public readonly List<Category> Categories = new();
    public readonly List<CategoryKit> CategoryKits = new();
    public readonly List<Account> Accounts = new();
    public readonly Dictionary<string, Account> Tokens = new();
    public readonly List<Score> Scores = new();
    public readonly Dictionary<string, (byte[] data, string type)> Objects = new();
    public readonly byte[] SigningKey = RandomNumberGenerator.GetBytes(32);
    long last, ids;

    public static long WallMs => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    // Change stamps: wall-clock milliseconds, strictly increasing, so "changed since T" never misses a change.
    public long Tick() => last = Math.Max(WallMs, last + 1);
    public long Last => last;
    public string NewId(string prefix) => prefix + (++ids).ToString("x6");
    public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
    public static string Hash(string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("stand-in:" + password)));

    public int SeasonAt(long ms) => (int)((ms - Epoch) / SeasonMs) + 1;
    public long SeasonStart(int n) => Epoch + (n - 1) * SeasonMs;

    public Store()
    {
        var today = DateTime.UtcNow.Date;
        Epoch = new DateTimeOffset(today.AddDays(-30), TimeSpan.Zero).ToUnixTimeMilliseconds();
        AddKit(1, "Neon Drive", "Ada Ray", "Night Run", 120, "38;70;160", 0, false, 20);
        AddKit(2, "Sunset Funk", "Bruno Vale", "Golden Hour", 100, "230;120;40", 0, true, 30);
        AddKit(3, "Iron Pulse", "Cora Lind", "Forge", 140, "120;20;30", 150, false, 40);
        AddKit(4, "Rain Tape", "Duda Sol", "Window Seat", 90, "40;120;110", 0, false, 10);
        AddCategory("popular", "Popular", 1, 1, 2, 3);
        AddCategory("electronic", "Electronic", 2, 1, 3);
        AddCategory("premium", "Premium", 3, 2);
        AddCategory("chill", "Chill", 4, 4);
        var level = new JsonObject { ["bpm"] = Kits[1].bpm, ["tiles"] = JsonSerializer.SerializeToNode(Kits[1].Tiles, Json) };
        Objects["CreatorLevelsAudios/1.json"] = (Encoding.UTF8.GetBytes(level.ToJsonString()), "application/json");

        AddAccount("Test User", "test.user@example.com", "YOUR_PASSWORD");
        var rnd = new Random(7);
        var bots = new[] { ("Bruna Beats", (byte)220, (byte)60, (byte)90), ("Caio Drums", (byte)40, (byte)140, (byte)220), ("Dani Keys", (byte)90, (byte)180, (byte)70) };
        foreach (var (name, r, g, b) in bots)
        {
            var a = AddAccount(name, name.Split(' ')[0].ToLowerInvariant() + "@example.com", "password");
            var key = "profile-pictures/" + a.Id + ".png";
            Objects[key] = (Media.Avatar(64, r, g, b), "image/png");
            a.ImageUrl = "https://storage.example/" + key;
            a.Coins = 500;
            int current = SeasonAt(WallMs);
            for (int season = 1; season <= current; season++)
            {
                long from = SeasonStart(season), span = Math.Min(SeasonMs, WallMs - from);
                foreach (var kit in Kits.Values)
                    for (int diff = 1; diff <= 3; diff++)
                        if (season == current || rnd.Next(2) == 0)
                        {
                            int best = Media.BestRun(kit.Tiles, diff);
                            Scores.Add(new Score { Id = NewId("s"), User = a, Kit = kit.id, Diff = diff, Points = rnd.Next(best / 2, best),
                                Hits = (float)Math.Round(0.55 + rnd.NextDouble() * 0.44, 2), At = from + (long)(rnd.NextDouble() * span) });
                        }
            }
        }
        Accounts[1].FacebookToken = "seeded-facebook-friend";
        Tick();
    }

    void AddKit(int id, string name, string author, string music, float bpm, string color, int price, bool premium, int bid)
    {
        var tiles = Media.Level(id, 12 + 4 * (id % 3));
        Kits[id] = new KitData { id = id, name = name, authorName = author, musicTitle = music, colorBackground = color, maxScore = Media.BestRun(tiles, 3),
            difficult = 2, price = price, bid = bid, isPremium = premium, bpm = bpm, bpmMetronome = bpm, coins = 10, order = id, speed = 1, Tiles = tiles, Stamp = Tick() };
    }

    void AddCategory(string id, string name, int order, params int[] kits)
    {
        Categories.Add(new Category { id = id, name = name, order = order, Stamp = Tick() });
        for (int i = 0; i < kits.Length; i++)
            CategoryKits.Add(new CategoryKit { id = id + "-" + kits[i], order = i + 1, kitId = kits[i], categoryId = id, Stamp = Tick() });
    }

    public Account AddAccount(string name, string email, string password)
    {
        var a = new Account { Id = NewId("u"), Name = name, Email = email, PasswordHash = password == null ? null : Hash(password) };
        Accounts.Add(a);
        return a;
    }

    public string Login(Account a)
    {
        var t = NewToken();
        Tokens[t] = a;
        return t;
    }

    // The kit bundle the game's AssetBundle stand-in opens: "json" (KitData fields, bpm, tiles), "back" and "front" (WAV).
    public byte[] Bundle(KitData k)
    {
        if (k.Bundle != null) return k.Bundle;
        var json = JsonSerializer.SerializeToNode(k, Json).AsObject();
        json["tiles"] = JsonSerializer.SerializeToNode(k.Tiles, Json);
        double len = Media.Seconds(k.bpm, k.Tiles);
        return k.Bundle = Media.Zip(("json", Encoding.UTF8.GetBytes(json.ToJsonString())),
            ("back", Media.Wav(len, t => Media.Back(t, k.bpm))), ("front", Media.Wav(len, Media.Front(k.bpm, k.Tiles))));
    }

    // The level builder's track zip: mix, front and back (WAV bytes under the .mp3 names the game reads by content).
    public byte[] Audios(KitData k)
    {
        if (k.Audios != null) return k.Audios;
        double len = Media.Seconds(k.bpm, k.Tiles);
        var front = Media.Front(k.bpm, k.Tiles);
        return k.Audios = Media.Zip(("mix.mp3", Media.Wav(len, t => 0.7 * (Media.Back(t, k.bpm) + front(t)))),
            ("front.mp3", Media.Wav(len, front)), ("back.mp3", Media.Wav(len, t => Media.Back(t, k.bpm))));
    }

    // The account's own view holds its email and coins; others see name, picture and id.
    public static object User(Account a, bool own = false) => own ? new { name = a.Name, imageUrl = a.ImageUrl, coins = a.Coins, username = a.Name, email = a.Email, id = a.Id }
        : new { name = a.Name, imageUrl = a.ImageUrl, coins = 0, username = a.Name, email = (string)null, id = a.Id };

    public static object Item(Score x) => new { score = x.Points, kitId = x.Kit, id = x.Id, hits = x.Hits, imageUrl = x.User.ImageUrl, user = User(x.User) };

    public static object ScoreData(Score x) => new { kitId = x.Kit, score = x.Points, hits = x.Hits, difficult = x.Diff, user = User(x.User),
        performance = x.Performance == null ? null : JsonNode.Parse(x.Performance) };

    // Each user's best score among those matching, best first (earlier wins a tie).
    public List<Score> Best(Func<Score, bool> where) =>
        Scores.Where(where).GroupBy(x => x.User).Select(g => g.OrderByDescending(x => x.Points).ThenBy(x => x.At).First())
            .OrderByDescending(x => x.Points).ThenBy(x => x.At).ToList();

    // Season totals: per user, the sum of the best score on each kit and difficulty played in the season.
    public List<Score> SeasonTotals(int season)
    {
        long from = SeasonStart(season), to = from + SeasonMs;
        return Scores.Where(x => x.At >= from && x.At < to).GroupBy(x => x.User).Select(g =>
        {
            var best = g.GroupBy(x => (x.Kit, x.Diff)).Select(k => k.OrderByDescending(x => x.Points).First()).ToList();
            return new Score { Id = "season" + season + "-" + g.Key.Id, User = g.Key, Points = best.Sum(x => x.Points),
                Hits = (float)Math.Round(best.Average(x => x.Hits), 2), At = g.Max(x => x.At) };
        }).OrderByDescending(x => x.Points).ThenBy(x => x.At).ToList();
    }

    public static string Iso(long ms) => DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
}
