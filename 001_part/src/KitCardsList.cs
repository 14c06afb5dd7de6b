/*
 * Feeds a table view with kit cards in two sections, category kits first and other kits after,
 * with an empty 80-unit separator row between them when both are non-empty. Each card reuses the
 * "card" row and is filled from the kit found for its index.
 */
using UnityEngine;

public class KitCardsList : TableView, ITableViewDataSource
{
    private bool wantsSeparator;
    private Kit[] categoryKits = new Kit[0];
    private Kit[] otherKits = new Kit[0];

    protected override void Awake()
    {
        base.Awake();
        SetDataSource(this);
    }

    Kit FindKit(int index)
    {
        if (index < categoryKits.Length) {
            return categoryKits[index];
        }

        // With 3 category kits and 5 others, rows 0–2 are category kits, row 3 is the separator,
        // and rows 4–8 map to otherKits[index - 3 - 1].
        if (categoryKits.Length == 0) {
            return otherKits[index];
        } else if (index == categoryKits.Length) {
            // The separator row has no kit; CreateRow handles it before calling here.
            return null;
        } else {
            return otherKits[index - categoryKits.Length - 1];
        }
    }

    public void SetKits(Kit[] kits)
    {
        this.categoryKits = new Kit[0];
        this.otherKits = kits;
        this.wantsSeparator = false;
        ReloadData(clearRows: true);
    }

    public void SetKits(Kit[] categoryKits, Kit[] otherKits)
    {
        this.categoryKits = categoryKits;
        this.otherKits = otherKits;
        // With only one section filled there is no separator, and row indices map straight to that
        // section.
        this.wantsSeparator = (categoryKits.Length > 0 && otherKits.Length > 0);
        ReloadData(clearRows: true);
    }

    public TableViewRow CreateRow(int index)
    {
        if (wantsSeparator && index == categoryKits.Length) {
            return CreateEmptyRow();
        }

        TableViewRow row = GetReusableCell("card");
        KitCard kitCard = row.GetComponent<KitCard>();
        kitCard.kit = FindKit(index);
        kitCard.UpdateContent();
        return row;
    }

    public int GetRowHeight(int index)
    {
        if (wantsSeparator && index == categoryKits.Length) {
            return 80;
        }
        return 237;
    }

    public int GetRowCount()
    {
        int count = categoryKits.Length + otherKits.Length;
        return wantsSeparator ? count + 1 : count;
    }
}
