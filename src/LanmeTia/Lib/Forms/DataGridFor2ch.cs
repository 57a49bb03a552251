/*
 * A DataGrid that swallows some keyboard shortcuts and makes clicks select whole rows, with the
 * row picked by its header remembered in lastRowSelected. While a header drag is in progress,
 * left-button mouse moves are kept from the base grid. It skips the base grid's entry handling and
 * removes every child control except scrollbars.
 */
using System;
using System.Windows.Forms;

namespace LanmeTia.Lib.Forms
{
	public class DataGridFor2ch : DataGrid
	{
		/// <summary>
		/// Row last selected from its header, or -1 when none.
		/// </summary>
		private int lastRowSelected = -1;
		private bool rowSelecting = false;

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// 0x100 and 0x101 are the Windows key-down and key-up messages, so both halves of each
			// shortcut are swallowed.
			if (msg.Msg == 0x100 || msg.Msg == 0x101)
			{
				Keys key = keyData & Keys.KeyCode;
				// Returning true marks the key as handled, so the base grid never acts on it.
				if ((keyData & Keys.Control) == Keys.Control)
				{
					if (key == Keys.Up || key == Keys.Down)
						return true;
				}
				if ((keyData & Keys.Control) == Keys.Control && (keyData & Keys.Shift) == Keys.Shift)
				{
					if (key == Keys.Home || key == Keys.End)
						return true;
				}
				if ((keyData & Keys.Shift) == Keys.Shift && key == Keys.Space)
					return true;
			}

			return base.ProcessCmdKey (ref msg, keyData);
		}
 

 
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Withholding left-button moves keeps a header drag from extending the selection.
			if (!rowSelecting || (e.Button & MouseButtons.Left) != MouseButtons.Left)
				base.OnMouseMove(e);
		}
 
		protected override void OnMouseDown(MouseEventArgs e)
		{
			rowSelecting = false;
			DataGrid.HitTestInfo hti = this.HitTest(e.X, e.Y);
			if (hti.Type == DataGrid.HitTestType.Cell || hti.Type == DataGrid.HitTestType.RowHeader)
			{
				if (lastRowSelected != -1)
				{
					CurrencyManager cmgr = (CurrencyManager) this.BindingContext[this.DataSource];
					// The list can shrink after the row was remembered: with lastRowSelected 5 and
					// Count 3, all selections are cleared instead.
					if (lastRowSelected < cmgr.Count)
						this.UnSelect(lastRowSelected);
					else
						this.ResetSelection();
				}

				if (hti.Type == DataGrid.HitTestType.Cell)
				{
					lastRowSelected = -1;
					base.OnMouseDown(e);
					this.Select(hti.Row);
				}
				else if (hti.Type == DataGrid.HitTestType.RowHeader)
				{
					// With Shift held, the base handler is bypassed and the current cell is set
					// directly.
					if ((Control.ModifierKeys & Keys.Shift) == 0)
						base.OnMouseDown(e);
					else
						this.CurrentCell = new DataGridCell(hti.Row, hti.Column);

					this.Select(hti.Row);
					lastRowSelected = hti.Row;
					rowSelecting = true;
				}
			}
			else
				base.OnMouseDown(e);
		}

		protected override void OnEnter(EventArgs e)
		{
			// No cell is edited here, so the base grid's editor is not opened on the current cell;
			// on Mono that fails when the read-only list is empty, as with an unreachable board.
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			// Any child other than a scrollbar is removed as soon as it is added.
			if (!(e.Control is VScrollBar) && !(e.Control is HScrollBar))
				Controls.Remove(e.Control);
		}
	}
}
