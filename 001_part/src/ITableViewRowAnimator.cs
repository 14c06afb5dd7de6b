using System;

/// <summary>
/// Animates the rows a TableView presents and hides. Hide calls back when the row may be reused.
/// </summary>
public interface ITableViewRowAnimator
{
    void PrepareForPresent(TableViewRow row);
    void Present(TableViewRow row);
    void Hide(TableViewRow row, Action onComplete);
}
