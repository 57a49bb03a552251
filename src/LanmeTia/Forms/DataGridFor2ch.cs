namespace LanmeTia.Forms
{
  /// <summary> 2ch関連検索用にDataGridを拡張したクラス</summary>
  public partial class DataGridFor2ch : global::System.Windows.Forms.DataGrid
  {
    private int lastRowSelected;
    private bool rowSelecting;

    /// <summary> マウスを動かした時</summary>
    /// <param name="e">マウスイベント</param>
    protected override void OnMouseMove(global::System.Windows.Forms.MouseEventArgs e)
    {
      // While a drag that began on a row header is under way, left-button moves are swallowed so
      // the base grid cannot extend or change the selection; other buttons still pass through.
      if (!rowSelecting || e.Button != global::System.Windows.Forms.MouseButtons.Left)
        base.OnMouseMove(e);
    }

    /// <summary> マウスボタンを押した時</summary>
    /// <param name="e">マウスイベント</param>
    protected override void OnMouseDown(global::System.Windows.Forms.MouseEventArgs e)
    {
      rowSelecting = false;
      global::System.Windows.Forms.DataGrid.HitTestInfo hit = this.HitTest(e.X, e.Y);
      if (hit.Type == global::System.Windows.Forms.DataGrid.HitTestType.Cell ||
          hit.Type == global::System.Windows.Forms.DataGrid.HitTestType.RowHeader)
      {
        if (lastRowSelected != -1)
        {
          global::System.Windows.Forms.CurrencyManager manager = (global::System.Windows.Forms.CurrencyManager)this.BindingContext[DataSource];
          // The remembered row may no longer exist if the bound list shrank, so unselecting it
          // would index past the end; the whole selection is cleared instead.
          if (lastRowSelected < manager.Count)
            UnSelect(lastRowSelected);
          else
            ResetSelection();
        }
        if (hit.Type == global::System.Windows.Forms.DataGrid.HitTestType.Cell)
        {
          // A cell click starts a new single-row selection, so no header row is remembered for the
          // next click.
          lastRowSelected = -1;
          base.OnMouseDown(e);
          Select(hit.Row);
        }
        else if (hit.Type == global::System.Windows.Forms.DataGrid.HitTestType.RowHeader)
        {
          if ((global::System.Windows.Forms.Control.ModifierKeys & global::System.Windows.Forms.Keys.Shift) == 0)
            base.OnMouseDown(e);
          else
            CurrentCell = new global::System.Windows.Forms.DataGridCell(hit.Row, hit.Column);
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
    protected override bool ProcessCmdKey(ref global::System.Windows.Forms.Message msg, global::System.Windows.Forms.Keys keyData)
    {
      // Only key-down and key-up messages are filtered; other messages always reach the base
      // class.
      if (msg.Msg == 0x100 || msg.Msg == 0x101)
      {
        global::System.Windows.Forms.Keys keyCode = keyData & global::System.Windows.Forms.Keys.KeyCode;
        // Shift+Up or Down would extend the selection through the grid's own logic, so it is
        // swallowed.
        if ((keyData & global::System.Windows.Forms.Keys.Shift) == global::System.Windows.Forms.Keys.Shift &&
            (keyCode == global::System.Windows.Forms.Keys.Up || keyCode == global::System.Windows.Forms.Keys.Down))
          return true;
        if ((keyData & global::System.Windows.Forms.Keys.Shift) == global::System.Windows.Forms.Keys.Shift &&
              (keyData & global::System.Windows.Forms.Keys.Control) == global::System.Windows.Forms.Keys.Control &&
              (keyCode == global::System.Windows.Forms.Keys.Home || keyCode == global::System.Windows.Forms.Keys.End))
          return true;
        if ((keyData & global::System.Windows.Forms.Keys.Control) == global::System.Windows.Forms.Keys.Control &&
              keyCode == global::System.Windows.Forms.Keys.A)
          return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary> コントロールが追加された時</summary>
    /// <param name="e">イベントデータ</param>
    protected override void OnControlAdded(global::System.Windows.Forms.ControlEventArgs e)
    {
      base.OnControlAdded(e);
      // Only the grid's own scroll bars are kept; any other child, such as a cell edit box, is
      // removed as soon as it is added.
      if (e.Control is global::System.Windows.Forms.VScrollBar ||
          e.Control is global::System.Windows.Forms.HScrollBar)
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
