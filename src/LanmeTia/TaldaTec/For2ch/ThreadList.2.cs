/*
 * Shows a board's thread list in a grid and hands a chosen thread's dat file to a ThumbViewer for
 * download. The constructor builds the grid, downloads the subback page, parses it into ThreadData
 * entries and fills the grid. A double click maps the row's number back to its entry in aryThread.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LanmeTia.Forms;
using lanmetia.taldatec.forms;
using System.IO;

namespace lanmetia.taldatec.for2ch
{
	/// <summary>
	/// スレッドの一覧を表示するウインドウ
	/// </summary>
	public class ThreadList : System.Windows.Forms.Form
	{
		private LanmeTia.Forms.DataGridFor2ch dataGridThreadList;

		private System.ComponentModel.Container components = null;		
		/// <summary>
		/// Holds ThreadData in page order; the grid's "No." column is each entry's index plus one.
		/// </summary>
		private ArrayList aryThread = new ArrayList();
		private DataTable dataTable = null;
		private ThumbViewer thumbViewer = null;
		private string boardUrl = "http://yomi.bbspink.com/ascii2d/";

		// コンストラクタ
		public ThreadList(ThumbViewer view)
		{
			InitializeComponent();

			thumbViewer = view;
			// Must run before insertDataToGrid, which uses dataTable, and that field stays null
			// until initGrid sets it.
			initGrid();

			string url = boardUrl + "subback.html";
	
			getThreadList(url);
			insertDataToGrid();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		private void InitializeComponent()
		{
			this.dataGridThreadList = new LanmeTia.Forms.DataGridFor2ch();
			((System.ComponentModel.ISupportInitialize)(this.dataGridThreadList)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridThreadList
			// 
			this.dataGridThreadList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.dataGridThreadList.CaptionVisible = false;
			this.dataGridThreadList.DataMember = "";
			this.dataGridThreadList.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridThreadList.Location = new System.Drawing.Point(0, 0);
			this.dataGridThreadList.Name = "dataGridThreadList";
			this.dataGridThreadList.Size = new System.Drawing.Size(536, 144);
			this.dataGridThreadList.TabIndex = 0;
			this.dataGridThreadList.DoubleClick += new System.EventHandler(this.dataGridThreadList_DoubleClick);
			// 
			// ThreadList
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(530, 136);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.dataGridThreadList});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "ThreadList";
			this.Text = "ThreadList";
			((System.ComponentModel.ISupportInitialize)(this.dataGridThreadList)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		//グリッドを初期化
		private void initGrid()
		{
			DataSet dataSet = new DataSet("スレッド一覧");
			dataTable = dataSet.Tables.Add("ThreadList");
			dataTable.Columns.Add("No.", Type.GetType("System.String"));
			dataTable.Columns.Add("ID", typeof(Int32));
			dataTable.Columns.Add("Title", Type.GetType("System.String"));
			dataGridThreadList.SetDataBinding(dataSet, dataTable.TableName);
			DataGridTableStyle myTableStyle = new DataGridTableStyle();
			myTableStyle.MappingName = dataTable.TableName;
			this.dataGridThreadList.TableStyles.Add(myTableStyle);
			this.dataGridThreadList.TableStyles["ThreadList"].GetType();
			this.dataGridThreadList.TableStyles["ThreadList"].GridColumnStyles[0].Width=50;
			this.dataGridThreadList.TableStyles["ThreadList"].GridColumnStyles["No."].Width = 30;
			this.dataGridThreadList.TableStyles["ThreadList"].GridColumnStyles["ID"].Width = 0;
			this.dataGridThreadList.TableStyles["ThreadList"].GridColumnStyles["Title"].Width = 400;
			this.dataGridThreadList.TableStyles["ThreadList"].AlternatingBackColor = Color.LightCyan;
			this.dataGridThreadList.TableStyles["ThreadList"].RowHeaderWidth = 10;
			// Hidden mapping keeps the id in each row while the grid leaves it out.
			dataTable.Columns["ID"].ColumnMapping = MappingType.Hidden; // DBグリッドでID列を非表示にする
		}

		/* スレッド一覧のHTMLページからスレッドのリストを取得 */
		private void getThreadList(string subbackUrl)
		{
			aryThread.Clear();

			string document = dataDownload(subbackUrl);

			// Group 1 is the ten-digit id before "/l50". Group 2 is the title, after the first
			// one-to-three-digit number followed by ": ", up to the next "<".
			Regex tdRegexp = new Regex(@"(\d{10})\/l50.+?\d{1,3}: (.+)<", RegexOptions.IgnoreCase);

			MatchCollection tdMatch = tdRegexp.Matches(document);
			for (int i=0; i<tdMatch.Count; i++)
			{
				string id = tdMatch[i].Groups[1].ToString();
				string title = tdMatch[i].Groups[2].ToString();

				// Only ids whose first digit is 1 are kept; for example "1234567890" is added and
				// "0234567890" is dropped.
				if (id.IndexOf("1") == 0)
				{
					ThreadData thread = new ThreadData(id, title);
					aryThread.Add(thread);
				}
			}
		}

		/* グリッドを更新 */
		protected void insertDataToGrid()
		{
			dataTable.Rows.Clear();

			for (int i = 0; i < aryThread.Count; i++)
			{
				ThreadData thread = (ThreadData)aryThread[i];
				// The number is the one-based index padded to four digits, so index 0 becomes
				// "0001"; the double-click handler parses it and subtracts one to find the entry
				// again.
				dataTable.Rows.Add(new object[] {(i+1).ToString("0000"), thread.id, thread.title});
			}
		}

		/* URLからデータを取得 */
		private string dataDownload(string url)
		{
			// Decodes the reply as Shift_JIS, the same as readPage; download errors reach the
			// caller uncaught.
			using (System.Net.WebClient myWebClient = new System.Net.WebClient())
			using (Stream stream = myWebClient.OpenRead(url))
			using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.GetEncoding("Shift_JIS")))
			{
				return sr.ReadToEnd();
			}
		}

		//グリッドのダブルクリック
		private void dataGridThreadList_DoubleClick(object sender, System.EventArgs e)
		{
			//カーソルの位置のセルを調べる
			Point clickPos = dataGridThreadList.PointToClient(Cursor.Position);
			System.Windows.Forms.DataGrid.HitTestInfo hitTest;
			hitTest = dataGridThreadList.HitTest(clickPos);
			// A click past the last thread, on the new-row line, opens nothing.
			if (hitTest.Row==-1 || hitTest.Row >= aryThread.Count)	return;

			// The row's "No." leads to its thread, as a header click may have sorted the grid.
			ThreadData thread = (ThreadData)aryThread[int.Parse((string)dataGridThreadList[hitTest.Row, 0]) - 1];
			string id    =thread.id;
			string title = thread.title;

			// The dat file sits under the board's "dat/" folder and is named after the thread id.
			string datUrl    = boardUrl + "dat/" + id + ".dat";
			string threadUrl = boardUrl.Insert(boardUrl.IndexOf("/", 8) + 1, "test/read.cgi/") + id + "/l50";

			thumbViewer.startDownload(datUrl);
		}
	}

	/// <summary>
	/// スレッド一覧ウインドウ用のスレッドクラス
	/// </summary>
	public class ThreadData
	{
		public string id;
		public string title;

		public ThreadData(string id, string title)
		{
			this.id = id;
			this.title = title;
		}
	}
}
