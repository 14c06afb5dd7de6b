// Stand-in for the game's own server: the api, kits, storage and S3 hosts on one loopback port, told apart by path and Host header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServerStandIn;

public sealed class GameServer : IAsyncDisposable, IDisposable
{
    // The client's placeholder secret (APIBase.JWTSecret in API.cs), which signs the "encrypted" form field.
    const string JwtSecret = "YOUR_JWT_SECRET";
    const int Coins = 0, Gems = 1; // StorePriceType values as sent
    static readonly string[] Hosts = { "api.tiles.example", "next.api.tiles.example", "kits.example", "storage.example",
        "example-bucket.s3.amazonaws.com", "example-bucket.s3.sa-east-1.amazonaws.com", "s3.sa-east-1.amazonaws.com", "s3.amazonaws.com", "*" };

    readonly WebApplication app;
    readonly Store s = new();
    bool disposed;

    public string Address { get; private set; }
    public string HostMap => string.Join(",", Hosts.Select(h => h + "=" + Address));
    public Action<string> Log { get; set; }

    GameServer(WebApplication app) { this.app = app; }

    public static GameServer Start(int port = 0)
    {
        var b = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        b.Logging.ClearProviders();
        b.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
        var server = new GameServer(b.Build());
        server.Map();
        server.app.StartAsync().GetAwaiter().GetResult();
        var url = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        server.Address = new Uri(url).Authority;
        return server;
    }

    internal void WaitForShutdown() => app.WaitForShutdown();

    public async ValueTask DisposeAsync()
    {
        if (disposed) return;
        disposed = true;
        await app.StopAsync();
        await app.DisposeAsync();
    }

    public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();

    static IResult Ok(object o) => Results.Content(JsonSerializer.Serialize(o, Store.Json), "application/json");

    static IResult Err(int status, string code, string message, string name = "Error") => Results.Content(
        JsonSerializer.Serialize(new { error = new { statusCode = status, name, messages = new[] { message }, code } }, Store.Json), "application/json", null, status);

    static string Q(HttpContext c, string key) => c.Request.Query[key].ToString();
    static long QL(HttpContext c, string key) => long.TryParse(Q(c, key), out var v) ? v : 0;
    static int QI(HttpContext c, string key) => int.TryParse(Q(c, key), out var v) ? v : 0;
    static async Task<IFormCollection> Form(HttpContext c) => c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : FormCollection.Empty;

    Account Me(HttpContext c) => s.Tokens.GetValueOrDefault(Q(c, "access_token"));
    Account Find(string email) => s.Accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    IResult Auth(HttpContext c, Func<Account, IResult> f)
    {
        lock (s)
        {
            var a = Me(c);
            return a == null ? Err(401, "AUTHORIZATION_REQUIRED", "Authorization Required") : f(a);
        }
    }

    // The handler of a signed-in POST whose "encrypted" form field must be a valid token: f gets the account and the token's claims.
    Delegate AuthJwt(Func<Account, JsonElement, IResult> f) => async (HttpContext c) =>
    {
        var data = Jwt((await Form(c))["encrypted"]);
        return Auth(c, a => data == null ? Err(401, "INVALID_JWT", "The encrypted field is not a valid token") : f(a, data.Value));
    };

    string Sign(string text) => Convert.ToHexString(HMACSHA256.HashData(s.SigningKey, Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

    // The JWT form field "encrypted": HS512 over the client's secret, payload = the claims JSON (base64url, not encrypted).
    static JsonElement? Jwt(string token)
    {
        var p = (token ?? "").Split('.');
        if (p.Length != 3) return null;
        try
        {
            var sig = HMACSHA512.HashData(Encoding.UTF8.GetBytes(JwtSecret), Encoding.ASCII.GetBytes(p[0] + "." + p[1]));
            if (!CryptographicOperations.FixedTimeEquals(sig, System.Buffers.Text.Base64Url.DecodeFromChars(p[2]))) return null;
            var e = JsonDocument.Parse(System.Buffers.Text.Base64Url.DecodeFromChars(p[1])).RootElement;
            if (e.ValueKind == JsonValueKind.String) e = JsonDocument.Parse(e.GetString()).RootElement;
            return e.ValueKind == JsonValueKind.Object ? e : null;
        }
        catch (Exception ex) when (ex is FormatException || ex is JsonException) { return null; }
    }

    static int Int(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? (v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : int.TryParse(v.ToString(), out var i) ? i : 0) : 0;
    static float Float(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : 0;

    // Storage key of a file request: the path, less the bucket for a path-style S3 host.
    static string Key(HttpContext c)
    {
        string host = c.Request.Host.Host.ToLowerInvariant(), path = c.Request.Path.Value.TrimStart('/');
        if (host.EndsWith("amazonaws.com") && host.StartsWith("s3")) path = path.Contains('/') ? path[(path.IndexOf('/') + 1)..] : "";
        return path;
    }

    // A ranked list's first 50 and the player's place in it (null when not in it).
    static (object[] top, object mine) Ranked(List<Score> list, Account me)
    {
        int r = list.FindIndex(x => x.User == me);
        return (list.Take(50).Select(Store.Item).ToArray(), r < 0 ? null : new { ranking = r + 1, score = Store.Item(list[r]) });
    }

    void Map()
    {
        app.Use(async (c, next) =>
        {
            if (int.TryParse(c.Request.Headers["Version"].ToString(), out var v) && v < 2)
                await Err(301, "UPDATE_REQUIRED", "This version of the app is no longer supported").ExecuteAsync(c);
            else
                await next(c);
            Log?.Invoke($"{c.Request.Method} {c.Request.Host}{c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}");
        });

        var api = app.MapGroup("/api");

        api.MapPost("/accounts/register", async (HttpContext c) =>
        {
            var f = await Form(c);
            string name = f["name"].ToString().Trim(), email = f["email"].ToString().Trim(), password = f["password"];
            lock (s)
            {
                if (name == "" || !email.Contains('@') || string.IsNullOrEmpty(password))
                    return Err(422, "VALIDATION_FAILED", "A name, a valid email and a password are required", "ValidationError");
                if (Find(email) != null) return Err(422, "EMAIL_EXISTS", "Email already exists", "ValidationError");
                s.AddAccount(name, email, password);
                return Ok(true);
            }
        });

        api.MapPost("/accounts/login", async (HttpContext c) =>
        {
            var f = await Form(c);
            lock (s)
            {
                var a = Find(f["email"]);
                if (a == null || a.PasswordHash == null || a.PasswordHash != Store.Hash(f["password"].ToString())) return Err(401, "LOGIN_FAILED", "login failed");
                return Ok(new { id = s.Login(a), userId = a.Id });
            }
        });

        api.MapPost("/accounts/reset", async (HttpContext c) =>
        {
            var f = await Form(c);
            lock (s)
            {
                var a = Find(f["email"]);
                return a == null ? Err(404, "EMAIL_NOT_FOUND", "Email not found") : Ok(true);
            }
        });

        api.MapGet("/accounts/me", (HttpContext c) => Auth(c, a => Ok(Store.User(a, true))));

        api.MapPut("/accounts/me/edit", async (HttpContext c) =>
        {
            string url = null;
            try { using var d = await JsonDocument.ParseAsync(c.Request.Body); if (d.RootElement.TryGetProperty("imageUrl", out var u)) url = u.GetString(); }
            catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException) { }
            return Auth(c, a =>
            {
                if (string.IsNullOrEmpty(url)) return Err(422, "VALIDATION_FAILED", "imageUrl is required", "ValidationError");
                a.ImageUrl = url;
                return Ok(Store.User(a, true));
            });
        });

        api.MapGet("/accounts/me/coins", (HttpContext c) => Auth(c, a =>
        {
            if (!int.TryParse(Q(c, "coins"), out var n) || n < 0) return Err(422, "VALIDATION_FAILED", "coins must be a whole number of at least 0", "ValidationError");
            a.Coins = n;
            return Ok(Store.User(a, true));
        }));

        api.MapGet("/accounts/me/purchases/list", (HttpContext c) => Auth(c, a =>
        {
            long ts = QL(c, "timestamp");
            return Ok(new { result = a.Purchases.Where(p => p.at > ts).Select(p => new { p.kitId, p.id }).ToArray(), timestamp = s.Last });
        }));

        api.MapPost("/accounts/me/purchases", async (HttpContext c) =>
        {
            var f = await Form(c);
            return Auth(c, a =>
            {
                if (!int.TryParse(f["kitId"].ToString(), out var id) || !s.Kits.TryGetValue(id, out var k) || k.isDeleted) return Err(404, "KIT_NOT_FOUND", "Kit not found");
                var p = a.Purchases.FirstOrDefault(x => x.kitId == id);
                if (p.id == null) a.Purchases.Add(p = (id, s.NewId("p"), s.Tick()));
                return Ok(new { kitId = id, p.id });
            });
        });

        api.MapGet("/accounts/me/client-data", (HttpContext c) => Auth(c, a =>
            a.ClientData == null ? Err(404, "CLIENT_DATA_NOT_FOUND", "No client data saved") : Results.Content(a.ClientData, "application/json")));

        api.MapPost("/accounts/me/client-data", AuthJwt((a, e) =>
        {
            a.ClientData = e.GetRawText();
            return Ok(true);
        }));

        api.MapPost("/accounts/me/scores/save", AuthJwt((a, e) =>
        {
            int kit = Int(e, "kitId");
            if (!s.Kits.ContainsKey(kit)) return Err(404, "KIT_NOT_FOUND", "Kit not found");
            s.Scores.Add(new Score { Id = s.NewId("s"), User = a, Kit = kit, Points = Int(e, "score"), Hits = Float(e, "hits"), Diff = Int(e, "difficult"),
                Performance = e.TryGetProperty("performance", out var p) && p.ValueKind == JsonValueKind.Object ? p.GetRawText() : null, At = s.Tick() });
            return Ok(true);
        }));

        api.MapGet("/storage-credential/user-profile", (HttpContext c) => Auth(c, a =>
        {
            var key = "profile-pictures/" + a.Id + "-" + s.Tick() + ".jpg";
            long expires = Store.WallMs + 15 * 60 * 1000;
            return Ok(new { signedUrl = $"https://storage.example/{key}?expires={expires}&signature={Sign(key + expires)}", path = "https://storage.example/" + key });
        }));

        api.MapGet("/store", () =>
        {
            static object Price(int type, int value) => new { type, value };
            lock (s)
            {
                long now = Store.WallMs;
                return Ok(new
                {
                    offers = new[] { new { price = Price(Gems, 40), items = new[] { new { key = "active_always_perfect", type = Gems }, new { key = "passive_remove_ads", type = Gems } },
                        expireAt = Store.Iso(s.SeasonStart(s.SeasonAt(now) + 1)), isDeleted = false } },
                    currencyPrices = new[] { (10, 500), (25, 1500), (50, 3500) }.Select((p, i) => new { price = Price(Gems, p.Item1), amount = Price(Coins, p.Item2), image = i }).ToArray(),
                    powerUpPrices = new[] { ("active_always_perfect", Coins, 300, 15000), ("active_slow_pads", Coins, 200, 15000), ("active_super_special", Coins, 250, 10000),
                        ("passive_remove_ads", Gems, 30, 7 * 86400000), ("passive_freeze_special", Gems, 15, 86400000), ("passive_special_faster_recharge", Gems, 15, 86400000) }
                        .Select(p => new { item = new { key = p.Item1, type = p.Item2 }, price = Price(p.Item2, p.Item3), duration = p.Item4 }).ToArray(),
                });
            }
        });

        api.MapGet("/stats", (HttpContext c) =>
        {
            lock (s)
            {
                long ts = QL(c, "timestamp"), now = Store.WallMs;
                int n = s.SeasonAt(now);
                return Ok(new { hasNewKits = s.Kits.Values.Any(k => !k.isDeleted && k.Stamp > ts), currentSeason = new { number = n, endsIn = s.SeasonStart(n + 1) - now }, timestamp = s.Last });
            }
        });

        api.MapGet("/v3/fetch", (HttpContext c) =>
        {
            lock (s)
            {
                var a = Me(c);
                long ts = QL(c, "timestamp");
                int d = QI(c, "difficult");
                var changed = s.Scores.Where(x => x.Diff == d && x.At > ts).Select(x => x.Kit).Distinct().ToArray();
                return Ok(new
                {
                    kits = s.Kits.Values.Where(k => k.Stamp > ts).ToArray(),
                    categories = s.Categories.Where(x => x.Stamp > ts).ToArray(),
                    categoryKits = s.CategoryKits.Where(x => x.Stamp > ts).ToArray(),
                    userPurchases = a == null ? Array.Empty<int>() : a.Purchases.Select(p => p.kitId).ToArray(),
                    bestScores = changed.Select(k => s.Best(x => x.Kit == k && x.Diff == d)[0])
                        .Select(x => new { kitId = x.Kit, score = x.Points, hits = x.Hits, user = Store.User(x.User) }).ToArray(),
                    userScores = changed.Select(k => s.Best(x => x.Kit == k && x.Diff == d && x.User == a).FirstOrDefault()).Where(x => x != null)
                        .Select(x => new { kitId = x.Kit, score = x.Points, hits = x.Hits }).ToArray(),
                    timestamp = s.Last,
                });
            }
        });

        // Kit rankings cover the current season; friends are the player and, for a Facebook account, the other Facebook accounts.
        foreach (var friends in new[] { false, true })
            api.MapGet(friends ? "/kits/{id:int}/ranking/friends" : "/kits/{id:int}/ranking", (HttpContext c, int id) =>
            {
                lock (s)
                {
                    var me = Me(c);
                    if (friends && me == null) return Err(401, "AUTHORIZATION_REQUIRED", "Authorization Required");
                    if (!s.Kits.ContainsKey(id)) return Err(404, "KIT_NOT_FOUND", "Kit not found");
                    int d = QI(c, "difficult");
                    long now = Store.WallMs, from = s.SeasonStart(s.SeasonAt(now));
                    var list = s.Best(x => x.Kit == id && x.Diff == d && x.At >= from &&
                        (!friends || x.User == me || (me.FacebookToken != null && x.User.FacebookToken != null)));
                    var (top, mine) = Ranked(list, me);
                    return Ok(new { highScores = top, userScore = mine, countScores = list.Count, seasonEndsAt = (int)((s.SeasonStart(s.SeasonAt(now) + 1) - now) / 1000) });
                }
            });

        api.MapGet("/seasons/ranking", (HttpContext c) =>
        {
            lock (s)
            {
                var me = Me(c);
                int current = s.SeasonAt(Store.WallMs), skip = QI(c, "skip"), n = current - skip;
                if (skip < 0 || n < 1) return Err(404, "SEASON_NOT_FOUND", "No such season");
                var list = s.SeasonTotals(n);
                var (top, mine) = Ranked(list, me);
                return Ok(new
                {
                    season = new { id = "season" + n, number = n, startsAt = Store.Iso(s.SeasonStart(n)), endsAt = Store.Iso(s.SeasonStart(n + 1)), seasonRankings = top },
                    seasonUser = mine,
                    seasonCount = current,
                    seasonRecordCount = list.Count,
                });
            }
        });

        // Two opponents: other players' best scores on the kit at that difficulty (any difficulty if fewer than two).
        api.MapGet("/kits/{id:int}/matches", (HttpContext c, int id) =>
        {
            lock (s)
            {
                var me = Me(c);
                if (!s.Kits.ContainsKey(id)) return Err(404, "KIT_NOT_FOUND", "Kit not found");
                int d = QI(c, "difficult");
                var pool = s.Best(x => x.Kit == id && x.Diff == d && x.User != me);
                if (pool.Count < 2) pool = s.Best(x => x.Kit == id && x.User != me);
                return Ok(new { matches = pool.OrderBy(_ => Random.Shared.Next()).Take(2).Select(Store.ScoreData).ToArray() });
            }
        });

        app.MapGet("/auth/facebook-token/callback", (HttpContext c) =>
        {
            lock (s)
            {
                var token = Q(c, "access_token");
                if (token == "") return Err(401, "INVALID_FACEBOOK_TOKEN", "access_token is required");
                var a = s.Accounts.FirstOrDefault(x => x.FacebookToken == token) ?? s.AddAccount("Facebook Player " + (s.Accounts.Count + 1), null, null);
                a.FacebookToken = token;
                return Ok(new { access_token = s.Login(a), userId = a.Id });
            }
        });

        // kits.example
        app.MapGet("/Kits/{id:int}.kit", (int id) =>
        {
            lock (s) return s.Kits.TryGetValue(id, out var k) && !k.isDeleted ? Results.Bytes(s.Bundle(k), "application/octet-stream") : Err(404, "KIT_NOT_FOUND", "Kit not found");
        });
        app.MapGet("/LevelsAudios/Levels/audios.json", () =>
        {
            lock (s) return Ok(new { audios = s.Kits.Values.Where(k => !k.isDeleted).ToArray() });
        });
        app.MapGet("/LevelsAudios/Levels/{id:int}/audios.zip", (int id) =>
        {
            lock (s) return s.Kits.TryGetValue(id, out var k) && !k.isDeleted ? Results.Bytes(s.Audios(k), "application/zip") : Err(404, "KIT_NOT_FOUND", "Kit not found");
        });

        // storage.example and the S3 hosts: files by key. S3 PUTs (the AWS stand-in) are stored as sent; other PUTs need a signed URL.
        app.MapGet("/{**path}", (HttpContext c) =>
        {
            lock (s) return s.Objects.TryGetValue(Key(c), out var o) ? Results.Bytes(o.data, o.type) : Err(404, "NOT_FOUND", "Not found");
        });
        app.MapPut("/{**path}", async (HttpContext c) =>
        {
            var body = new MemoryStream();
            await c.Request.Body.CopyToAsync(body);
            string key = Key(c), host = c.Request.Host.Host.ToLowerInvariant();
            lock (s)
            {
                bool signed = long.TryParse(Q(c, "expires"), out var exp) && exp > Store.WallMs && Q(c, "signature") == Sign(key + exp);
                // Amazon S3 rejects an upload that carries no valid signature unless the bucket
                // allows anonymous writes, but this check lets any PUT to an amazonaws.com host
                // through.
                if (key == "" || !(host.EndsWith(".amazonaws.com") || signed)) return Err(403, "SIGNATURE_MISMATCH", "The upload URL is not valid");
                s.Objects[key] = (body.ToArray(), c.Request.ContentType ?? "application/octet-stream");
                return Results.Ok();
            }
        });
    }
}
