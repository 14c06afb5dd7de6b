using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spawns the pads of the level's tiles, moves them down to the hit line in time with the music,
/// grades the column presses against the precision tiers and reports hits, wrong taps and misses
/// to BonusManager. Coins are counted, not scored.
/// </summary>
public class PadsManager : MonoBehaviour
{
    public static PadsManager Instance;

    public Pool pool;
    /// <summary>
    /// The lanes the pads fall along, by column index.
    /// </summary>
    public Transform[] columns;
    /// <summary>
    /// The touch columns, by index, tinted with the power-up's tap colour.
    /// </summary>
    public TrackColumn[] trackColumns;
    /// <summary>
    /// Where a pad is at its tile's time.
    /// </summary>
    public Transform hitLine;

    /// <summary>
    /// A press counts for the first tier whose threshold (seconds from the beat) it is within; a
    /// pad further past the largest threshold is missed.
    /// </summary>
    public PadHitPrecision[] precisions;

    /// <summary>
    /// World units per second at kit speed 1.
    /// </summary>
    public float padSpeed = 10f;
    /// <summary>
    /// Width of a pad at scale 1, in world units.
    /// </summary>
    public float referencePadSize = 1.5f;
    /// <summary>
    /// Scale that fits four pads in the camera's width.
    /// </summary>
    [NonSerialized]
    public float padScale = 1f;

    public Action<Pad> onPadStart;
    public Action<Pad> onPadFinish;
    public Action onAllPadsFinish;

    private List<TileData> tiles;
    private int nextTile;
    private float speed;
    private bool highlightPads;
    private int coinsHit;
    private List<Pad> pads = new List<Pad>();
    private Color[] tapColors;

    public int CoinsHit
    {
        get { return coinsHit; }
    }

    public bool HighlightPads
    {
        set
        {
            highlightPads = value;
            foreach (Pad pad in pads)
                pad.Highlighted = value;
        }
    }

    float MaxThreshold
    {
        get { return precisions[precisions.Length - 1].threshold; }
    }

    void Awake()
    {
        Instance = this;

        float columnsWidth = referencePadSize * 4f;
        padScale = Mathf.Min(CameraController.Instance.Rect.width, columnsWidth) / columnsWidth;

        Array.Sort(precisions, (a, b) => a.threshold.CompareTo(b.threshold));
        foreach (var precision in precisions)
            precision.text = LanguageManager.GetText("app_game_tile_" + precision.id, precision.id);
    }

    void Start()
    {
        tapColors = trackColumns.Select(x => x.GetComponent<Image>()).Select(x => x == null ? Color.white : x.color).ToArray();
    }

    /// <summary>
    /// Tiles sorted by time; speed is the kit's pad speed factor.
    /// </summary>
    public void Load(List<TileData> tiles, float speed)
    {
        this.tiles = tiles;
        this.speed = padSpeed * speed;
        nextTile = 0;
    }

    void Update()
    {
        if (tiles == null)
            return;

        // Everything follows the music time, so pads stand still while it does (pause, game over).
        float musicTime = LevelController.Instance.MusicTime;
        float lookAhead = (CameraController.Instance.Rect.yMax + referencePadSize - hitLine.position.y) / speed;

        while (nextTile < tiles.Count && tiles[nextTile].time - musicTime <= lookAhead)
        {
            Spawn(tiles[nextTile]);
            nextTile++;
        }

        foreach (Pad pad in pads.ToArray())
        {
            float timeToPerfect = pad.TimeToPerfect;
            if (timeToPerfect < -MaxThreshold)
            {
                // A coin left behind costs nothing.
                if (!pad.tileData.isCoin)
                    BonusManager.Instance.RegisterMiss(pad.column);

                Finish(pad);
                continue;
            }

            pad.transform.position = new Vector3(columns[pad.column].position.x, hitLine.position.y + timeToPerfect * speed, pad.transform.position.z);
        }

        if (nextTile == tiles.Count && pads.Count == 0)
        {
            tiles = null;

            if (onAllPadsFinish != null)
                onAllPadsFinish();
        }
    }

    void Spawn(TileData tile)
    {
        Pad pad = pool.Remove<Pad>();
        pad.Setup(tile, highlightPads);
        pad.transform.localScale = Vector3.one * padScale;
        pads.Add(pad);

        if (onPadStart != null)
            onPadStart(pad);
    }

    void Finish(Pad pad)
    {
        pads.Remove(pad);

        if (onPadFinish != null)
            onPadFinish(pad);

        pad.Hide(() => pool.Add(pad));
    }

    public void OnPressColumn(int column)
    {
        TintColumn(column);

        // The earliest pad of the column that is not too far above the hit line.
        Pad pad = pads.Where(x => x.column == column && x.TimeToPerfect <= MaxThreshold).OrderBy(x => x.tileData.time).FirstOrDefault();
        if (pad == null)
        {
            BonusManager.Instance.RegisterHitNothing(column);
            return;
        }

        if (pad.tileData.isCoin)
        {
            coinsHit++;
            AudioManager.Instance.PlayEffect(AudioManager.COIN);
            pad.Press(null);
        }
        else
        {
            PadHitPrecision precision = Grade(pad.TimeToPerfect);
            pad.Press(precision);
            BonusManager.Instance.RegisterHit(pad, precision);
        }

        Finish(pad);
    }

    /// <summary>
    /// The power-ups' easiness shrinks the timing error: at 1 every press is graded perfect.
    /// </summary>
    PadHitPrecision Grade(float timeToPerfect)
    {
        float error = Mathf.Abs(timeToPerfect) * (1f - Mathf.Clamp01(GamePowerUpsController.Instance.EasinessToGetPerfect));
        return precisions.FirstOrDefault(x => error <= x.threshold) ?? precisions[precisions.Length - 1];
    }

    /// <summary>
    /// TrackColumn sets the press alpha; the colour comes from the running power-up, else the
    /// column's own.
    /// </summary>
    void TintColumn(int column)
    {
        Image image = trackColumns[column].GetComponent<Image>();
        if (image == null)
            return;

        Color? tapColor = GamePowerUpsController.Instance.ColumnTapColor;
        image.color = (tapColor ?? tapColors[column]).WithAlpha(image.color.a);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
