/*
 * Virtualized vertical list on a ScrollRect that keeps only rows near the viewport alive.
 * RecalculateRows reads the row count and heights from the data source, caches a rect per index
 * and sizes the content. Each scroll recomputes the visible index range, retires rows that left it
 * and asks the data source for rows entering it. Retired rows return to a per-id queue, which
 * GetReusableCell draws from before instantiating, or are destroyed when they have no reusable id.
 * An optional animator presents new rows and delays queueing hidden ones until its callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class TableView : MonoBehaviour
{
    /// <summary>
    /// Extra margin added above and below the viewport when computing the visible range, so rows
    /// are built slightly before they scroll in.
    /// </summary>
    public float rowOverflow;
    /// <summary>
    /// Each entry's prefab must carry a TableViewRow, and its id keys one reuse queue.
    /// </summary>
    public TableViewReusableCell[] reusableCells;

    /// <summary>
    /// Content-space rects for indices 0 to rowCount-1. y runs downward from 0 at the top, so every
    /// y is negative.
    /// </summary>
    private Dictionary<int, Rect> indexToRowsRect = new Dictionary<int, Rect>();
    private Dictionary<string, Queue<TableViewRow>> reusableCellQueues = new Dictionary<string, Queue<TableViewRow>>();

    private ITableViewDataSource dataSource;
    private ITableViewRowAnimator rowAnimator;

    private ScrollRect scrollRect;
    /// <summary>
    /// Live rows in creation order, not index order; VisibleRows returns a copy sorted by index.
    /// </summary>
    private List<TableViewRow> visibleRows = new List<TableViewRow>();

    private int rowCount;
    private bool started;

    /// <summary>
    /// Half-open range [start, end) of indices that should have live rows.
    /// </summary>
    private RangeInt visibleRange;

    public ScrollRect ScrollRect
    {
        get { return scrollRect; }
    }

    public TableViewRow[] VisibleRows
    {
        get
        {
            List<TableViewRow> sortedList = new List<TableViewRow>(visibleRows);
            sortedList.Sort(delegate (TableViewRow a, TableViewRow b)
            {
                return a.index.CompareTo(b.index);
            });

            return sortedList.ToArray();
        }
    }

    public RangeInt VisibleRange
    {
        get { return visibleRange; }
    }

    protected virtual void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        scrollRect.onValueChanged.AddListener(OnScroll);

        // create reusable cell queues for each different reusable id
        foreach (TableViewReusableCell reusableCell in reusableCells)
        {
            // A duplicate id in reusableCells replaces the earlier queue.
            reusableCellQueues[reusableCell.id] = new Queue<TableViewRow>();
        }
    }

    /// <summary>
    /// Play mode only. Draws each row in the visible range as a translucent box, shading from blue
    /// for the first to green for the last.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying)
            return;

        var content = scrollRect.content;

        var scale = content.lossyScale.x;

        int count = visibleRange.length;

        for (int i = 0; i < count; i++)
        {
            var index = visibleRange.start + i;
            var t = i / (float)(count - 1);

            var rowRect = indexToRowsRect[index];

            var pos = content.transform.position + new Vector3(rowRect.center.x, rowRect.center.y) * scale;

            Gizmos.color = Color.Lerp(Color.blue, Color.green, t).WithAlpha(0.4f);
            Gizmos.DrawCube(pos, new Vector3(rowRect.width * scale, rowRect.height * scale, 1));
        }
    }

    public T[] GetVisibleRows<T>() where T : MonoBehaviour
    {
        List<T> rows = new List<T>();

        var visibleRows = VisibleRows;
        foreach (TableViewRow row in visibleRows)
        {
            T component = row.GetComponent<T>();
            if (component != null)
            {
                rows.Add(component);
            }
        }

        return rows.ToArray();
    }

    protected virtual void Start()
    {
        started = true;
        ReloadData();
    }

    /// <summary>
    /// Reached only for ids that have a queue, so First finds an entry. Setting reusableId makes
    /// the row return to that queue when retired.
    /// </summary>
    private TableViewRow InstantiateReusableCell(string id)
    {
        var cellPrefab = reusableCells.First(x => x.id == id).prefab;
        var cellInstance = Instantiate(cellPrefab);
        cellInstance.transform.MoveToParentAndReset(scrollRect.content);

        var row = cellInstance.GetComponent<TableViewRow>();
        row.reusableId = id;

        return row;
    }

    /// <summary>
    /// Returns a row based on the specified identifier. If it exists in one of our queues, return that instead of instantiating a new one
    /// </summary>
    /// <returns>The reusable cell.</returns>
    public TableViewRow GetReusableCell(string id)
    {
        Queue<TableViewRow> queue;
        // Unknown ids log a message and return null.
        if (!reusableCellQueues.TryGetValue(id, out queue) || queue == null)
        {
            Debug.Log("Could not get a reusable cell with id " + id + ". It looks like this id does not exist.");
            return null;
        }

        if (queue.Count == 0)
        {
            // no reusable cell found, instantiate a new one
            return InstantiateReusableCell(id);
        }

        var row = queue.Dequeue();
        row.gameObject.SetActive(true);

        return row;
    }

    /// <summary>
    /// The row gets no reusableId, so it is destroyed rather than queued when it leaves the view.
    /// </summary>
    public TableViewRow CreateEmptyRow()
    {
        var rowGo = new GameObject("empty-row");
        var row = rowGo.AddComponent<TableViewRow>();

        rowGo.transform.MoveToParentAndReset(scrollRect.content);

        return row;
    }

    private void OnScroll(Vector2 position)
    {
        UpdateVisibleRows();
    }

    private void UpdateVisibleRows()
    {
        var oldVisibleRange = visibleRange;
        visibleRange = CalculateVisibleRange();

        // Example: moving from [2,6) to [4,8) gives a top band covering 2 and 3 and a bottom band
        // of length -2, so only the top is retired.
        RangeInt scrolledOutAbove = new RangeInt(oldVisibleRange.start, visibleRange.start - oldVisibleRange.start);
        RangeInt scrolledOutBelow = new RangeInt(visibleRange.end, oldVisibleRange.end - visibleRange.end);

        if (scrolledOutAbove.length >= 1)
        {
            DisableRowsInRange(scrolledOutAbove);
        }
        if (scrolledOutBelow.length >= 1)
        {
            DisableRowsInRange(scrolledOutBelow);
        }

        CreateRowsIfNeeded(visibleRange);
    }

    /// <summary>
    /// Indices that already have live rows are skipped, which lets rows kept by ReloadData(false)
    /// survive.
    /// </summary>
    private void CreateRowsIfNeeded(RangeInt range)
    {
        var rowsToCreate = new List<TableViewRow>();
        for (int i = range.start; i < range.end; ++i)
        {
            var alreadyCreated = visibleRows.Any(x => x.index == i);
            if (!alreadyCreated)
            {
                rowsToCreate.Add(CreateRowAt(i));
            }
        }

        if (rowsToCreate.Count == 0)
            return;

        if (rowAnimator != null)
        {
            foreach (var row in rowsToCreate)
            {
                rowAnimator.Present(row);
            }
        }

        visibleRows.AddRange(rowsToCreate);
    }

    /// <summary>
    /// Whatever CreateRow does with the row, the table sets its index, parent, position and size
    /// from the cached rect.
    /// </summary>
    private TableViewRow CreateRowAt(int index)
    {
        var row = dataSource.CreateRow(index);
        var rowRect = indexToRowsRect[index];

        row.index = index;
        row.transform.MoveToParentAndReset(scrollRect.content);
        // Centers have x 0. For example, the second of two 100-high rows centers at (0, -150).
        row.rectTransform.anchoredPosition = rowRect.center;
        row.rectTransform.sizeDelta = rowRect.size;

        if (rowAnimator != null)
        {
            rowAnimator.PrepareForPresent(row);
        }

        return row;
    }

    private void DisableReusableRow(TableViewRow row)
    {
        var queue = reusableCellQueues[row.reusableId];
        queue.Enqueue(row);
        row.gameObject.SetActive(false);
    }

    /// <summary>
    /// With an animator, the row leaves visibleRows at once but enters the queue only when Hide
    /// calls back, so it cannot be reused mid-animation.
    /// </summary>
    private void DisableRow(TableViewRow row)
    {
        if (row.IsReusable)
        {
            if (rowAnimator == null)
            {
                DisableReusableRow(row);
            }
            else
            {
                rowAnimator.Hide(row, delegate
                {
                    DisableReusableRow(row);
                });
            }
        }
        else
        {
            Destroy(row.gameObject);
        }
    }

    private void DisableRowsInRange(RangeInt range)
    {
        for (int i = 0; i < visibleRows.Count; ++i)
        {
            var visibleRow = visibleRows[i];
            var rowIndex = visibleRows[i].index;

            if (range.Contains(rowIndex))
            {
                DisableRow(visibleRow);
                // The i-- re-checks the slot that the next row shifted into.
                visibleRows.RemoveAt(i--);
            }
        }
    }

    /// <summary>
    /// Example: heights 100 and 50 with a 600-wide content give rects (-300,-100,600,100) and
    /// (-300,-150,600,50), and a content height of 150.
    /// </summary>
    private void RecalculateRows()
    {
        indexToRowsRect.Clear();
        rowCount = dataSource.GetRowCount();

        int accumulatedY = 0;
        float width = scrollRect.content.rect.width;

        for (int i = 0; i < rowCount; i++)
        {
            int height = dataSource.GetRowHeight(i);
            indexToRowsRect[i] = new Rect(-width * 0.5f, accumulatedY - height, width, height);
            accumulatedY -= height;
        }

        var contentSize = scrollRect.content.sizeDelta;
        contentSize.y = -accumulatedY;
        scrollRect.content.sizeDelta = contentSize;
    }

    /// <summary>
    /// Before Start, this only stores the source and Start performs the first load.
    /// </summary>
    public void SetDataSource(ITableViewDataSource dataSource)
    {
        this.dataSource = dataSource;
        if (started)
        {
            ReloadData();
        }
    }

    public void SetRowAnimator(ITableViewRowAnimator animator)
    {
        rowAnimator = animator;
    }

    /// <summary>
    /// Returns the first row whose bottom edge is at or below the position, or 0 when there is
    /// none.
    /// </summary>
    private int FindIndexForPosition(float position)
    {
        for (int i = 0; i < rowCount; i++)
        {
            if (indexToRowsRect[i].y <= position)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// When no row reaches the position, the range runs to the last row. With no rows this returns
    /// -1.
    /// </summary>
    private int FindLastIndexForPosition(int startIndex, float position)
    {
        for (int i = startIndex; i < rowCount; i++)
        {
            if (indexToRowsRect[i].y <= position)
            {
                return i;
            }
        }
        return rowCount - 1;
    }

    /// <summary>
    /// Example with scale 1, no overflow, 100-high rows, a content offset of 120 and a 300-high
    /// viewport: the top -120 gives start 1 and the bottom -420 gives last 4, so the length is 4.
    /// </summary>
    private RangeInt CalculateVisibleRange()
    {
        var scaleFactor = 1 / scrollRect.content.localScale.y;
        float contentPosition = (-scrollRect.content.anchoredPosition.y + rowOverflow) * scaleFactor;
        float minVisiblePosition = contentPosition - (scrollRect.viewport.rect.height + rowOverflow * 2) * scaleFactor;

        var range = new RangeInt
        {
            start = FindIndexForPosition(contentPosition)
        };
        // With no rows, start is 0 and the last index is -1, which gives length 0.
        range.length = FindLastIndexForPosition(range.start, minVisiblePosition) - range.start + 1;

        return range;
    }

    private void ClearVisibleRows()
    {
        while (visibleRows.Count > 0)
        {
            DisableRow(visibleRows[0]);
            visibleRows.RemoveAt(0);
        }
    }

    public void ScrollToTop(bool animated = true)
    {
        // Zeroing the velocity stops inertial scrolling from fighting the tween or the direct
        // assignment.
        scrollRect.velocity = Vector2.zero;

        if (animated)
        {
            scrollRect.content.DOAnchorPosY(0, 0.4f).SetEase(Ease.OutCubic);
        }
        else
        {
            var endPos = scrollRect.content.anchoredPosition;
            endPos.y = 0;
            scrollRect.content.anchoredPosition = endPos;
        }
    }

    public void ScrollToRowAt(int index, bool animated = true)
    {
        scrollRect.velocity = Vector2.zero;

        var rowRect = indexToRowsRect[index];
        var center = rowRect.center.y;

        var halfViewHeight = scrollRect.viewport.rect.height * 0.5f;
        // Centres the row in the viewport, clamped so the content never scrolls past its top or
        // bottom. For example, with a 400 high view and a row centred at -1000, the target is 800
        // before clamping.
        var endPosY = Mathf.Clamp(-center - halfViewHeight, 0, scrollRect.content.rect.height - scrollRect.viewport.rect.height);

        if (animated)
        {
            scrollRect.content.DOAnchorPosY(endPosY, 0.4f).SetEase(Ease.OutCubic);
        }
        else
        {
            var endPos = scrollRect.content.anchoredPosition;
            endPos.y = endPosY;
            scrollRect.content.anchoredPosition = endPos;
        }
    }

    /// <summary>
    /// With clearRows false, live rows at indices that stay visible are kept rather than rebuilt.
    /// </summary>
    public void ReloadData(bool clearRows = true)
    {
        if (dataSource == null)
            return;

        // This makes the top band in UpdateVisibleRows span -1 up to the new start, which retires
        // kept rows above the new range, while the bottom band comes out empty.
        visibleRange = new RangeInt(-1, 0);

        if (clearRows)
        {
            ClearVisibleRows();
        }

        var oldRowCount = rowCount;
        RecalculateRows();
        // Rows past a shrunk end are in no range UpdateVisibleRows disables, so they go here.
        DisableRowsInRange(new RangeInt(rowCount, oldRowCount - rowCount));
        UpdateVisibleRows();
    }
}

/// <summary>
/// The row count and integer heights are read for every row on each reload, while CreateRow is
/// called only for indices entering the visible range.
/// </summary>
public interface ITableViewDataSource
{
    TableViewRow CreateRow(int index);
    int GetRowCount();
    int GetRowHeight(int index);
}

[RequireComponent(typeof(RectTransform))]
public class TableViewRow : MonoBehaviour
{
    /// <summary>
    /// Unity does not serialize these fields; the table assigns both at runtime.
    /// </summary>
    [NonSerialized] public string reusableId;
    [NonSerialized] public int index;

    /// <summary>
    /// True for rows handed out by GetReusableCell; other rows are destroyed when retired.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return !String.IsNullOrEmpty(reusableId);
        }
    }

    public RectTransform rectTransform
    {
        get
        {
            return transform as RectTransform;
        }
    }
}
