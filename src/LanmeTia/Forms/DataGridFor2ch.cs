/*
 * Extends DataGrid so that mouse clicks select whole rows, blocks keyboard shortcuts that select
 * many rows, and keeps only scroll bars as child controls. OnMouseDown writes the two state
 * fields, and OnMouseMove reads rowSelecting to decide whether to pass left-button drags to the
 * base grid.
 */
using System.Windows.Forms;

namespace LanmeTia.Forms
{
  /// <summary> 2ch関連検索用にDataGridを拡張したクラス</summary>
  public partial class DataGridFor2ch : DataGrid
  {
    /// <summary>
    /// Row selected by a row-header click, or -1 when none is held; a click on a cell resets it to
    /// -1.
    /// </summary>
    private int lastRowSelected;
    private bool rowSelecting;

    /// <summary> マウスを動かした時</summary>
    /// <param name="e">マウスイベント</param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      // After a header click, left-button drags are not passed to the base grid, so dragging
      // cannot extend the selection.
      if (!rowSelecting || e.Button != MouseButtons.Left)
        base.OnMouseMove(e);
    }

    /// <summary> マウスボタンを押した時</summary>
    /// <param name="e">マウスイベント</param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      rowSelecting = false;
      DataGrid.HitTestInfo hit = this.HitTest(e.X, e.Y);
      if (hit.Type == DataGrid.HitTestType.Cell ||
          hit.Type == DataGrid.HitTestType.RowHeader)
      {
        if (lastRowSelected != -1)
        {
          CurrencyManager manager = (CurrencyManager)this.BindingContext[DataSource];
          // The bound list may have shrunk since the row was stored; for an index at or past Count
          // the whole selection is reset instead.
          if (lastRowSelected < manager.Count)
            UnSelect(lastRowSelected);
          else
            ResetSelection();
        }
        if (hit.Type == DataGrid.HitTestType.Cell)
        {
          lastRowSelected = -1;
          base.OnMouseDown(e);
          Select(hit.Row);
        }
        else if (hit.Type == DataGrid.HitTestType.RowHeader)
        {
          // With Shift held, only the current cell moves, so the base grid's range selection does
          // not run.
          if ((Control.ModifierKeys & Keys.Shift) == 0)
            base.OnMouseDown(e);
          else
            CurrentCell = new DataGridCell(hit.Row, hit.Column);
          Select(hit.Row);
          lastRowSelected = hit.Row;
          rowSelecting = true;
        }
      }
      else
        base.OnMouseDown(e);
    }

    /// <summary> 
    /// コントロールが直接キーメッセージを処理する前に、キーボード メッセージをフィルタ処理します
    /// </summary>
    /// <param name="msg">キーメッセージ</param>
    /// <param name="keyData">キーコード</param>
    /// <returns>キーメッセージを処理した場合は true。処理しなかった場合は false</returns>
    /// <remarks>
    /// SHIFT+上 下矢印キー、CTRL+SHIFT+HOME END キー、CTRL+A
    /// の入力がコントロールに渡さないようにする
    /// </remarks>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Only key-down (0x100) and key-up (0x101) messages are filtered; returning true swallows
      // the key before the grid sees it.
      if (msg.Msg == 0x100 || msg.Msg == 0x101)
      {
        Keys keyCode = keyData & Keys.KeyCode;
        if ((keyData & Keys.Shift) == Keys.Shift &&
            (keyCode == Keys.Up || keyCode == Keys.Down))
          return true;
        if ((keyData & Keys.Shift) == Keys.Shift &&
              (keyData & Keys.Control) == Keys.Control &&
              (keyCode == Keys.Home || keyCode == Keys.End))
          return true;
        if ((keyData & Keys.Control) == Keys.Control &&
              keyCode == Keys.A)
          return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary> コントロールが追加された時</summary>
    /// <param name="e">イベントデータ</param>
    protected override void OnControlAdded(ControlEventArgs e)
    {
      base.OnControlAdded(e);
      // Every added child other than a scroll bar is removed right after the base handler runs.
      if (e.Control is VScrollBar ||
          e.Control is HScrollBar)
        return;
      else
        Controls.Remove(e.Control);
    }

    /// <summary>クラスのインスタンスを初期化する</summary>
    public DataGridFor2ch()
    {
      lastRowSelected = -1;
      rowSelecting = false;
    }
  }
}
