/*
 * Shows a board's threads in a read-only grid and hands a chosen one to a ThumbViewer. The
 * constructor builds the grid, downloads the board's subback.html, parses thread numbers and
 * titles into ThreadData objects in aryThread, then fills the table from that list.
 * Double-clicking a row reads its 1-based No. back to index aryThread. It then marks that thread
 * downloaded and asks the viewer to close open originals and download the thread's dat file.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Text.RegularExpressions;
using LanmeTia.Lib.Net;
using LanmeTia.Lib.Forms;
using LanmeTia.TaldaTec.Forms;


namespace LanmeTia.TaldaTec.For2ch
{
	/// <summary>
	/// スレッド一覧のクラス
	/// </summary>
	public class ThreadList : System.Windows.Forms.Form
	{
		// 宣言
		private LanmeTia.Lib.Forms.DataGridFor2ch dataGridThreadList;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Row i of dataTable is built from element i here, and the double-click handler relies on
		/// that pairing.
		/// </summary>
		private ArrayList aryThread = new ArrayList();//ThreadDataクラスを格納するリスト

		private DataTable dataTable = null;
		private ThumbViewer thumbViewer = null;
		private string boardUrl = "http://yomi.bbspink.com/ascii2d/";//URLの定義

		/// <summary>
		/// スレッド一覧のコンストラクタ
		/// </summary>
		/// <param name="view"></param>
		public ThreadList(ThumbViewer view)
		{
			InitializeComponent();//コンポーネントの初期化とデザインの処理

			thumbViewer = view;

			// initGrid must run before insertDataToGrid, because it creates the dataTable that the
			// insert writes into.
			initGrid();

			string subbackUrl = boardUrl + "subback.html";
			aryThread = getThreadList(subbackUrl);
			insertDataToGrid();

			return;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.dataGridThreadList = new LanmeTia.Lib.Forms.DataGridFor2ch();
			((System.ComponentModel.ISupportInitialize)(this.dataGridThreadList)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridThreadList
			// 
			this.dataGridThreadList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.dataGridThreadList.CaptionVisible = false;
			this.dataGridThreadList.DataMember = "";
			this.dataGridThreadList.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridThreadList.Location = new System.Drawing.Point(0, 0);
			this.dataGridThreadList.Name = "dataGridThreadList";
			this.dataGridThreadList.ReadOnly = true;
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
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ThreadList";
			this.Text = "ThreadList";
			((System.ComponentModel.ISupportInitialize)(this.dataGridThreadList)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region 初期化を行う処理と、スレッド一覧の情報をクラスに格納する処理

		/// <summary>
		/// グリッドの初期化を行う処理
		/// </summary>
		private void initGrid()
		{
			DataSet dataSet = new DataSet("スレッド一覧");//tableをセットするための入れ物
			dataTable = dataSet.Tables.Add("ThreadList");//テーブルを追加

			//項目を追加
			dataTable.Columns.Add("No.", System.Type.GetType("System.String"));
			// ThreadData.id is a string, so it is converted to int when a row is added. Ids kept
			// by getThreadList start with 1 and have ten digits, which keeps them below
			// int.MaxValue.
			dataTable.Columns.Add("ID", typeof(int));
			dataTable.Columns.Add("Title", System.Type.GetType("System.String"));

			//DataGridのデータソースにdataを、DataMemberにテーブル名を設定
			dataGridThreadList.SetDataBinding(dataSet, dataTable.TableName);

			//列の幅を設定
			DataGridTableStyle dataGridTableStyle = new DataGridTableStyle();
			dataGridTableStyle.MappingName = dataTable.TableName;
			dataGridThreadList.TableStyles.Add(dataGridTableStyle);
			dataGridThreadList.TableStyles["ThreadList"].GetType();
			dataGridThreadList.TableStyles["ThreadList"].GridColumnStyles[0].Width = 50; //インデックス番号列の幅
			dataGridThreadList.TableStyles["ThreadList"].GridColumnStyles["No."].Width = 30; //1列目の列名「No.」の幅
			// A width of 0 keeps the ID column out of view while its value stays in the table.
			dataGridThreadList.TableStyles["ThreadList"].GridColumnStyles["ID"].Width = 0;   //2列目の列名「ID」の幅
			dataGridThreadList.TableStyles["ThreadList"].GridColumnStyles["Title"].Width = 400; //3列目の列名「Title」の幅
			dataGridThreadList.TableStyles["ThreadList"].AlternatingBackColor = Color.LightCyan; //背景色
			dataGridThreadList.TableStyles["ThreadList"].RowHeaderWidth = 10;

			//IDを非表示
			this.dataTable.Columns["ID"].ColumnMapping= System.Data.MappingType.Hidden;
			return;
		}

		/// <summary>
		/// Subbackからスレッド一覧を取得し、任意のクラスにセットして返す処理
		/// </summary>
		/// <param name="subbackUrl"></param>
		/// <returns></returns>
		public ArrayList getThreadList(string subbackUrl)
		{
			ArrayList threadList = new ArrayList();

			//ダウンロード
			string strHtml = WebDownload.downloadHtml(subbackUrl);

			//スレッドのスレッド番号とスレッド名を抽出する正規表現
			Regex reLink = new Regex(@"(\d{10})\/l50.+?\d{1,3}: (.+)<",
				RegexOptions.IgnoreCase);

			//マッチの取得
			MatchCollection mcLink = reLink.Matches(strHtml);

			//カウント
			for(int m=0;m < mcLink.Count;m++)
			{
				// For text like 1088888888/l50">12: Some title<, group 1 is 1088888888 and group 2
				// is "Some title". The title part is greedy, so it runs to the last "<" on that
				// line.
				string strId = mcLink[m].Groups[1].ToString();		//スレッド番号を取得
				string strTitle = mcLink[m].Groups[2].ToString();	//スレッド名を取得

				//dat落ちの項目が含まれるかどうかのチェック
				if(strId.IndexOf("1") == 0)
				{
					//任意のクラスにセットして
					ThreadData threadData = new ThreadData(strId,strTitle);

					//ArrayListにセットする
					threadList.Add(threadData);
				}
			}

			// Only ids whose first character is 1 are kept, so the list can be shorter than the
			// match count. A page with no matches yields an empty list.
			return threadList;
		}

		/// <summary>
		/// DataGridにListの情報ぶち込んでしまえ
		/// </summary>
		protected void insertDataToGrid()
		{
			// Clearing first means refilling from aryThread never leaves duplicate rows.
			dataTable.Rows.Clear();
			for(int i=0; i < aryThread.Count; i++)
			{
				ThreadData threadData = ((ThreadData)aryThread[i]);	//ArrayListの情報を取得
				// No. is the list position plus one, padded to four digits: index 0 becomes
				// "0001".
				dataTable.Rows.Add(new object[]
									   {	(i+1).ToString("0000"),
											 threadData.id,
											 threadData.title
										});
			}

			return;
		}

		/// <summary>
		/// グリッドをダブルクリックして、選択された項目に該当する任意のクラスからURLを作りだしたり、ヘッダーを抜き出したりする処理
		/// </summary>
		private void dataGridThreadList_DoubleClick(object sender, EventArgs e)
		{
			Point pt = dataGridThreadList.PointToClient(System.Windows.Forms.Cursor.Position);
			DataGrid.HitTestInfo hitTestInfo = dataGridThreadList.HitTest(pt);   // インスタンスのHitTestメソッドを使用して、マウスがどこに乗っているかを調べます
			// Row is -1 when the double-click lands outside any data row, for example on a header.
			if(hitTestInfo.Row == -1)
			{
				return;
			}

			BindingManagerBase bmGrid = dataGridThreadList.BindingContext[
				dataGridThreadList.DataSource, dataGridThreadList.DataMember];

			// The binding manager's current row is taken as the clicked one; the hit test only
			// decides whether any row was hit at all.
			DataRow dr = ((DataRowView)bmGrid.Current).Row;
			// "0012" parses to 12, which selects aryThread[11]. Because No. is stored in the row
			// itself, the lookup follows the row even if the view shows rows in another order.
			int intNumber = int.Parse((string)dr.ItemArray.GetValue(0) );//選択した項目の列番号

			if(intNumber < 1)
			{
				return;
			}

			//任意のクラスを格納したArrayListのうち、クリックされた列にあるクラスを取り出して
			ThreadData threadData=((ThreadData)aryThread[intNumber -1]);
			string strId = threadData.id;
			string strTitle = threadData.title;

			//ダットリンク「http://yomi.bbspink.com/ascii2d/dat/１０８８８８.dat」を作り出す
			string datUrl = boardUrl + "dat/" + strId + ".dat";

			//スレッドの持ち主のURL「http://yomi.bbspink.com/test/read.cgi/ascii2d」を作り出す
			string threadHolderUrl =
				boardUrl.Insert(boardUrl.IndexOf("/",8) +1,"test/read.cgi/") + strId + "/l50";

			//ダウンロードの判定用のフラグを真に
			threadData.bDownloaded = true;

			// Open original viewers are closed before the new download starts. The dat URL is the
			// board URL followed by dat/, the id and .dat, and the thread title is passed along
			// with it.
			thumbViewer.closeAllOriginalViewer();
			thumbViewer.startDownload(datUrl,strTitle);


		}

		#endregion
	}
}
