/*
 * Feeds a TableView 150 rows from itself: row 3 is an empty separator 60 high, and every other row
 * is a reused "card" cell 237 high.
 */
using UnityEngine;

public class TableViewTests : MonoBehaviour, ITableViewDataSource
{
    TableView tableView;

    int separatorIndex = 3;

    void Awake()
    {
        tableView = GetComponent<TableView>();
        // The data source must be set before the table asks for rows.
        tableView.SetDataSource(this);
    }

    public TableViewRow CreateRow(int index)
    {
        if(index == separatorIndex)
        {
            return tableView.CreateEmptyRow();
        }

        return tableView.GetReusableCell("card");
    }

    public int GetRowHeight(int index)
    {
        if(index == separatorIndex)
        {
            return 60;
        }

        return 237;
    }

    public int GetRowCount()
    {
        return 150;
    }
}
