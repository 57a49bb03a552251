/*
 * Main window of a WinForms program that fetches the pictures listed for a page URL, shows them as
 * thumbnails and saves the chosen ones to disk. A change of the form's background colour starts a
 * run: any running download is stopped, the page URL is taken from the thumbnail viewer, and a
 * background thread runs down(). That thread gets the URL list from wi2ch, fetches each picture
 * with downloadImage and hands it to the UI thread through addToThumbViewer. The flag working is
 * shared by both threads and tells the worker to go on or stop. saveImages needs appSettings,
 * which OnLoad fills.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Threading;
using lanmetia.taldatec.for2ch;
using lanmetia.taldatec.settings;
using lanmetia.taldatec.webimagelib;

namespace lanmetia.taldatec.forms
{
	public class FormMain : System.Windows.Forms.Form
	{
		private const string appName = "TaldaTec";
		private const string version = "alpha ver0.101";

		private MainMenu mainMenu1;
		private MenuItem menuExit;
		private StatusBar statusBar;
		private MenuItem menuFile;
		private MenuItem menuView;
		private MenuItem menuEdit;
		private MenuItem menuTool;
		private MenuItem menuOption;
		private MenuItem menuItem2;
		private MenuItem menuSaveImage;
		private MenuItem menuThreadList;
		private PageSetupDialog pageSetupDialog1;
		private ThumbViewer thumbViewer;
		private MenuItem menuLayoutDefault;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Supplies the list of picture URLs found on the page at htmlUrl.
		/// </summary>
		private IWebImage wi2ch = new ImagesFrom2ch();
		private Thread workerThread = null;
		private bool working = false;
		private bool bThreadListOpen = false;
		//カウンタ
		int imgCount = 0;
		/// <summary>
		/// Length of the current URL list; shown as the denominator in the status bar.
		/// </summary>
		int totalImgNum = 0;

		//htmlURL
		string htmlUrl="";

		//アプリケーション設定
		ApplicationSetting appSettings = null;
		//オプション設定
		OptionForm optionForm = null;

		//スレッドリスト
		ThreadList threadList = null;

		public FormMain()
		{
			//
			// 設計サポートに必要です。
			//
			InitializeComponent();

			//サムネイルコントロールの親コントロールをフォーム自体とする
			thumbViewer.Parent = this;
			//フレームタイトル
			this.Text=appName + " (" + version + ")";
			//オプションメニュー定義
			optionForm = new OptionForm();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuSaveImage = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuEdit = new System.Windows.Forms.MenuItem();
			this.menuView = new System.Windows.Forms.MenuItem();
			this.menuThreadList = new System.Windows.Forms.MenuItem();
			this.menuTool = new System.Windows.Forms.MenuItem();
			this.menuOption = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.pageSetupDialog1 = new System.Windows.Forms.PageSetupDialog();
			this.thumbViewer = new ThumbViewer();
			this.menuLayoutDefault = new System.Windows.Forms.MenuItem();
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
			this.menuSaveImage.Text = "選択中画像の保存(&S)";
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
																					 this.menuLayoutDefault});
			this.menuView.Text = "表示(&V)";
			this.menuView.Popup += new System.EventHandler(this.menuView_Popup);
			// 
			// menuThreadList
			// 
			this.menuThreadList.Index = 0;
			this.menuThreadList.Text = "スレッドリスト(&L)...";
			this.menuThreadList.Click += new System.EventHandler(this.menuThreadList_Click);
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
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 264);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(376, 22);
			this.statusBar.TabIndex = 5;
			// 
			// thumbViewer
			// 
			this.thumbViewer.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.thumbViewer.Location = new System.Drawing.Point(0, 0);
			this.thumbViewer.Name = "thumbViewer";
			this.thumbViewer.Size = new System.Drawing.Size(376, 264);
			this.thumbViewer.TabIndex = 6;
			// 
			// menuLayoutDefault
			// 
			this.menuLayoutDefault.Index = 1;
			this.menuLayoutDefault.Text = "配置をデフォルトに戻す(&D)";
			this.menuLayoutDefault.Click += new System.EventHandler(this.menuLayoutDefault_Click);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(376, 286);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.thumbViewer,
																		  this.statusBar});
			this.Menu = this.mainMenu1;
			this.Name = "FormMain";
			this.Text = appName;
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
			Application.Run(new FormMain());
		}

		/// <summary>
		/// URL から画像ファイルをダウンロードする
		/// </summary>
		public Image downloadImage(string url)
		{
			Image img = null;			

			WebClient wc=null;
			Stream st = null;
			try
			{				
				wc = new WebClient();	
				st = wc.OpenRead(url);					
				// Any failure to open or decode returns null, and the caller skips that URL.
				// A copy, as an Image read from a stream needs that stream open for its whole life.
				using(Image read = Image.FromStream(st)) img = new Bitmap(read);
							
			}
			catch{}
			finally
			{
				if(st != null) st.Close();
				if(wc != null) wc.Dispose();
			}
			return img;
		}

		/// <summary>
		/// 画像ダウンロードスレッド
		/// </summary>
		private void down()
		{
			int addCount = 0;
			// With no page URL, no thread work is done and the run ends at once.
			if(htmlUrl == ""){
				working = false;
			}else{
				// The list is fetched and walked once; then the thread ends.
				string[] urlList = wi2ch.getImageUrlList(htmlUrl);							
				totalImgNum = urlList.Length;	
			
				foreach(string url in urlList){		
					// Stops once as many images have been tried as the list holds, or when working
					// is cleared.
					if(!working || addCount >= totalImgNum){ break;}					
					// A further cap: addCount reaches 11 after eleven URLs have been tried, so at
					// most eleven are fetched per run, even if the list is longer.
					if(addCount > 10)break;

					Image img = downloadImage(url);
					if(img != null){		
						WebImage wi = new WebImage(url);
						wi.setImage(img);
						addToThumbViewer(wi);
					}							
					addCount ++;
				}

				// Clearing the flag here marks the run as finished for anything that checks it.
				working = false;
			}
		}

		private delegate void addToThumbViewerDelegate(WebImage webImage);
		private void addToThumbViewer(WebImage webImage){
			// Invoke waits until the UI thread has added the picture, so the worker is blocked
			// meanwhile; this is why stopThread pumps messages while it waits.
			if(this.InvokeRequired){
				addToThumbViewerDelegate d = new addToThumbViewerDelegate(addToThumbViewer);
				this.Invoke(d, new object[]{webImage});
			}else{
				// imgCount counts the pictures of this download; startDownload resets it.
				imgCount++;
				this.statusBar.Text = String.Format("Images : {0}/{1}",imgCount,totalImgNum);
				thumbViewer.Add(webImage);
			}
		}
		
		/// <summary>
		/// 画像保存
		/// </summary>
		public void saveImages(){
			WebImage[] webImages = thumbViewer.getSaveImages();	
			if(webImages.Length <= 0)return;
			
			//時刻を取得			
			DateTime now = DateTime.Now;			
			string newDir;
			// Setting 0 gives one folder per day named year, month and day, with month and day
			// padded to two digits (month 3 becomes 03); any other value gives one folder per
			// month.
			if(appSettings.saveDirUnit == 0){
				newDir = String.Format("{0}{1,0:D2}{2,0:D2}",now.Year,now.Month,now.Day);
			}else{
				newDir = String.Format("{0}{1,0:D2}",now.Year,now.Month);
			}
			//保存先のRootPath
			string rootPath = appSettings.rootPath;
			// An empty root path falls back to a folder named img, relative to the current working
			// directory.
			if(rootPath==""){
				rootPath = "img";
				if(!Directory.Exists(rootPath)){Directory.CreateDirectory(rootPath);}
			}
			string imgPath = System.IO.Path.Combine(rootPath, newDir);
			//保存する場所が無い場合
			if(!Directory.Exists(imgPath)){Directory.CreateDirectory(imgPath);}

			int addCount = 0;
			foreach(WebImage webImage in webImages){
				string fileName = System.IO.Path.GetFileName(webImage.getImageURL());
				// '?' is removed, as a file name on Windows may not hold it.
				fileName = fileName.Replace("?", "");
				string saveFilePath = System.IO.Path.Combine(imgPath, fileName);				
				// Every picture is written as JPEG, whatever extension its file name carries.
				webImage.getImage().Save(saveFilePath, System.Drawing.Imaging.ImageFormat.Jpeg);
				addCount ++;
			}
			this.statusBar.Text = String.Format("Save {0} image(s) to {1}",addCount,imgPath);

		}
		
		/// <summary>
		/// ダウンロードスレッドを起動
		/// </summary>
		public void startDownload(){
			// Resets the per-run counter before the thread starts, so the status bar counts only
			// this run.
			imgCount = 0;
			working = true;
			workerThread = new Thread(new ThreadStart(down));
			workerThread.Name = "AddImage";
			workerThread.IsBackground = true; //アプリケーション終了時に自動的にスレッドを終了させる
			workerThread.Start();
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
		/// 2chスレッドリストウィンドウを表示する。
		/// </summary>
		protected bool openThreadList(){
			// A closed list window is disposed, so it is replaced; an open one is left as it is
			// and false is returned.
			if(threadList == null || threadList.IsDisposed){
				//2chスレッドリストウィンドウの表示
				threadList = new ThreadList(this.thumbViewer);
				threadList.Show();
				return true;
			}
			return false;
		}

		private void menuView_Popup(object sender, System.EventArgs e)
		{
			// While the list window is open, its menu entry shows a check and is disabled, so a
			// second window cannot be opened from the menu.
			if(threadList == null || threadList.IsDisposed){
				menuThreadList.Enabled = true;
				menuThreadList.Checked = false;
			}else{
				menuThreadList.Enabled = false;
				menuThreadList.Checked = true;
			}
		}

		private void menuLayoutDefault_Click(object sender, System.EventArgs e)
		{
			setLayoutDefault();
		}

		protected void setLayoutDefault(){
			// The main window takes the working area's width minus 300 pixels and the list window
			// fills the 300 pixels to its right: a working area 1280 wide gives a main window 980
			// wide and a list window at left 980.
			int width = Screen.PrimaryScreen.WorkingArea.Width;
			int height = Screen.PrimaryScreen.WorkingArea.Height;
			int threadListWidth = 300;
			this.Top = 0;
			this.Left = 0;
			this.Width = width-threadListWidth;
			this.Height = height;
			// If the list window is already open, no new one is made and the existing one is
			// moved.
			openThreadList();
			threadList.Top = 0;
			threadList.Left = this.Width;
			threadList.Width = threadListWidth;
			threadList.Height = height;
		}

		private void menuThreadList_Click(object sender, System.EventArgs e)
		{
			//2chスレッドリストウィンドウの表示
			openThreadList();			
		}

		protected override void OnLoad(System.EventArgs e)
		{			
			base.OnLoad(e);
			//画面設定ファイルの読み込み
			setLayoutDefault();
			// loadSetting may give null; defaults are then used, which are an empty root path (so
			// the img folder) and folders by month.
			appSettings = optionForm.loadSetting();
			if(appSettings == null)appSettings = new ApplicationSetting();
			// The option form is given this same instance, so changes made there reach saveImages.
			optionForm.setSettingInstance(appSettings);

		}

		protected override void OnClosed(System.EventArgs e)
		{
			//アプリケーション終了時にスレッド停止
			this.statusBar.Text = "スレッド停止中...";
			// Only a thread still running needs to be waited for.
			if(workerThread != null && workerThread.IsAlive){
				stopThread();
			}
			this.statusBar.Text = "終了します";
			base.OnClosed (e);
		}


		private void FormMain_BackColorChanged(object sender, System.EventArgs e)
		{
			// A background colour change serves as the signal to start downloading the URL held by
			// the thumbnail viewer.
			// A download still under way ends first.
			stopThread();
			htmlUrl = thumbViewer.getHtmlUrl();
			startDownload();
		}

		/// <summary>
		/// ダウンロードスレッドを停止する
		/// </summary>
		private void stopThread(){
			// The thread ends after the picture it has in hand. The window's messages are pumped
			// meanwhile, as the thread hands its pictures over by Invoke.
			working = false;
			while(workerThread != null && !workerThread.Join(10)) Application.DoEvents();
		}

		private void setThreadListOpen(bool b){
			bThreadListOpen = b;
		}

		public ThumbViewer getThumbViewerControlInstance(){return thumbViewer;}

	}
}
