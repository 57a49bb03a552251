/*
 * A Windows Forms main window that takes a page's image addresses, downloads them on two
 * background threads in batches, and shows each picture as a thumbnail. A download starts when the
 * thumbnail viewer's back colour changes: the handler reads the page address from the viewer,
 * saves the selected pictures and calls startDownload. Both threads share imgCount, the dlBefore
 * and dlAfter markers and the working flag, and pass every picture to the window thread by Invoke.
 * stopThread runs before counters or lists are reset, and Next, N or Page Down continue from the
 * first unfinished address.
 */
using System;
using System.IO;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using LanmeTia.TaldaTec.For2ch;
using LanmeTia.TaldaTec.Images;

namespace LanmeTia.TaldaTec.Forms
{
	public class FormMain : System.Windows.Forms.Form
	{
		private const string APP_NAME = "TaldaTec";
		private const string APP_VERSION = "alpha ver0.104";
		/// <summary>
		/// Size of the dlBefore and dlAfter marker arrays, which are allocated at this fixed length
		/// whatever the number of addresses.
		/// </summary>
		private const int dlNum = 2000;

		private IWebImage wi2ch = new ImagesFrom2ch();
		
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuView;
		private System.Windows.Forms.MenuItem menuEdit;
		private System.Windows.Forms.MenuItem menuTool;
		private System.Windows.Forms.MenuItem menuOption;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuSaveImage;
		private System.Windows.Forms.MenuItem menuThreadList;
		private System.Windows.Forms.PageSetupDialog pageSetupDialog1;
		private ThumbViewer thumbViewer;
		private System.Windows.Forms.MenuItem menuLayoutDefault;
		
		/// <summary>
		/// Per-address markers: dlBefore is set when a thread claims an index, and dlAfter when
		/// that thread has finished with it.
		/// </summary>
		private bool[] dlBefore;
		private bool[] dlAfter;
		private System.Windows.Forms.MenuItem menuItemOrgView;
		private Button buttonShowNext;

		private System.Threading.Thread workerThread = null;
		private System.Threading.Thread workerThread2 = null;
		private bool working = false;
		private bool bThreadListOpen = false;
		private int totalImgNum = 0;
		private int lastDownImgIndex = 0;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// showImgCountOneDisp starts at 1 and rises by one per thumbnail added in the current
        /// batch, and showImgNum caps the batch.
        /// </summary>
        private int showImgCount = 0;
        private int showImgCountOneDisp = 1;
		private int showImgNum = 30;
		private string htmlUrl = "";
		private string[] arrayUrlList = null;

		private OptionForm optionForm = null;
		ThreadList threadList = null;

		private int imgCount = 0;

		public FormMain()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			thumbViewer.Parent = this;
			this.Text = APP_NAME + " (" + APP_VERSION + ")";

			optionForm = new OptionForm(this);
			initApp();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuSaveImage = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuEdit = new System.Windows.Forms.MenuItem();
			this.menuView = new System.Windows.Forms.MenuItem();
			this.menuThreadList = new System.Windows.Forms.MenuItem();
			this.menuLayoutDefault = new System.Windows.Forms.MenuItem();
			this.menuItemOrgView = new System.Windows.Forms.MenuItem();
			this.menuTool = new System.Windows.Forms.MenuItem();
			this.menuOption = new System.Windows.Forms.MenuItem();
			this.pageSetupDialog1 = new System.Windows.Forms.PageSetupDialog();
			this.thumbViewer = new ThumbViewer();
			this.buttonShowNext = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuFile,
																					  this.menuEdit,
																					  this.menuView,
																					  this.menuTool});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuSaveImage,
																					 this.menuItem2,
																					 this.menuExit});
			this.menuFile.Text = "ファイル(&F)";
			// 
			// menuSaveImage
			// 
			this.menuSaveImage.Index = 0;
			this.menuSaveImage.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuSaveImage.Text = "選択中画像の保存(&S)\tCtrl+S";
			this.menuSaveImage.Click += new System.EventHandler(this.menuSaveImage_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 2;
			this.menuExit.Text = "終了(&X)";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuEdit
			// 
			this.menuEdit.Index = 1;
			this.menuEdit.Text = "編集(&E)";
			// 
			// menuView
			// 
			this.menuView.Index = 2;
			this.menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuThreadList,
																					 this.menuLayoutDefault,
																					 this.menuItemOrgView});
			this.menuView.Text = "表示(&V)";
			this.menuView.Popup += new System.EventHandler(this.menuView_Popup);
			// 
			// menuThreadList
			// 
			this.menuThreadList.Index = 0;
			this.menuThreadList.Text = "スレッドリスト(&L)...";
			this.menuThreadList.Click += new System.EventHandler(this.menuThreadList_Click);
			// 
			// menuLayoutDefault
			// 
			this.menuLayoutDefault.Index = 1;
			this.menuLayoutDefault.Text = "配置をデフォルトに戻す(&D)";
			this.menuLayoutDefault.Click += new System.EventHandler(this.menuLayoutDefault_Click);
			// 
			// menuItemOrgView
			// 
			this.menuItemOrgView.Index = 2;
			this.menuItemOrgView.Text = "オリジナルビューア(&O)";
			// 
			// menuTool
			// 
			this.menuTool.Index = 3;
			this.menuTool.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuOption});
			this.menuTool.Text = "ツール(&T)";
			// 
			// menuOption
			// 
			this.menuOption.Index = 0;
			this.menuOption.Text = "オプション(&O)...";
			this.menuOption.Click += new System.EventHandler(this.menuOption_Click);
			// 
			// thumbViewer
			// 
			this.thumbViewer.AutoScroll = true;
			this.thumbViewer.AutoScrollMinSize = new System.Drawing.Size(0, 50);
			this.thumbViewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.thumbViewer.Location = new System.Drawing.Point(0, 0);
			this.thumbViewer.Name = "thumbViewer";
			this.thumbViewer.Size = new System.Drawing.Size(376, 233);
			this.thumbViewer.TabIndex = 6;
			this.thumbViewer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.thumbViewer_KeyDown);
			// 
			// buttonShowNext
			// 
			this.buttonShowNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonShowNext.Location = new System.Drawing.Point(304, 179);
			this.buttonShowNext.Name = "buttonShowNext";
			this.buttonShowNext.Size = new System.Drawing.Size(64, 24);
			this.buttonShowNext.TabIndex = 7;
			this.buttonShowNext.Text = "Next";
			this.buttonShowNext.Visible = false;
			this.buttonShowNext.Click += new System.EventHandler(this.buttonShowNext_Click);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(376, 233);
			this.Controls.Add(this.buttonShowNext);
			this.Controls.Add(this.thumbViewer);
			this.Menu = this.mainMenu1;
			this.Name = "FormMain";
			this.Text = "TaldaTec";
			this.SizeChanged += new System.EventHandler(this.FormMain_SizeChanged);
			this.BackColorChanged += new System.EventHandler(this.FormMain_BackColorChanged);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			System.Windows.Forms.Application.Run(new FormMain());
		}

		/// <summary>
		/// The thumbnail size is applied only when the settings file loads. Otherwise a new
		/// settings file is created and the viewer keeps its own size.
		/// </summary>
		private void initApp()
		{
			optionForm.setSettingFileName("TaldaTec.settings");
			if(optionForm.loadSetting())
			{
				thumbViewer.setThumbSize(optionForm.getThumbSize());
				optionForm.setPropsToDialog();
			}
			else
			{
				optionForm.createSettingFile();
			}
		}

		/// <summary>
		/// Runs on each worker thread and loops claim, download, add and mark-finished until
		/// working is cleared, every address is done or the batch is full. A failed download (null
		/// image) still marks its index finished, so the counters move past it.
		/// </summary>
		private void down()
		{
			do{
				if(!working || imgCount >= totalImgNum)
				{
					break;
				}

				// Locking on the type is shared by both threads. Setting dlBefore claims the first
				// index from imgCount that no thread has taken, so each address goes to one thread.
				int index;
				lock(typeof(FormMain))
				{
					index = imgCount;
					while(index < totalImgNum && dlBefore[index])
					{
						index++;
					}
					if(index >= totalImgNum)
					{
						break;
					}
					dlBefore[index] = true;
				}

				string url = arrayUrlList[index];
				Image image = LanmeTia.Lib.Net.WebDownload.downloadImage(url);
				if(image != null)
				{
					WebImage webImage = new WebImage(url);
					webImage.image = image;
					addToThumbViewer(webImage);
					showImgCount++;
				}
				
				// dlAfter marks the index as finished. imgCount moves over the finished indexes in
				// order, so it counts the addresses done and Next goes on from the first one not done.
				lock(typeof(FormMain))
				{
					dlAfter[index] = true;
					while(imgCount < totalImgNum && dlAfter[imgCount])
					{
						imgCount++;
					}
					// The status bar, like the thumbnails, is changed on the window's thread.
					this.Invoke(new MethodInvoker(delegate { thumbViewer.setStatusBarDownCount(imgCount, totalImgNum); }));
				}
			
				// Checked after each address. Because showImgCountOneDisp starts at 1, with
				// showImgNum 30 it reaches 30 after the 29th thumbnail, and a thread stops there.
				if(showImgNum <= showImgCountOneDisp) //30 <= 30
				{
					break;
				}
			}while(working);

			working = false; //このままこのスレッドを終了して
			// The display count is set to 1 of 1 only when every address of the list has finished.
			if(imgCount >= totalImgNum)
			{
				this.Invoke(new MethodInvoker(delegate { thumbViewer.setStatusBarDispCount(1, 1); }));
			}
		}

		private delegate void addToThumbViewerDelegate(WebImage webImage);
		/// <summary>
		/// Invoke is synchronous, so the worker waits until the thumbnail is added. The batch
		/// counter is therefore changed only on the window thread.
		/// </summary>
		private void addToThumbViewer(WebImage webImage)
		{
			if(this.InvokeRequired)
			{
				addToThumbViewerDelegate dlgt = new addToThumbViewerDelegate(addToThumbViewer);
				this.Invoke(dlgt, new Object[] {webImage});
				return;
			}

			thumbViewer.Add(webImage);
			thumbViewer.setStatusBarDispCount(showImgCountOneDisp++, showImgNum);
		}

		private delegate void stopThreadDelegate();
		private void stopThread()
		{
			if(this.InvokeRequired)
			{
				stopThreadDelegate dlgt = new stopThreadDelegate(stopThread);
				this.Invoke(dlgt);
			}
			else
			{
				// Each download thread ends after the picture it has in hand. The window's messages
				// are pumped meanwhile, as the threads hand their pictures over by Invoke.
				working = false;
				while((workerThread != null && !workerThread.Join(10)) || (workerThread2 != null && !workerThread2.Join(10)))
				{
					Application.DoEvents();
				}
			}
		}

		/// <summary>
		/// Writes every picture that getSaveImages returns into a date-named folder under the root
		/// path, then reports the count in the status bar. It returns at once when nothing is
		/// selected.
		/// </summary>
		public void saveImages()
		{	
			WebImage[] saveImages = thumbViewer.getSaveImages();
			//保存する画像がない
			if(saveImages.Length <= 0)
			{
				return;
			}

			DateTime dt = System.DateTime.Now;

			string sDir = "";
			// Unit 0 names the folder by year, two-digit month and day, and any other value by
			// year and month only. For example, month 3 is written as 03.
			if(optionForm.getSaveDirUnit() == 0)
			{
				//日単位
				sDir = String.Format("{0}{1,0:D2}{2,0:D2}", dt.Year, dt.Month, dt.Day);
			}
			else
			{
				//月単位
				sDir = String.Format("{0}{1,0:D2}", dt.Year, dt.Month);
			}

			string sRootPath = optionForm.getRootPath();
			// An empty root path falls back to a folder named img, relative to the current
			// directory.
			if(sRootPath == "")
			{
				sRootPath = "img";
				if(!Directory.Exists(sRootPath))
				{
					Directory.CreateDirectory(sRootPath);
				}
			}

			string sPath = System.IO.Path.Combine(sRootPath, sDir);
			//保存ディレクトリがない
			if(!Directory.Exists(sPath))
			{
				Directory.CreateDirectory(sPath);
			}

			int saveCount = 0;
			foreach(WebImage wi in saveImages)
			{
				// The name is taken from the address's last segment, and any question mark is
				// removed, so a name ending in a.jpg?1 becomes a.jpg1. Every picture is written as
				// JPEG whatever its extension.
				string fileName = System.IO.Path.GetFileName(wi.imageUrl);
				//ファイル名が不正の場合がある
				if(fileName.LastIndexOf("?") >= 0)
				{
					fileName = fileName.Replace("?", "");
				}
				string savePath = System.IO.Path.Combine(sPath, fileName);
                wi.image.Save(savePath, System.Drawing.Imaging.ImageFormat.Jpeg);

				saveCount++;
			}
			string message = String.Format("Save {0} image(s) to {1}", saveCount, sPath);
			thumbViewer.setStatusBarInfo(message);
		}

		/// <summary>
		/// Must run on the window thread, because it clears the viewer and sets the Next button.
		/// imgCount is not reset here, so the threads begin scanning at the first unfinished
		/// address. The fresh marker arrays let indexes that were claimed but not finished be
		/// downloaded again.
		/// </summary>
		public void startDownload()
		{
			working = true;
			thumbViewer.clearAllImages();

			arrayUrlList = wi2ch.getImageUrlList(htmlUrl);
			totalImgNum = arrayUrlList.Length;

			// Next is shown only if a full batch still fits. For example, with imgCount 0 and
			// showImgNum 30, a list of 25 hides it and a list of 40 shows it.
			if(imgCount + showImgNum > totalImgNum)
			{
				buttonShowNext.Visible = false;
			}
			else
			{
				buttonShowNext.Visible = true;
			}

			dlBefore = new bool[dlNum];
			dlAfter = new bool[dlNum];
			
			//ダウンロードスレッド１
			workerThread = new Thread(new ThreadStart(down));
			workerThread.Name = "thread1";
			// Background threads do not keep the process alive once the window is gone.
			workerThread.IsBackground = true; //これでウインドウを消したら
			workerThread.Start();

			//ダウンロードスレッド２
			workerThread2 = new Thread(new ThreadStart(down));
			workerThread2.Name = "thread2";
			workerThread2.IsBackground = true; //これでウインドウを消したら
			workerThread2.Start();
		}

		/// <summary>
		/// Returns true only when a new list window was created and shown. If one is already open,
		/// nothing changes.
		/// </summary>
		protected bool openThreadList()
		{
			if(threadList == null || threadList.IsDisposed)
			{
				threadList = new ThreadList(thumbViewer);
				threadList.Show();
				return true;
			}

			return false;
		}

		/// <summary>
		/// The main window fills the primary screen's working area except for a 300-pixel strip on
		/// the right, where the thread list is placed. For example, with a width of 1920 the main
		/// window is 1620 wide and the list starts at left 1620.
		/// </summary>
		protected void setLayoutDefault()
		{
			int sw = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
			int sh = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;

			int w = 300;

			this.Top = 0;
			this.Left = 0;
			this.Width = (sw - w);
			this.Height = sh;

			openThreadList();
			threadList.Top = 0;
			threadList.Left = this.Width;
			threadList.Width = w;
			threadList.Height = sh;
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			working = false;
			Application.Exit();
		}

		private void menuSaveImage_Click(object sender, System.EventArgs e)
		{
			saveImages();
		}

		private void menuOption_Click(object sender, System.EventArgs e)
		{
			optionForm.ShowDialog(this);
		}

		/// <summary>
		/// The original-viewer submenu is rebuilt on every opening, with one item per address that
		/// the viewer reports.
		/// </summary>
		private void menuView_Popup(object sender, System.EventArgs e)
		{
			if(threadList == null || threadList.IsDisposed)
			{
				menuThreadList.Enabled = true;
				menuThreadList.Checked = false;
			}
			else
			{
				menuThreadList.Enabled = false;
				menuThreadList.Checked = true;
			}

			string[] urls = thumbViewer.getOriginalViewerUrls();

			menuItemOrgView.MenuItems.Clear();
			if(urls != null)
			{
				MenuItem[] menus = new MenuItem[urls.Length];
				for(int i = 0; i < urls.Length; i++)
				{
					menus[i] = new MenuItem(urls[i], new EventHandler(this.menuImageUrls_Click));
				}
				menuItemOrgView.MenuItems.AddRange(menus);
			}
		}

		private void menuLayoutDefault_Click(object sender, System.EventArgs e)
		{
			setLayoutDefault();
		}

		private void menuThreadList_Click(object sender, System.EventArgs e)
		{
			openThreadList();
		}

		/// <summary>
		/// The clicked item is found by reference among the submenu items, and its text (an
		/// address) is passed to the viewer.
		/// </summary>
		private void menuImageUrls_Click(object sender, System.EventArgs e)
		{
			if(menuItemOrgView.MenuItems == null || menuItemOrgView.MenuItems.Count == 0)
			{
				return;
			}

			for(int i = 0; i < menuItemOrgView.MenuItems.Count; i++)
			{
				if(sender.Equals(menuItemOrgView.MenuItems[i]))
				{
					thumbViewer.setFocusToOriginalViewer(menuItemOrgView.MenuItems[i].Text);
					return;
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			setLayoutDefault();
		}

		/// <summary>
		/// Pictures still selected are saved before the download threads are stopped.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			saveImages();
			
			stopThread();
			thumbViewer.setStatusBarInfo("終了します");
			
			base.OnClosed (e);
		}

		/// <summary>
		/// The back colour change acts as the start signal for a new page. The selected pictures
		/// are saved before the viewer is cleared, so they are written before the list is emptied.
		/// </summary>
		private void FormMain_BackColorChanged(object sender, System.EventArgs e)
		{
			// A download still under way ends first, before the counters and the list are reset.
			stopThread();
			htmlUrl = thumbViewer.getHtmlUrl();
			imgCount = 0;
			lastDownImgIndex = 0;

            //変更前の表示数リセット
			showImgCount = 0;

			// lastDownImgIndex was just set to 0, so this branch always sets it to showImgNum.
			if(lastDownImgIndex == 0)
			{
		        lastDownImgIndex = showImgNum;
			}
			else
			{
                lastDownImgIndex = showImgCount + showImgCountOneDisp;
				
			}
            //変更後の表示数リセット
			showImgCountOneDisp = 1;

			//画像保存
			saveImages();

			//画像リストリセット
			thumbViewer.clearAllImages();

			thumbViewer.setShowImgIndex(1);

			this.Focus();
			startDownload();
		}

		public void setThreadListOpen(bool b)
		{
			bThreadListOpen = b;
		}

		public ThumbViewer getThumbViewerControlInstance()
		{
			return thumbViewer;
		}

		/// <summary>
		/// Escape stops the threads. N and Page Down act like the Next button, and do nothing while
		/// it is hidden.
		/// </summary>
		private void thumbViewer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Escape)//ESC
			{
				stopThread();
				working = false;
				return;
			}

			if(e.KeyCode == Keys.N || e.KeyCode == Keys.PageDown)
			{
				nextDownload();
			}
		}

		/// <summary>
		/// Only minimising and restoring are copied to the thread list; maximising is not.
		/// </summary>
		private void FormMain_SizeChanged(object sender, System.EventArgs e)
		{
			if(threadList == null)
			{
				return;
			}

			if(this.WindowState == FormWindowState.Minimized)
			{
				threadList.WindowState = FormWindowState.Minimized;
			}
			else if(this.WindowState == FormWindowState.Normal)
			{
				threadList.WindowState = FormWindowState.Normal;
			}
		}
		
		private void buttonShowNext_Click(object sender, System.EventArgs e)
		{
			nextDownload();
		}

		/// <summary>
		/// Acts only while the Next button is visible. It saves the selected pictures and starts
		/// the next batch, which clears the viewer.
		/// </summary>
		private void nextDownload()
		{
			if(buttonShowNext.Visible)
			{
				// A batch still downloading ends first; Next goes on after its last picture.
				stopThread();

				//途中保存する
				saveImages();

				// For example, with showImgCount 29 and showImgCountOneDisp 30, this gives 58.
				lastDownImgIndex = showImgCount + showImgCountOneDisp - 1;

				//変更後の表示数リセット
				showImgCountOneDisp = 1;

				//ダウンロード再開
				startDownload();
			}
		}
	}
}
