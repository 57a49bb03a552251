using System.Windows.Forms;

namespace LanmeTia.TaldaTec.Forms
{
	/// <summary>
	/// Windows.Forms.Control オブジェクトのラッパクラスです。
	/// ラップしたオブジェクトは StatusBarPanel 上に表示されます。
	/// </summary>
	/// <remarks>
	/// コンストラクタで指定した Control の表示位置と大きさは、
	/// ControlStatusBarPanel の表示位置と大きさで上書きされます。
	/// </remarks>
	public class ControlStatusBarPanel : StatusBarPanel
	{
		/// <summary>
		/// StatuBarPanel にラップされた Windows.Forms.Control オブジェクトです。
		/// </summary>
		public Control Control
		{
			get
			{
				return _control;
			}
		}

		/// <summary>
		/// StatuBarPanel にラップされた Windows.Forms.Control オブジェクト
		/// </summary>
		private Control _control = null;
		/// <summary>
		///【機能】
		///	コンストラクタ
		///【パラメータ】
		///	Control StatusBarPanel内を制御するコントロール
		///	StatusBar StatusBarPanelの呼び出し先
		///【戻り値】
		///	なし
		/// </summary>
		public ControlStatusBarPanel(
			Control ctr,
			StatusBar sb)
		{
			// OwnerDraw is needed for the status bar to raise DrawItem for this panel, and
			// DrawItem is what positions the wrapped control.
			base.Style = StatusBarPanelStyle.OwnerDraw;
			base.BorderStyle = StatusBarPanelBorderStyle.None;
			this._control = ctr;

			// Every panel hooks the shared DrawItem event, so the handler compares the panel to
			// ignore draws meant for other panels.
			sb.Controls.Add(ctr);
			sb.DrawItem += new StatusBarDrawItemEventHandler(sb_DrawItem);
		}

		/// <summary>
		/// StatusBarPanel上でのサイズ調整
		/// </summary>
		private void sb_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent)
		{
			// The control's bounds are reset to the panel's bounds on each draw, overriding any
			// position or size the caller gave it.
			if (sbdevent.Panel == this)
				_control.Bounds = sbdevent.Bounds;
		}
	}
}
