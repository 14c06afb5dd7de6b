/*
 * Represents one playable kit: its catalogue fields are copied from a KitData record, while
 * per-player state such as the king, best ratio, high score, new flag and local purchase is kept
 * in UserPreferences under keys built from Id. The kit's asset bundle is found either in streaming
 * assets (by Name and platform) or in persistent data (by Id). LoadAssetBundle or
 * LoadAssetBundleAsync fills the private bundle field that LoadMusicAsync and LoadLevelData read,
 * and UnloadAssetBundle clears it. LoadLevelData turns the bundle's json into tiles, thins them
 * for the current difficulty, sets Speed, adds generated coins and returns everything sorted by
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class Kit
{
    public Color ColorBackground;
    public Color ColorKitName;

    public int Id;
    public string Name;
    public string AuthorName;
    public string MusicTitle;

    public int Price;
    public int MultiplayerBid;
    public readonly bool Locked;
    public int MaxScore;
    public int Difficult;
    public bool ShouldDelete;
    public float BPM;
    public float BPMMetronome;
    public int Coins;
    public bool IsPurchasedRemote;
    public int Order;
    public bool IsPremium;
    public bool IsDeleted;
    public float Speed;
    public string[] CategoryIds;

    public bool IsStoredInStreamingAssets = false;
    private AssetBundle assetBundle;
    public enum MusicLayer {
        Back,
        Front
    }
    public delegate void LoadMusicDone(AudioClip audioClip);
    public delegate void LoadMusicUpdate(float progress);

    public Kit()
    {
    }

    public Kit(KitData data)
    {
        // Expects colorBackground as at least three semicolon-separated 0–255 numbers, so
        // "255;128;0" becomes (1, 0.502, 0, 1); alpha is always 1 and ColorKitName is not set
        // here.
        string[] colorParts = data.colorBackground.Split(';');
        ColorBackground = new Color(float.Parse(colorParts[0]) / 255f, float.Parse(colorParts[1]) / 255f, float.Parse(colorParts[2]) / 255f, 1f);
        Id = data.id;
        Name = data.name;
        AuthorName = data.authorName;
        MusicTitle = data.musicTitle;
        Price = data.price;
        MaxScore = data.maxScore;
        Difficult = data.difficult;
        // ShouldDelete and IsDeleted below are both taken from data.isDeleted.
        ShouldDelete = data.isDeleted;
        Coins = data.coins;
        BPM = data.bpm;
        BPMMetronome = data.bpmMetronome;
        Order = data.order;
        IsPremium = data.isPremium;
        IsDeleted = data.isDeleted;
        // Holds the record's value only until FilterTilesByDifficulty replaces it with the
        // difficulty speed.
        Speed = data.speed;
        MultiplayerBid = data.bid;
    }

    private string storageKeyPrefix {
        // For Id 7 this gives "kit_7_", so the king keys are "kit_7_has_king", "kit_7_king_name"
        // and so on; the other per-kit keys below are built separately but follow the same
        // kit_<Id>_ form.
        get { return "kit_" + Id + "_"; }
    }

    // King

    public bool HasKing {
        get { return UserPreferences.GetBool(storageKeyPrefix + "has_king", false); }
        set { UserPreferences.SetBool(storageKeyPrefix + "has_king", value); }
    }

    public string KingName {
        get { return UserPreferences.GetString(storageKeyPrefix + "king_name", null); }
        set { UserPreferences.SetString(storageKeyPrefix + "king_name", value); }
    }

    public int KingScore {
        get { return UserPreferences.GetInt(storageKeyPrefix + "king_score", 0); }
        set { UserPreferences.SetInt(storageKeyPrefix + "king_score", value); }
    }

    public string KingImageUrl {
        get { return UserPreferences.GetString(storageKeyPrefix + "king_image_url", null); }
        set { UserPreferences.SetString(storageKeyPrefix + "king_image_url", value); }
    }

    // isNew

    private string isNewKey {
        get { return "kit_" + Id + "_isnew"; }
    }

    public bool IsNew {
        get { return UserPreferences.GetBool(isNewKey, false); }
        set { UserPreferences.SetBool(isNewKey, value); }
    }

    // Best perfect ratio

    private string BestPerfectRatioKey {
        get { return "kit_" + Id + "_hits"; }
    }

    public float BestPerfectRatio {
        get { return UserPreferences.GetFloat(BestPerfectRatioKey, 0); }
        set { UserPreferences.SetFloat(BestPerfectRatioKey, value); }
    }

    // Highest Score

    private string HighestScoreKey {
        get { return "kit_" + Id + "_record"; }
    }

    public int HighestScore {
        get { return UserPreferences.GetInt(HighestScoreKey, 0); }
        set { UserPreferences.SetInt(HighestScoreKey, value); }
    }

    public bool AlreadyPlayed {
        // True only when the catalogue gives a positive MaxScore and a nonzero best ratio has been
        // stored.
        get { return MaxScore > 0 && !Mathf.Approximately(BestPerfectRatio, 0); }
    }

    // Purchase

    private string IsPurchasedLocalKey {
        get { return "kit_" + Id + "_purchased"; }
    }

    public bool IsPurchasedLocal {
        get { return UserPreferences.GetBool(IsPurchasedLocalKey, false); }
        set { UserPreferences.SetBool(IsPurchasedLocalKey, value); }
    }

    public bool IsLocked {
        get {
            // Any one of a zero price, a remote purchase or a locally stored purchase unlocks the
            // kit.
            return !Free && !IsPurchasedRemote && !IsPurchasedLocal;
        }
    }

    // Parameters

    public int Stars {
        // Lerp clamps the ratio to 0..1, so a ratio of 0.62 gives 3.1 and 3 stars, and anything
        // from 1 upward gives 5.
        get { return Mathf.RoundToInt(Mathf.Lerp(0f, 5f, BestPerfectRatio)); }
    }

    // Downloading

    public bool IsDownloaded {
        // Kits in streaming assets count as downloaded without a file check; other kits need their
        // bundle file in persistent data.
        get { return IsStoredInStreamingAssets ? true : System.IO.File.Exists(AssetBundlePath); }
    }

    public string DataPath {
        get {
            if (IsStoredInStreamingAssets) {
                return Application.streamingAssetsPath + "/Kits";
            } else {
                return Application.persistentDataPath + "/Kits";
            }
        }
    }

    public string AssetBundlePath {
        get {
            if (IsStoredInStreamingAssets) {
                RuntimePlatform platform = Application.platform;
                // Every platform other than Android resolves to the ios bundle.
                string platformName = platform == RuntimePlatform.Android ? "android" : "ios";
                return DataPath + "/" + Name + "/" + platformName + ".kit";
            } else {
                // Downloaded kits are stored by Id, e.g. <persistentDataPath>/Kits/7.kit, while
                // shipped kits use <streamingAssetsPath>/Kits/<Name>/<platform>.kit.
                return DataPath + "/" + Id + ".kit";
            }
        }
    }

    public string AssetBundleName {
        get {
            // This is the name compared against already loaded bundles in
            // LoadAssetBundleFromCache.
            return (IsStoredInStreamingAssets ? Name : Id.ToString()) + ".kit";
        }
    }

    // Playing

    public AssetBundle AssetBundle {
        get { return assetBundle; }
    }

    public bool Free {
        get {
            return Price == 0;
        }
    }

    public void SetKing(string name, string imageUrl, int score) {
        HasKing = true;
        KingName = name;
        KingImageUrl = imageUrl;
        KingScore = score;
    }

    public void RemoveKing() {
        HasKing = false;
        // Puts back the same values the getters default to when nothing is stored.
        KingName = null;
        KingImageUrl = null;
        KingScore = 0;
    }

    AssetBundle LoadAssetBundleFromCache()
    {
        string name = AssetBundleName;
        IEnumerable<AssetBundle> bundles = AssetBundle.GetAllLoadedAssetBundles();
        // Returns null when no loaded bundle has this kit's name.
        return bundles.FirstOrDefault(bundle => bundle.name == name);
    }

    public void LoadAssetBundle()
    {
        assetBundle = LoadAssetBundleFromCache();

        // A bundle already loaded under this name is reused; a kit that is neither loaded nor
        // downloaded leaves the field null.
        if (!IsDownloaded || assetBundle != null) {
            return;
        }

        assetBundle = AssetBundle.LoadFromFile(AssetBundlePath);
    }

    public IEnumerator LoadAssetBundleAsync()
    {
        assetBundle = LoadAssetBundleFromCache();

        if (!IsDownloaded || assetBundle != null) {
            yield break;
        }

        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(AssetBundlePath);
        yield return request;
        assetBundle = request.assetBundle;
    }

    public static Kit LoadFromStreamingAssets(string kitName)
    {
        // A bare kit carrying only Name is enough here, because with IsStoredInStreamingAssets set
        // both the path and the bundle name are built from Name.
        Kit kit = new Kit();
        kit.Name = kitName;
        kit.IsStoredInStreamingAssets = true;
        kit.LoadAssetBundle();

        // JSON

        TextAsset jsonAsset = kit.assetBundle.LoadAsset("json") as TextAsset;
        KitData data = JsonUtility.FromJson<KitData>(jsonAsset.text);
        // The name passed in replaces the json's name, so the returned kit resolves to the same
        // folder.
        data.name = kitName;

        // Kit

        Kit newKit = new Kit(data);
        newKit.IsStoredInStreamingAssets = true;

        // Unload bundle

        kit.UnloadAssetBundle();

        return newKit;
    }

    public IEnumerator LoadMusicAsync(MusicLayer layer, LoadMusicDone onDone, LoadMusicUpdate onUpdate = null)
    {
        // Runs the bundle load to completion before the clip request is made.
        yield return LoadAssetBundleAsync();

        string name = (layer == MusicLayer.Back) ? "back" : "front";
        AssetBundleRequest request = assetBundle.LoadAssetAsync<AudioClip>(name);
        if (onUpdate != null) {
            // Progress is reported once per frame only when a callback is given; otherwise the
            // request is simply awaited below.
            while (!request.isDone) {
                onUpdate(request.progress);
                yield return null;
            }
        }
        yield return request;

        // onDone receives null if the loaded asset is not an AudioClip.
        onDone(request.asset as AudioClip);
    }

    public void UnloadAssetBundle()
    {
        if (assetBundle != null) {
            // Unload(false) frees the bundle but keeps assets already loaded from it, such as
            // music clips.
            assetBundle.Unload(false);
        }
        assetBundle = null;
    }

    public LevelData LoadLevelData(bool autoGenerateCoins = true)
    {
        LoadAssetBundle();

        // JSON

        TextAsset jsonAsset = assetBundle.LoadAsset<TextAsset>("json");

        // Level Data

        LevelData newData = JsonUtility.FromJson<LevelData>(jsonAsset.text);
        // Tiles are timed and sorted first because the difficulty filter compares neighbouring
        // times and coin generation takes the first and last beats.
        newData.tiles.ForEach(x => x.CalculateTime(BPM));
        newData.tiles = newData.tiles.OrderBy(x => x.time).ToList();
        newData.tiles = FilterTilesByDifficulty(newData.tiles);

        // Some magic to generate coins

        if (autoGenerateCoins) {
            GenerateCoins(newData.tiles);
        }

        // Generated coins carry only a beat, so times are computed again and the list re-sorted to
        // place coins among the tiles.
        newData.tiles.ForEach(x => x.CalculateTime(BPM));
        newData.tiles = newData.tiles.OrderBy(x => x.time).ToList();
        return newData;
    }

    public List<TileData> FilterTilesByDifficulty(List<TileData> tiles)
    {
        // Hard and Undefined keep speed 1 and a zero distance; since gaps between sorted tiles are
        // never negative, no tile is removed.
        float newSpeed = 1f;
        float tilesTimeDistance = 0;
        var sortedBeats = tiles;
        var excludedBeats = new List<TileData>();
        var tileStarts = new List<float>();

        switch(MainManager.Instance.Difficulty) 
        {
            case GameDifficulty.Easy:
                // for easy - only tiles in 0 position
                newSpeed = 0.6f;
                // Easy builds a new list, so removals below touch only that list; for other
                // difficulties sortedBeats is the caller's list and is changed in place.
                tiles = tiles.Where(x => x.position == 0).ToList();
                sortedBeats = tiles;
                tilesTimeDistance = 0.0001f;
                break;

            case GameDifficulty.Normal:
                newSpeed = 0.8f;
                // remove duplicates with time closer than 3/8 of quarter note
                tilesTimeDistance = 60f / BPMMetronome / 8f * 3f;
                break;
            case GameDifficulty.Hard:
            case GameDifficulty.Undefined:
                break;
        }

        // collect tile start times
        tileStarts.Add(0f);
        for(int i = 1; i < tiles.Count; ++i) {
            // Entry i is the gap from the previous tile; the first tile's entry is 0 and that tile
            // is never removed.
            tileStarts.Add(tiles[i].time - tiles[i-1].time);
        }
        // update start times so we can remove duplicates
        for(int k = 0; k < 3; ++k) {
            for(int i = 1; i < tiles.Count - 1; i++) {
                // A gap shorter than the distance is folded into the next gap and zeroed, marking
                // tile i for removal: with distance 0.1875 and gaps 0, 0.1, 0.3, tile 1's gap
                // becomes 0 and tile 2's becomes 0.4, so only tile 1 goes. The last gap is never
                // carried forward.
                if (tileStarts[i] < tilesTimeDistance) {
                    tileStarts[i + 1] += tileStarts[i];
                    tileStarts[i] = 0;
                }
            } 
        }
        // build tiles to remove
        for(int i = 1; i < tiles.Count; i++) {
            if(tileStarts[i] < tilesTimeDistance) {
                excludedBeats.Add(sortedBeats[i]);
            }
        }
        // remove duplicates
        foreach(var item in excludedBeats) {
            sortedBeats.Remove(item);
        }

        // Speed is set as a side effect: 0.6 for Easy, 0.8 for Normal, 1 otherwise.
        Speed = newSpeed;

        return sortedBeats;
    }

    private void GenerateCoins(List<TileData> data)
    {
        int maxCoinsAvailable = Coins;
        switch (MainManager.Instance.Difficulty) {
            case GameDifficulty.Easy:
                // The cast truncates: 12 coins give 4 on Easy (4.8) and 8 on Normal (8.4).
                maxCoinsAvailable = (int)(maxCoinsAvailable * 0.4f);
                break;
            case GameDifficulty.Normal:
                maxCoinsAvailable = (int)(maxCoinsAvailable * 0.7f);
                break;
            case GameDifficulty.Hard:
            case GameDifficulty.Undefined:
                break;
        }

        // The list must be non-empty and sorted, since First and Last bound the beat range.
        int minBeat = data.First().beat;
        int maxBeat = data.Last().beat;

        List<TileData> coins = new List<TileData>();
        int maxGenerationTries = 10;

        for (int coinIndex = 0; coinIndex < maxCoinsAvailable; ++coinIndex) {
            TileData coin = null;

            // Generate a beat
            int beat = (int)Mathf.Lerp(minBeat / 2, maxBeat / 2, Random.value) * 2;
            // Only the column is drawn again on each of up to ten tries, so a refusal from
            // CanPlaceCoinAt repeats on every try and that coin is skipped, leaving fewer coins
            // than the maximum.
            for (int i = 0; coin == null && i < maxGenerationTries; ++i) {
                // Integer Random.Range excludes the upper bound, so columns are 0, 1 or 2.
                int generatedColumn = Random.Range(0, 3);
                int generatedPosition = 0;
                if (FindTileData(data, beat, generatedColumn, generatedPosition) == null) {
                    if (CanPlaceCoinAt(data, coins, beat, generatedPosition)) {
                        coin = new TileData();
                        coin.isCoin = true;
                        coin.position = generatedPosition;
                        coin.column = generatedColumn;
                        coin.beat = beat;
                        coins.Add(coin);
                    }
                }
            }
        }

        // Coins are appended unsorted; LoadLevelData times and sorts them afterwards.
        data.AddRange(coins);
    }

    public bool CanPlaceCoinAt(List<TileData> tiles, List<TileData> coins, int beat, int pos)
    {
        // Check prev coin
        int prevCoinsCount = coins.Count(x => x.beat == beat && x.position == pos);
        // At most one coin per beat and position, whatever its column.
        if (prevCoinsCount > 0) {
            return false;
        }
        int tilesCount = tiles.Count(x => x.beat == beat && x.position == pos);
        // A coin is allowed only where at most one tile already shares its beat and position.
        return tilesCount <= 1;
    }

    public TileData FindTileData(List<TileData> data, int beat, int column, int position)
    {
        // Returns null when no tile matches all three values.
        return data.Find(x => x.beat == beat && x.column == column && x.position == position);
    }

    public void DeletePersistentData()
    {
        // Removes only the bundle file; this kit's UserPreferences entries stay.
        if (System.IO.File.Exists(AssetBundlePath)) {
            System.IO.File.Delete(AssetBundlePath);
        }
    }
}
