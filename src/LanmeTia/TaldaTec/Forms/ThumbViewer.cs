/*
 * Lays out WebImage thumbnails in a scrolling grid below a title band, paints them itself, and
 * lets the user select them, mark them for saving and open them. Add appends an image, recomputes
 * the grid through updateRowsCols and draws the new cell at once, while OnPaint redraws the
 * visible rows from the same aryWebImage list. getDrawPos, getEachStartY and getSelectedIndex
 * share one cell height (info strip, thumbnail and padding) below the title area, shifted by
 * AutoScrollPosition. selectedIndex is the cursor that mouse, arrow keys and the context menu
 * move, and bKeyDown asks the next paint to scroll the selection into view. Opened
 * OriginalViewForm windows stay in aryOrgViewer until they are closed.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using LanmeTia.TaldaTec.Images;

namespace LanmeTia.TaldaTec.Forms
{
	/// <summary>
	/// Scrollable grid of image thumbnails.
	/// </summary>
	public class ThumbViewer : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds the images in display order; index i sits at row i / cols and column i % cols.
		/// </summary>
		private System.Collections.ArrayList aryWebImage = new ArrayList();
		private string htmlUrl="";
		private string threadTitle="";

		/// <summary>
		/// These are not constants because setThumbSize can change them; layout picks up the new
		/// size at the next updateRowsCols and paint.
		/// </summary>
		private int THUMB_W = 160;
		private int THUMB_H = 120;

		private const int THREADTITLE_PADDING = 10;
		private const int THREADTITLE_H = 40;
		private const int THUMB_PADDING_W = 10;
		private const int THUMB_PADDING_H = 10;
		private const int INFO_H = 15;

		/// <summary>
		/// Both come from updateRowsCols and stay 0 until the control first has a positive client
		/// width.
		/// </summary>
		private int cols = 0;   // number of columns
		private int rows = 0;   // number of rows
		/// <summary>
		/// Set by arrow-key moves, then read and cleared by the next OnPaint.
		/// </summary>
		private bool bKeyDown = false;
		System.Collections.ArrayList aryOrgViewer = new ArrayList();

		/// <summary>
		/// Starts at 1, so the first image is labelled 0001.
		/// </summary>
		private int showImgIndex=1;		//表示画像のインデックス

		//Colors
		Pen framePen = new Pen(Color.Black,1);
		Pen frameSelectedPen = new Pen(Color.Blue,3);
		Pen linePen = new Pen(Color.Black,1);
		Pen linePenGray = new Pen(Color.Gray,2);
		Pen linePenWhite = new Pen(Color.White,2);
		
		//Fonts
		Font fontTitle = new Font("ＭＳ Ｐゴシック", 12, FontStyle.Bold);
		Font fontUrl = new Font("ＭＳ Ｐゴシック", 9, FontStyle.Regular);
		Font fontBoard = new Font("ＭＳ Ｐゴシック", 10, FontStyle.Bold);
		Font fontInfo = new Font("ＭＳ Ｐゴシック", 9, FontStyle.Regular);

		private ContextMenu contextMenu1;
		private MenuItem menuOpenOriginal;
		/// <summary>
		/// -1 means nothing is selected.
		/// </summary>
		private int selectedIndex;
		private MenuItem menuSaveNonSave;
		private StatusBarPanel sbpInfo;
		private StatusBar statusBar;
		private StatusBarPanel sbpDownImg;
		private ProgressBar progressBar;
		private StatusBarPanel sbpImgSize;
		private MenuItem menuItemSendClip;

		public ThumbViewer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			// With -1, openOriginalViewForm and sendClipboard return at once.
			selectedIndex = -1;
			updateRowsCols();
		}

		public void updateRowsCols()
		{
			if(ClientSize.Width <= 0)
				return;
			
			// Example: width 352 gives (352-10)/170 = 2 columns; 5 images give 2 rows plus 1 for
			// the remainder, so 3 rows; y_max = 50 + 3*145 - 10 = 475, dropping the last row's
			// trailing padding.
			cols = (ClientSize.Width - THUMB_PADDING_W) / (THUMB_W + THUMB_PADDING_W);
			if(cols == 0)	// if the client area width is less than one thumb width
				cols = 1;			
			
			rows = aryWebImage.Count / cols;
			if(aryWebImage.Count % cols > 0)
				rows++;

			int titleAreaH = THREADTITLE_H+THREADTITLE_PADDING;
			int y_max = titleAreaH + rows * (THUMB_H + THUMB_PADDING_H + INFO_H) - THUMB_PADDING_H;
			// Width 0 keeps the scroll range vertical only.
			AutoScrollMinSize = new Size(0, y_max);
		}
		public void clearAllImages()
		{
			foreach(WebImage wi in aryWebImage)
			{
				if(wi != null)
					wi.dispose();
			}
			// The base index is advanced by the images of this batch, so the next batch continues
			// the numbering rather than restarting.
			showImgIndex+=aryWebImage.Count;
			aryWebImage.Clear();
			selectedIndex = -1;

			// With an empty list rows becomes 0, so the scroll range shrinks and the repaint
			// blanks the grid.
			updateRowsCols();
			Invalidate();
		}
		public void Add(WebImage webImage)
		{
			aryWebImage.Add(webImage);
			updateRowsCols();

			//Self Drawing
			Graphics g = CreateGraphics();
			int index = aryWebImage.Count-1;
			drawOne(g,index);
			drawImageInfo(g,index);
			drawFrame(g,index);
			g.Dispose();
		}
		private Point getDrawPos(int index)
		{
			int col = index % cols;
			int row = index / cols;
			int titleAreaH = THREADTITLE_H+THREADTITLE_PADDING;
			int x = (THUMB_W+THUMB_PADDING_W) * col + THUMB_PADDING_W;
			// Example with 2 columns, index 3: column 1 and row 1, so x = 170 + 10 = 180 and y =
			// 145 + 50 plus the scroll offset. This is the cell top, where the info strip goes.
			int y = (THUMB_H+INFO_H+THUMB_PADDING_H) * row + titleAreaH + AutoScrollPosition.Y;
			
			return new Point(x,y);
		}
		private void drawTitle(Graphics g)
		{
			int boardW = 100;
			int boardX = THREADTITLE_PADDING;
			int titleW = Width - (boardX + boardW + THREADTITLE_PADDING);
			int titleX = boardX + boardW;
			int top = THREADTITLE_PADDING + AutoScrollPosition.Y;
			int boxH = THREADTITLE_H;

			g.FillRectangle(Brushes.Turquoise,boardX,top,boardW,boxH);
			g.FillRectangle(Brushes.MintCream,titleX,top,titleW,boxH);
			g.DrawString(threadTitle,fontTitle,Brushes.Black,titleX+10,top+5);
			g.DrawString(htmlUrl,fontUrl,Brushes.Black,titleX+10,top+25);
			g.DrawLine(linePen,titleX+10,top+22,titleX+titleW-10,top+22);
			g.DrawString("半角二次元",fontBoard,Brushes.White,boardX+12,top+14);
		}
		private void drawOne(Graphics g, int index)
		{
			Point p = getDrawPos(index);
			int x = p.X;
			// The thumbnail begins below the info strip.
			int y = p.Y+INFO_H;

			g.FillRectangle(Brushes.White,x,y,THUMB_W,THUMB_H);
			WebImage wi = (WebImage)aryWebImage[index];
			drawImageCenter(g,wi.image,x,y,THUMB_W,THUMB_H);
			// The finished-save state takes precedence; either colour fills the top INFO_H pixels
			// over the image already drawn.
			if(wi.bSaveComp){
				g.FillRectangle(Brushes.LightGreen,x,y,THUMB_W,INFO_H);
			}else if(wi.bSavePic){
				g.FillRectangle(Brushes.Pink,x,y,THUMB_W,INFO_H);
			}
		}
		private void drawFrame(Graphics g, int index)
		{
			Point p = getDrawPos(index);
			int x = p.X;
			int y = p.Y+INFO_H;

			// Selected cells get a 3-pixel blue box; others get gray top and left edges with white
			// right and bottom edges.
			if(selectedIndex == index)
			{
				g.DrawRectangle(frameSelectedPen, x, y, THUMB_W, THUMB_H);
			}
			else
			{
				g.DrawLine(linePenGray,x,y,x+THUMB_W,y);			//topH
				g.DrawLine(linePenGray,x,y,x,y+THUMB_H);			//topV
				g.DrawLine(linePenWhite,x+THUMB_W,y,x+THUMB_W,y+THUMB_H);				//right
				g.DrawLine(linePenWhite,x,y+THUMB_H,x+THUMB_W,y+THUMB_H);				//bottom
			}
		}
		private void drawImageInfo(Graphics g, int index)
		{
			Point p = getDrawPos(index);
			int x = p.X;
			// The number label sits 3 pixels down inside the info strip above the thumbnail.
			int y = p.Y+3;

			// The shown number is the base plus the index, whichever rows a paint draws.
			string s = string.Format("{0:0000}",showImgIndex+index);
			g.FillRectangle(Brushes.LightCoral,x,y,27,11);
			g.DrawString(s,fontInfo,Brushes.White,x,y);
		}
		private void drawImageCenter(Graphics g, Image image, int x, int y, int w, int h)
		{
			// The smaller scale fits the whole image in the box. Example: 400x100 into 160x120
			// gives scales 0.4 and 1.2, so 160x40 drawn 40 pixels down.
			float scaleW = (float)w/image.Width;
			float scaleH = (float)h/image.Height;
			float minScale = Math.Min(scaleW,scaleH);

			scaleW = image.Width*minScale;
			scaleH = image.Height*minScale;
			g.DrawImage(image,x+(w-scaleW)/2,y+(h-scaleH)/2,scaleW,scaleH);

		}
		public void changeSelectedImage(int newSelectedIndex)
		{
			// selectedIndex changes only after this immediate draw, so that draw uses the
			// unselected bevel; the blue frame, and the removal of the old one, come from the
			// paint that Invalidate queues.
			Graphics g = CreateGraphics();
			drawFrame(g,newSelectedIndex);
			g.Dispose();
			Invalidate();
			selectedIndex = newSelectedIndex;
		}	
		protected void openOriginalViewForm()
		{
			if(selectedIndex < 0)
				return;
			OriginalViewForm orgView = new OriginalViewForm(this);
			orgView.drawImage(selectedIndex);
			//いろんなオリジナルウィンドウを配列に追加
			aryOrgViewer.Add(orgView);
			orgView.Show();
		}
		public void closeAllOriginalViewer()
		{
			foreach(OriginalViewForm orgView in aryOrgViewer)
			{
				orgView.Close();
				orgView.Dispose();
			}
			aryOrgViewer.Clear();
		}
		public  string[] getOriginalViewerUrls()
		{
			// Returns null, not an empty array, when no viewer is open.
			if(aryOrgViewer.Count<1) return null;
			
			string[] urls = new string[aryOrgViewer.Count];
			for(int i=0;i<aryOrgViewer.Count;i++)
			{
				OriginalViewForm orgView = (OriginalViewForm)aryOrgViewer[i];
				urls[i]=orgView.getImageUrl();
			}
			return urls;
		}
		public WebImage[] getSaveImages()
		{
			ArrayList ar = new ArrayList();
			foreach(WebImage wi in aryWebImage)
			{
				if(wi.bSavePic)
				{
					// Moving each marked image to the finished state means a later call returns
					// only images marked since then; Invalidate repaints pink strips as green.
					wi.bSaveComp = true;
					wi.bSavePic = false;
					ar.Add(wi);
				}
			}
			Invalidate();
			return (WebImage[])ar.ToArray(typeof(WebImage));
		}
		public void startDownload(string url,string title)
		{
			// The stored title and URL feed drawTitle. Each call then flips the parent's back
			// colour between the system control colour and that colour with red raised by one.
			htmlUrl = url;
			threadTitle = title;
			Color c = ParentForm.BackColor;
			if(c == Color.FromKnownColor(KnownColor.Control))
			{
				ParentForm.BackColor = Color.FromArgb(c.R+1,c.G,c.B);
			}
			else
			{
				ParentForm.BackColor = Color.FromKnownColor(KnownColor.Control);
			}
		}
		private void changeSaveStatus()
		{
			WebImage[] wArrayImage = (WebImage[])aryWebImage.ToArray(typeof(WebImage));
			// Toggles the selected image's save mark, then redraws through changeSelectedImage.
			wArrayImage[selectedIndex].toggleSavePic();
			changeSelectedImage(selectedIndex);
		}
		public int getSelectedIndex()
		{
			return selectedIndex;
		}
		private int getSelectedIndex(int x, int y)
		{
			//マウスの位置から現在選択さてれいるWebImageのインデックスを算出
			if(x < THUMB_PADDING_W || x > cols*(THUMB_W + THUMB_PADDING_W))
				return -1;
			
			int titleAreaH = THREADTITLE_H+THREADTITLE_PADDING;
			int y_max = titleAreaH + rows * (THUMB_H + THUMB_PADDING_H + INFO_H) - THUMB_PADDING_H;
			if(y - AutoScrollPosition.Y < titleAreaH || y - AutoScrollPosition.Y > y_max)
				return -1;

			int col = x / (THUMB_W + THUMB_PADDING_W);
			int row = (y - AutoScrollPosition.Y-titleAreaH) / (THUMB_H + THUMB_PADDING_H + INFO_H);
			int gridY = y - AutoScrollPosition.Y-titleAreaH;
			int thumbTop = row * (THUMB_H + THUMB_PADDING_H + INFO_H) + INFO_H;
			int thumbBottom = thumbTop + THUMB_H;
			
			if(gridY < thumbTop || gridY > thumbBottom)			
				return -1;
			
			int selectedIndex = row * cols + col;
			// Empty cells after the last image in a partial final row give -1.
			if(selectedIndex > aryWebImage.Count - 1) 
				selectedIndex = -1;
		
			return selectedIndex;
		}
		public int getRows()
		{
			return rows;
		}
		public int getCols()
		{
			return cols;
		}
		public int getThumbWidth()
		{
			return THUMB_W;
		}
		public int getThumbHeight()
		{
			return THUMB_H;
		}
		public WebImage[] getWebImage()
		{
			return (WebImage[])aryWebImage.ToArray(typeof(WebImage));

		}
		public string getHtmlUrl()
		{
			return htmlUrl;
		}
		public void setStatusBarInfo(string info)
		{
            sbpInfo.Text = info;
		}
		public void setShowImgIndex(int setIndex)
		{
			showImgIndex=setIndex;
		}
		public void setThumbSize(Size thumbSize)
		{
			THUMB_W = thumbSize.Width;
			THUMB_H = thumbSize.Height;
		}
		public void setThumbSize(int w, int h)
		{
			THUMB_W = w;
			THUMB_H = h;
		}
		public void setStatusBarDownCount(int downCount, int totalImgNum)
		{
			sbpDownImg.Text = string.Format("{0}/{1}",downCount,totalImgNum);
		}
		public void setStatusBarDispCount(int dispCount, int imgNumOneDisp)
		{
			// Maximum is set first and the value is clamped, because ProgressBar rejects a value
			// above its Maximum.
			progressBar.Maximum = imgNumOneDisp;
			if(dispCount>progressBar.Maximum)
				progressBar.Value=progressBar.Maximum;
			else
				progressBar.Value = dispCount;
		}		
		/// <summary>
		/// 矢印キーを有効にする
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			// 入力キー取得
			switch (keyData)
			{
				// Marking arrows as input keys sends them to OnKeyDown instead of letting them
				// move focus to another control.
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
					return true;
			}
			// 入力キー取得(ベース処理)
			return base.IsInputKey (keyData);
		}
		public void setKeyDownStat(bool b)
		{
			bKeyDown = b;
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// startRow divides by a larger step than itemH, so drawing starts at or above the
			// first clipped row. endRow adds one row, and the loop caps it at the image count.
			// Example: a clip of 0 to 475 unscrolled draws rows 0 through 3.
			int margin = 75;
			int itemH = THUMB_H+THUMB_PADDING_H+INFO_H;
			int startRow = (-AutoScrollPosition.Y + e.ClipRectangle.Y) / (itemH + margin);
			int endRow = (-AutoScrollPosition.Y + e.ClipRectangle.Y + e.ClipRectangle.Height) / itemH + 1;
			if(bKeyDown)
			{
				int top = getEachStartY(selectedIndex);
				int bottom = top + (INFO_H+THUMB_H+THUMB_PADDING_H);
				int viewTop = -AutoScrollPosition.Y;
				int viewBottom = -AutoScrollPosition.Y + e.ClipRectangle.Y + e.ClipRectangle.Height;
				if(viewBottom < bottom)
				{
					// The AutoScrollPosition getter returns negative offsets but the setter takes
					// positive ones, hence the negations; the view moves just far enough to show
					// the selected row.
					AutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y + (bottom - viewBottom));
				}
				else if(viewTop > top)
				{
					AutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y + (top - viewTop));
				}
				// Cleared so each key press scrolls only once.
				bKeyDown = false;
			}
			for(int i = startRow * cols;
				i < Math.Min(endRow * cols, aryWebImage.Count);
				++i)
			{
				drawOne(e.Graphics, i);
				drawImageInfo(e.Graphics, i);
				drawFrame(e.Graphics, i);
			}
			// The title band appears only after startDownload has set a title.
			if(threadTitle!="")
			{
				drawTitle(e.Graphics);
			}
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// A new width can change cols, so the grid is recomputed and fully repainted.
			updateRowsCols();
			Invalidate();
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			int i = getSelectedIndex(e.X, e.Y);

			// if there is no item under the current mouse position, return
			if(i < 0)
				return;

			if(i != selectedIndex)
				changeSelectedImage(i);

			// A second click on the same cell keeps the selection and opens the viewer.
			if(e.Clicks == 2)
				openOriginalViewForm();

            
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Hovering a thumbnail shows its URL and pixel size; elsewhere the status text is left
			// as it was.
			Point p = this.PointToClient(Cursor.Position);
			int i = getSelectedIndex(p.X,p.Y);
			if(i==-1) return;
			WebImage wi = (WebImage)aryWebImage[i];
			sbpInfo.Text = wi.imageUrl;
			sbpImgSize.Text = string.Format("{0}×{1}",wi.image.Width,wi.image.Height);
		}
		/// <summary>
		/// Returns the row top in content coordinates, without the scroll offset, for the scroll
		/// check in OnPaint.
		/// </summary>
		private int getEachStartY(int index)
		{
			int row = index / cols;
			int titleAreaH = THREADTITLE_H+THREADTITLE_PADDING;
		
			return titleAreaH + row * (THUMB_H + THUMB_PADDING_H + INFO_H);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			// The snapshot's length is the image count for the bounds checks below.
			WebImage[] wArrayImage = (WebImage[])aryWebImage.ToArray(typeof(WebImage));
			if(e.KeyCode == Keys.Enter)
			{
				openOriginalViewForm();
			}
			else if(e.KeyCode == Keys.Right)
			{
				// Left and Right move in reading order and wrap across row ends; with nothing
				// selected, Right selects index 0.
				if(selectedIndex < wArrayImage.Length-1)
				{
					changeSelectedImage(selectedIndex+1);
					bKeyDown = true;
				}
			}
			else if(e.KeyCode == Keys.Left)
			{
				if(selectedIndex > 0)
				{
					changeSelectedImage(selectedIndex-1);
					bKeyDown = true;
				}
			}
			else if(e.KeyCode == Keys.Up)
			{
				// Row 0 has nothing above it, so Up only acts when selectedIndex - cols is at
				// least 0.
				int row = selectedIndex / cols;
				if(row>0)
				{
					changeSelectedImage(selectedIndex-cols);
					bKeyDown = true;
				}
			}
			else if(e.KeyCode == Keys.Down)
			{
				int row = selectedIndex / cols;
				// The index check stops Down from a cell with no image below it in a partial final
				// row.
				if(row < rows  && (selectedIndex+cols) < wArrayImage.Length)
				{
					changeSelectedImage(selectedIndex+cols);
					bKeyDown = true;
				}
			}
			else if(e.KeyCode == Keys.Space)
			{
				if(0<=selectedIndex && selectedIndex < wArrayImage.Length)
					changeSaveStatus();
			}
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Inserting at position 2 places the progress panel between sbpImgSize and sbpDownImg.
			ControlStatusBarPanel csbp = new ControlStatusBarPanel(progressBar,statusBar);
			statusBar.Panels.Insert(2,csbp);
			progressBar.Value=0;
		}
		public void sendClipboard()
		{
			if(selectedIndex==-1)
				return;
			
			WebImage wi = (WebImage)aryWebImage[selectedIndex];
			// Puts the URL as text on the clipboard and echoes it in the status bar.
			Clipboard.SetDataObject(wi.imageUrl);
			sbpInfo.Text = "Send URI to Clipboard : "+wi.imageUrl;
		}
		private void contextMenu1_Popup(object sender, System.EventArgs e)
		{
			Point p = Control.MousePosition;
			Point pp = contextMenu1.SourceControl.PointToClient(p);
			// Items are enabled by what lies under the pointer when the menu opens, not by the
			// current selection.
			int index = getSelectedIndex(pp.X,pp.Y);
			
			for(int i = 0; i < contextMenu1.MenuItems.Count; i++)
			{
				contextMenu1.MenuItems[i].Enabled = (index>=0);
			}
		}
		private void menuOpenOriginal_Click(object sender, System.EventArgs e)
		{
			openOriginalViewForm();
		}
		private void menuSaveNonSave_Click(object sender, System.EventArgs e)
		{
			changeSaveStatus();
		}
		private void menuItemSendClip_Click(object sender, System.EventArgs e)
		{
			sendClipboard();
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The pens and fonts are created in field initializers, so they are disposed here.
				foreach(IDisposable d in new IDisposable[] {framePen, frameSelectedPen, linePen, linePenGray, linePenWhite,
					fontTitle, fontUrl, fontBoard, fontInfo})
					d.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuOpenOriginal = new System.Windows.Forms.MenuItem();
			this.menuSaveNonSave = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.sbpInfo = new System.Windows.Forms.StatusBarPanel();
			this.sbpImgSize = new System.Windows.Forms.StatusBarPanel();
			this.sbpDownImg = new System.Windows.Forms.StatusBarPanel();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.menuItemSendClip = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.sbpInfo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpImgSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpDownImg)).BeginInit();
			this.SuspendLayout();
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuOpenOriginal,
																						 this.menuSaveNonSave,
																						 this.menuItemSendClip});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// menuOpenOriginal
			// 
			this.menuOpenOriginal.Index = 0;
			this.menuOpenOriginal.Text = "開く(&O)\tEnter";
			this.menuOpenOriginal.Click += new System.EventHandler(this.menuOpenOriginal_Click);
			// 
			// menuSaveNonSave
			// 
			this.menuSaveNonSave.Index = 1;
			this.menuSaveNonSave.Text = "保存対象にする(&S)\tSpace";
			this.menuSaveNonSave.Click += new System.EventHandler(this.menuSaveNonSave_Click);
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 108);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						 this.sbpInfo,
																						 this.sbpImgSize,
																						 this.sbpDownImg});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(352, 22);
			this.statusBar.TabIndex = 0;
			this.statusBar.Text = "statusBar";
			// 
			// sbpInfo
			// 
			this.sbpInfo.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbpInfo.Text = "info";
			this.sbpInfo.Width = 166;
			// 
			// sbpImgSize
			// 
			this.sbpImgSize.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// sbpDownImg
			// 
			this.sbpDownImg.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.sbpDownImg.Text = "downImg";
			this.sbpDownImg.Width = 70;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(56, 80);
			this.progressBar.Name = "progressBar";
			this.progressBar.TabIndex = 1;
			// 
			// menuItemSendClip
			// 
			this.menuItemSendClip.Index = 2;
			this.menuItemSendClip.Shortcut = System.Windows.Forms.Shortcut.CtrlU;
			this.menuItemSendClip.Text = "URLをクリップボードに送る(&U)";
			this.menuItemSendClip.Click += new System.EventHandler(this.menuItemSendClip_Click);
			// 
			// ThumbViewer
			// 
			this.ContextMenu = this.contextMenu1;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.statusBar);
			this.Name = "ThumbViewer";
			this.Size = new System.Drawing.Size(352, 130);
			((System.ComponentModel.ISupportInitialize)(this.sbpInfo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpImgSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpDownImg)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public void closedOriginalViewer(OriginalViewForm orgView)
		{
			// ArrayList.Remove does nothing if the form is not in the list.
			aryOrgViewer.Remove(orgView);
		}
		public void setFocusToOriginalViewer(string imageUrl)
		{
			// Focuses the first viewer showing that URL; with no match nothing changes.
			foreach(OriginalViewForm viewForm in aryOrgViewer)
			{
				if(viewForm.getImageUrl()==imageUrl)
				{
					viewForm.Focus();
					break;
				}
			}
		}
	}
}
