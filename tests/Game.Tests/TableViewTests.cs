/*
 * Builds a table view by hand: a ScrollRect with a 300 by 400 viewport, top-anchored content, and
 * one reusable "card" prefab kept under an inactive parent. TableViewTests then supplies the rows,
 * which the asserts show as 150 rows of 237 with a 60-high spacer at index 3. The test checks the
 * content height, which rows are visible after each scroll, and card reuse. It also checks
 * centring a row and reloading in place through the nested Rows source.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class TableViewRowsTests : GameTest
{
    /// <summary>The debug panel's list: a 400-high viewport over 150 rows of 237 with a spacer at 3.</summary>
    static (TableView table, ScrollRect scroll) BuildPanel()
    {
        var prefabs = new GameObject("prefabs");
        // The template's parent is inactive, so the card prefab itself stays inactive.
        prefabs.SetActive(false);
        var card = new GameObject("card", typeof(RectTransform));
        card.AddComponent<TableViewRow>();
        card.transform.SetParent(prefabs.transform);

        var root = new GameObject("list", typeof(RectTransform));
        // The root stays inactive until scroll, viewport, content and cells are wired. TableView
        // and TableViewTests run their Awake and OnEnable only at SetActive(true).
        root.SetActive(false);
        var scroll = root.AddComponent<ScrollRect>();
        var viewport = new GameObject("viewport", typeof(RectTransform)).GetComponent<RectTransform>();
        viewport.SetParent(root.transform, false);
        viewport.sizeDelta = new Vector2(300, 400);
        var content = new GameObject("content", typeof(RectTransform)).GetComponent<RectTransform>();
        content.SetParent(viewport, false);
        // With a top pivot, rows are placed downward with negative y, so row 0's centre is at
        // minus 237/2.
        content.anchorMin = content.anchorMax = content.pivot = new Vector2(0.5f, 1);
        content.sizeDelta = new Vector2(300, 0);
        scroll.viewport = viewport;
        scroll.content = content;
        scroll.horizontal = false;

        var table = root.AddComponent<TableView>();
        table.reusableCells = new[] { new TableViewReusableCell { id = "card", prefab = card } };
        root.AddComponent<TableViewTests>();
        root.SetActive(true);
        return (table, scroll);
    }

    [Fact]
    public void RowsFillTheViewportAndAreReusedWhenScrolled()
    {
        var (table, scroll) = BuildPanel();
        Player.Tick();

        // 150 rows of 237 are 35550. One of them is the 60-high spacer instead of a card, giving
        // 35373.
        Assert.Equal(150 * 237 - 237 + 60, (int)scroll.content.sizeDelta.y);
        var rows = table.VisibleRows;
        Assert.Equal(new[] { 0, 1 }, rows.Select(r => r.index));
        Assert.Equal(-237f / 2, rows[0].rectTransform.anchoredPosition.y);

        // Offset 701 shows 701 to 1101: row 2 at 474 to 711, spacer row 3 at 711 to 771, row 4 at
        // 771 to 1008, and row 5 at 1008 to 1245.
        scroll.content.anchoredPosition = new Vector2(0, 3 * 237 - 10);
        // The change event is raised by hand, so the table updates its visible rows before they
        // are read.
        scroll.onValueChanged.Invoke(Vector2.zero);
        rows = table.VisibleRows;
        Assert.Equal(new[] { 2, 3, 4, 5 }, rows.Select(r => r.index));
        // rows[1] is index 3, the spacer: not a reusable card, and 60 high.
        Assert.False(rows[1].IsReusable);
        Assert.Equal(60, rows[1].rectTransform.sizeDelta.y);

        // Row i past the spacer starts at (i minus 1) times 237 plus 60. Row 100 spans 23523 to
        // 23760, so the view from 23700 to 24100 shows rows 100, 101 and 102.
        scroll.content.anchoredPosition = new Vector2(0, 100 * 237);
        scroll.onValueChanged.Invoke(Vector2.zero);
        Assert.Equal(new[] { 100, 101, 102 }, table.VisibleRows.Select(r => r.index));
        // Scrolling across 100 rows made no more than five card instances, so cards are reused.
        int cards = Object.FindObjectsOfType<TableViewRow>().Count(r => r.IsReusable);
        Assert.True(cards <= 5, cards + " card rows were made for at most 4 on screen");

        // A row far down is centred in the viewport.
        table.ScrollToRowAt(120, animated: false);
        // Row 120 starts at 119 times 237 plus 60, which is 28263. Its centre, 28381.5, minus half
        // the 400 viewport gives an offset of 28181.5.
        Assert.Equal(119 * 237 + 60 + 237 / 2f - 200, scroll.content.anchoredPosition.y);

        // Reloaded in place with fewer rows, those past the new end leave the screen.
        var source = new Rows { table = table, count = 150 };
        // This source has no spacer, so row i starts at i times 237. The view from 28181.5 to
        // 28581.5 then shows rows 118 (27966 to 28203), 119 and 120.
        table.SetDataSource(source);
        Assert.Equal(new[] { 118, 119, 120 }, table.VisibleRows.Select(r => r.index));
        source.count = 119;
        // With 119 rows, only indices 0 to 118 exist, so row 118 alone remains on screen.
        table.ReloadData(clearRows: false);
        Assert.Equal(new[] { 118 }, table.VisibleRows.Select(r => r.index));
    }

    /// <summary>
    /// Every row is a reused card 237 high, with no spacer.
    /// </summary>
    class Rows : ITableViewDataSource
    {
        public TableView table;
        public int count;
        public TableViewRow CreateRow(int index) => table.GetReusableCell("card");
        public int GetRowCount() => count;
        public int GetRowHeight(int index) => 237;
    }
}
