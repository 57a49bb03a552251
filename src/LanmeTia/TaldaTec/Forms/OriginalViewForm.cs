/*
 * Shows one image from the parent viewer's image array, either at full size inside a scrollable
 * panel or scaled to fit when the form is maximized. drawImage is the central path: it reads the
 * array from the ThumbViewer, sizes and places the picture box, paints a save-state banner and
 * sets the title. Key, context-menu and mouse handlers move the selection, toggle the save state
 * or scroll the panel. Each move redraws here and then reports the new index to the parent, so the
 * parent's selected index is the state both sides share. bMaximized remembers the last window
 * state handled, so SizeChanged redraws only on a change between normal and maximized.
 */
using System;
using System.Drawing;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Policy;
using System.Drawing.Drawing2D;
using LanmeTia.TaldaTec.Images;

namespace LanmeTia.TaldaTec.Forms
{
	/// <summary>
	/// 画像をウィンドウいっぱいに表示するフォーム。
	/// </summary>
	public class OriginalViewForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Source of the image array, the selected index and the grid's column and row counts;
		/// every handler reads these again instead of caching them.
		/// </summary>
		private ThumbViewer parentViewer;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItemClose;
		private System.Windows.Forms.MenuItem menuItemNext;
		private System.Windows.Forms.MenuItem menuItemPrev;
		private System.Windows.Forms.MenuItem menuItemSaveNotSave;

		private System.Windows.Forms.Panel panel1;
		private Font fontSave;
		/// <summary>
		/// Read once at construction; with more than one screen, getDialogSize does not clamp the
		/// width to the primary screen.
		/// </summary>
		private bool bMultiDisplay;
		/// <summary>
		/// Set only by OriginalViewForm_SizeChanged; while true, Shift+arrow moves the selection
		/// instead of scrolling.
		/// </summary>
		private bool bMaximized;
		private MenuItem menuItemDialogMaxMin;
		/// <summary>
		/// URL of the image last passed to drawImage, returned by getImageUrl.
		/// </summary>
		private string imageUrl;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OriginalViewForm(ThumbViewer viewer)
		{
			InitializeComponent();

			parentViewer = viewer;
			fontSave = new Font("ＭＳ Ｐゴシック", 14, FontStyle.Bold);
			bMultiDisplay = Screen.AllScreens.Length > 1;

			// The wheel and the middle-button drag scroll the picture; no designer line hooks them.
			this.MouseWheel += new MouseEventHandler(this.OriginalViewForm_myMouseWheel);
			// The designer also hooks pictureBox1_MouseDown to this event, so both handlers run on
			// each press.
			this.pictureBox1.MouseDown += new MouseEventHandler(this.pictureBox1_myMouseDown);
			this.pictureBox1.MouseMove += new MouseEventHandler(this.pictureBox1_myMouseMove);
		}

		/// <summary> 
		/// クリーンアップ コード
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
				fontSave.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナ で生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なコードです。
		/// このメソッドの内容を
		/// コード エディタで変更しないください。	
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menuItemNext = new System.Windows.Forms.MenuItem();
			this.menuItemPrev = new System.Windows.Forms.MenuItem();
			this.menuItemSaveNotSave = new System.Windows.Forms.MenuItem();
			this.menuItemDialogMaxMin = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemClose = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.ContextMenu = this.contextMenu;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(232, 128);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuItemNext,
																						this.menuItemPrev,
																						this.menuItemSaveNotSave,
																						this.menuItemDialogMaxMin,
																						this.menuItem4,
																						this.menuItemClose});
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
			// 
			// menuItemNext
			// 
			this.menuItemNext.Index = 0;
			this.menuItemNext.Text = "次へ(&N)\t→";
			this.menuItemNext.Click += new System.EventHandler(this.menuItemNext_Click);
			// 
			// menuItemPrev
			// 
			this.menuItemPrev.Index = 1;
			this.menuItemPrev.Text = "前へ(&P)\t←";
			this.menuItemPrev.Click += new System.EventHandler(this.menuItemPrev_Click);
			// 
			// menuItemSaveNotSave
			// 
			this.menuItemSaveNotSave.Index = 2;
			this.menuItemSaveNotSave.Text = "保存対象にする(&S)\tSpace";
			this.menuItemSaveNotSave.Click += new System.EventHandler(this.menuItemSaveNotSave_Click);
			// 
			// menuItemDialogMaxMin
			// 
			this.menuItemDialogMaxMin.Index = 3;
			this.menuItemDialogMaxMin.Text = "最大化(&X)\tAlt+Enter";
			this.menuItemDialogMaxMin.Click += new System.EventHandler(this.menuItemDialogMaxMin_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 4;
			this.menuItem4.Text = "-";
			// 
			// menuItemClose
			// 
			this.menuItemClose.Index = 5;
			this.menuItemClose.Text = "閉じる(&C)\tEsc";
			this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
			// 
			// panel1
			// 
			this.panel1.AutoScroll = true;
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(292, 266);
			this.panel1.TabIndex = 1;
			// 
			// OriginalViewForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "OriginalViewForm";
			this.Text = "OriginalViewForm";
			this.SizeChanged += new System.EventHandler(this.OriginalViewForm_SizeChanged);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//＜－－－－－－－－－－－－－－－－－－－－－
		private void drawImageCenter(Graphics g, Image image,
			int x, int y, int w, int h)
		{


		}




		/// <summary>
		/// The frame size is the form size minus the docked panel size, which covers the borders
		/// and title bar.
		/// </summary>
		private Size getDialogSize(Image img)
		{
			// スクリーンサイズ
			int scrWidth = Screen.PrimaryScreen.WorkingArea.Width;
			int scrHeight = Screen.PrimaryScreen.WorkingArea.Height;

			// タイトルバー、スクロールバーの幅

			int frameWidth = this.Width - this.panel1.Width;
			int frameHeight = this.Height - this.panel1.Height;

			// ピクチャボックスのサイズ

			int dialogW;

			// Example: a working area of 1024x768, a form at Left 100 and Top 0, a frame of 8x34
			// and an image of 1000x800 on one screen give min(924, 1008) = 924 wide and min(768,
			// 834) = 768 high, and the panel scrolls to show the rest.
			if (bMultiDisplay)
				dialogW = img.Width + frameWidth;
			else
				dialogW = System.Math.Min(scrWidth - this.Left, frameWidth + img.Width);			

			int dialogH = System.Math.Min(scrHeight - this.Top, frameHeight + img.Height);	

			return new Size(dialogW, dialogH);
		}



		//--------
		/// <summary>
		/// 画像を表示する描画メソッド
		/// </summary>
		public void drawImage(int index)
		{
			// Out-of-range indexes are ignored, checked against the array read here.
			WebImage[] webImages = parentViewer.getWebImage();		

			// 画像自身
			if (index < 0 || index >= webImages.Length)
				return;

			WebImage img = webImages[index];
			imageUrl = webImages[index].imageUrl;

			// Draws straight onto the picture box; the banner is drawn after Refresh so the
			// refresh does not paint over it, and pictureBox1_Paint does not redraw it.
			Graphics g = this.pictureBox1.CreateGraphics();

			// == PictureBoxのサイズ設定 ===
			if (this.WindowState == FormWindowState.Maximized)
			{
				// 最大化時

				// 拡大率を求める
				float wModRatio = (float)this.ClientSize.Width / img.image.Width;
				// Example: a client area of 1280x1000 and an image of 640x400 give ratios 2.0 and
				// 2.5. The smaller ratio, 2.0, is used so the whole image fits, and Top = (1000 -
				// 800) / 2 = 100 centers it vertically.
				float hModRatio = (float)this.ClientSize.Height / img.image.Height;

				this.panel1.AutoScroll = false;

				float mod;

				if (wModRatio > hModRatio)
				{
					mod = hModRatio;
					this.pictureBox1.Top = 0;
					this.pictureBox1.Left = (int)((this.ClientSize.Width - img.image.Width * mod) / 2);
				}
				else
				{
					mod = wModRatio;
					this.pictureBox1.Top = (int)((this.ClientSize.Height - img.image.Height * mod) / 2);
					this.pictureBox1.Left = 0;
				}

				// The ratio variables are reused here to hold the scaled width and height in
				// pixels.
				wModRatio = img.image.Width * mod;
				hModRatio = img.image.Height * mod;

				// ピクチャボックスのサイズを決める

				pictureBox1.Width = (int)wModRatio;
				pictureBox1.Height = (int)hModRatio;

				this.pictureBox1.Image = img.image;
			}
			// 通常大きさ時
			else if (this.WindowState == FormWindowState.Normal)
			{
				this.pictureBox1.Top = 0;
				this.pictureBox1.Left = 0;
				this.panel1.AutoScroll = true;
				// The form is resized to fit the image before the picture box gets the image's own
				// size.
				this.Size = getDialogSize(img.image);

				pictureBox1.Image = img.image;
				this.pictureBox1.Size = img.image.Size;
			}

			// ---------

			this.pictureBox1.Refresh();

			// 情報バーを表示
			drawInfoBar( img, ClientSize.Width, g);
			g.Dispose();

			String s = String.Format("{0} - {1} ({2}×{3})", "TaldaTec",
				webImages[index].imageUrl,
				img.image.Width, img.image.Height);
			this.Text = s;
		}	


		/// <summary>
		/// Draws a 22-pixel strip across the top; a saved image shows only the Saved strip even if
		/// it is also a candidate, and an image in neither state gets no strip.
		/// </summary>
		private void drawInfoBar(WebImage img, int w, Graphics g)
		{

			// 保存済み
			if (img.bSaveComp)
			{
				g.FillRectangle(Brushes.LightGreen, 0, 0, w, 22);
				g.DrawString("Saved", fontSave, Brushes.Blue, 0, 0);
			}
				// 保存候補
			else if (img.bSavePic)
			{
				g.FillRectangle(Brushes.Pink, 0, 0, w, 22);
				g.DrawString("Candidate", fontSave, Brushes.Blue, 0, 0);
			}


		}


		//－－－－－－－－－－－－－－－－－－－－－－－－－－－－－

		private void moveRight(int selectedIndex, WebImage[] webImages)
		{
			// 右移動
			if (selectedIndex >= 0 && selectedIndex < webImages.Length - 1)
			{
				// The image is redrawn here first, then the parent is told the new index so its
				// selection follows.
				drawImage(selectedIndex + 1);
				parentViewer.changeSelectedImage(selectedIndex + 1);
				parentViewer.setKeyDownStat(true);
				this.Invalidate();
			}
		}

		private void moveLeft(int selectedIndex, WebImage[] webImages)
		{
			// 左移動
			if (selectedIndex > 0 && selectedIndex < webImages.Length)
			{
				drawImage(selectedIndex - 1);
				parentViewer.changeSelectedImage(selectedIndex - 1);
				parentViewer.setKeyDownStat(true);
				this.Invalidate();
			}
		}

		private void moveUp(int selectedIndex, WebImage[] webImages)
		{
			// 上移動
			int cols = parentViewer.getCols();
			// The row is found by integer division: with 4 columns, index 9 is in row 2, and
			// moving up selects index 5.
			int currentRow = selectedIndex / cols;

			if (currentRow > 0)
			{
				drawImage(selectedIndex - cols);
				parentViewer.changeSelectedImage(selectedIndex - cols);
				parentViewer.setKeyDownStat(true);
				this.Invalidate();
			}
		}

		private void moveDown(int selectedIndex, WebImage[] webImages)
		{
			// 下移動
			int cols = parentViewer.getCols();
			int rows = parentViewer.getRows();
			int currentRow = selectedIndex / cols;

			// The target index must fall inside the array: with 10 images and 4 columns, index 7
			// would go to 11, so nothing moves.
			if (currentRow < rows && (selectedIndex + cols < webImages.Length))
			{
				drawImage(selectedIndex + cols);
				parentViewer.changeSelectedImage(selectedIndex + cols);
				parentViewer.setKeyDownStat(true);
				this.Invalidate();
			}
		}


		/// <summary>
		/// Does not redraw this form; the Space key and the menu item call drawImage afterwards so
		/// the banner changes.
		/// </summary>
		private void toggleSavePicture(int selectedIndex, WebImage[] webImages)
		{
			webImages[selectedIndex].toggleSavePic();
			parentViewer.changeSelectedImage(selectedIndex);
			this.Invalidate();
		}

		private void closeWindow()
		{
			// The parent is told about the close before the form is disposed.
			parentViewer.closedOriginalViewer(this);
			this.Dispose();
			this.Close();
		}

		private void scrollImage(int moveX, int moveY)
		{
			// AutoScrollPosition is read back as negative offsets but set with positive ones,
			// hence the negation. Example: scrolled 100 pixels right reads X = -100, and moveX 20
			// sets 120.
			int x = -panel1.AutoScrollPosition.X + moveX;
			int y = -panel1.AutoScrollPosition.Y + moveY;
			panel1.AutoScrollPosition = new Point(x, y);
		}


		private void dialogMaximize()
		{
			this.WindowState = FormWindowState.Maximized;
		}

		private void dialogNormalize()
		{
			this.WindowState = FormWindowState.Normal;
		}


		public string getImageUrl()
		{
			return imageUrl;
		}


		//-----
		/// <summary>
		/// キーが押された時
		/// </summary>
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown(e);

			WebImage[] webImages = parentViewer.getWebImage();		// 画像ターゲット
			int selectedIndex = parentViewer.getSelectedIndex();

			// 右
			if (e.KeyCode == Keys.Right)
			{
				// 右スクロール
				if (e.Shift && !bMaximized)
				{
					// Shift+arrow scrolls by 20 pixels only while not maximized; otherwise the
					// arrow moves the selection.
					scrollImage(20, 0);
					return;
				}
				//	右に移動
				moveRight(selectedIndex, webImages);
			}

				//----------------
				// 左
			else if (e.KeyCode == Keys.Left)
			{
				// 左スクロール
				if (e.Shift && !bMaximized)
				{
					scrollImage(-20, 0);
					return;
				}
				// 左に移動
				moveLeft(selectedIndex, webImages);
			}

				// 上
			else if (e.KeyCode == Keys.Up)
			{
				// 上スクロール
				if (e.Shift && !bMaximized)
				{
					scrollImage(0, -20);
					return;
				}
				// 上に移動
				moveUp(selectedIndex, webImages);
			}

				// 下
			else if (e.KeyCode == Keys.Down)
			{
				// 下スクロール
				if (e.Shift && !bMaximized)
				{
					scrollImage(0, 20);
					return;
				}
				// 下に移動
				moveDown(selectedIndex, webImages);
			}

				// スペースキー
			else if (e.KeyCode == Keys.Space)
			{
				// 保存候補を決める		
				toggleSavePicture(selectedIndex, webImages);
				drawImage(selectedIndex);
			}

				// Escキー、またはEnterキー
			else if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Enter)
			{
				// Alt+Enter never reaches this point, because ProcessCmdKey handles it first and
				// returns true.
				closeWindow();
			}

		}

		private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
		{
			// A double-click on the picture closes the window.
			if (e.Clicks == 2)
			{
				closeWindow();
			}

		}

		private void OriginalViewForm_SizeChanged(object sender, System.EventArgs e)
		{
			// Minimizing neither changes bMaximized nor redraws, so a later restore is compared
			// with the state before minimizing.
			if (this.WindowState == FormWindowState.Minimized)
				return;

			// 最大化から通常表示
			if (bMaximized && this.WindowState == FormWindowState.Normal)
			{
				bMaximized = false;

				int selIdx = parentViewer.getSelectedIndex();
				Image img = parentViewer.getWebImage()[selIdx].image;

				// The size is recomputed from the selected image before drawImage redraws at
				// normal size.
				this.Size = getDialogSize(img);

				this.drawImage(selIdx);
			}
			// 通常表示から最大化
			else if (!bMaximized && this.WindowState == FormWindowState.Maximized)
			{
				bMaximized = true;

				this.drawImage(parentViewer.getSelectedIndex());
			}
		}


		//-----------
		/// <summary>
		/// Dialogの最大化と通常表示の切り替え
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			switch (keyData)
			{
					// Alt+Enter
				case Keys.Enter | Keys.Alt:

					if (this.WindowState == FormWindowState.Maximized)
					{
						this.dialogNormalize();
					}
					else if (this.WindowState == FormWindowState.Normal)
					{
						this.dialogMaximize();
					}

					// Returning true marks Alt+Enter as handled, so OnKeyDown never sees it as
					// Enter and does not close the window.
					return true;
				default:
					return base.ProcessCmdKey(ref msg, keyData);
			}

		}


		private void OriginalViewForm_myMouseWheel(object sender, MouseEventArgs e)
		{
			int x = -panel1.AutoScrollPosition.X;
			// The wheel delta is subtracted: a delta of 120 moves the scroll position up by 120
			// pixels.
			int y = -panel1.AutoScrollPosition.Y - e.Delta;
			panel1.AutoScrollPosition = new Point(x, y);
		}


		Point mouseDownPos;

		private void pictureBox1_myMouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Middle) == MouseButtons.Middle)
			{
				// Both this point and the move points convert picture-box coordinates through the
				// form's PointToScreen, so their difference is still the distance the mouse moved.
				mouseDownPos = base.PointToScreen(new Point(e.X, e.Y));

			}
		}

		private void pictureBox1_myMouseMove(object sender, MouseEventArgs e)
		{

			Point newPos = base.PointToScreen(new Point(e.X, e.Y));

			if ((e.Button & MouseButtons.Middle) == MouseButtons.Middle)
			{


				// 画像が移動した時だけ
				if (mouseDownPos != newPos)
				{
					// Scrolls by the distance from the press point: dragging 10 pixels right of it
					// sets the scroll position 10 pixels further left.
					int x = -panel1.AutoScrollPosition.X - newPos.X + mouseDownPos.X;
					int y = -panel1.AutoScrollPosition.Y - newPos.Y + mouseDownPos.Y;
					panel1.AutoScrollPosition = new Point(x, y);
				}

			}
		}

		private void pictureBox1_Paint(object sender, PaintEventArgs e)
		{
		}

		private void contextMenu_Popup(object sender, EventArgs e)
		{
			// The maximize item's label follows the current window state.
			if(this.WindowState == FormWindowState.Maximized)
				menuItemDialogMaxMin.Text = "元のサイズに戻す(&R)\tAlt+Enter";
			else if(this.WindowState == FormWindowState.Normal)
				menuItemDialogMaxMin.Text = "最大化(&X)\tAlt+Enter";
		}

		private void menuItemNext_Click(object sender, EventArgs e)
		{
			WebImage[] webImages = parentViewer.getWebImage();		// 画像ターゲット
			int selectedIndex = parentViewer.getSelectedIndex();
			moveRight(selectedIndex, webImages);
		}

		private void menuItemPrev_Click(object sender, EventArgs e)
		{
			WebImage[] webImages = parentViewer.getWebImage();		// 画像ターゲット
			int selectedIndex = parentViewer.getSelectedIndex();
			moveLeft(selectedIndex, webImages);
		}

		private void menuItemSaveNotSave_Click(object sender, EventArgs e)
		{
			WebImage[] webImages = parentViewer.getWebImage();		// 画像ターゲット
			int selectedIndex = parentViewer.getSelectedIndex();
			toggleSavePicture(selectedIndex, webImages);
			// Redraws at once so the Saved or Candidate banner reflects the new state, as Space does.
			drawImage(selectedIndex);
		}

		private void menuItemClose_Click(object sender, EventArgs e)
		{
			closeWindow();
		}

		private void menuItemDialogMaxMin_Click(object sender, EventArgs e)
		{
			// Same toggle as Alt+Enter in ProcessCmdKey; a minimized form changes nothing.
			if(this.WindowState == FormWindowState.Maximized)
				this.dialogNormalize();
			else if(this.WindowState == FormWindowState.Normal)
				this.dialogMaximize();
		}

	


	}
}
