/*
 * Lays out thumbnails in a vertically scrolling grid, tracks one selected cell and a save mark per
 * image, and opens an OriginalViewForm for the selection. Add scales each image into a 160×120
 * cell and appends it. updateRowsCols recomputes columns, rows and scroll height when the list or
 * width changes. Clicks, arrow keys and the context menu all go through changeSelectedImage.
 * OriginalViewForm reads the list and grid through the public getters and moves the selection back
 * through changeSelectedImage.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace lanmetia.taldatec.forms
{
	public class ThumbViewer : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// List position is the grid index: row = index / cols and column = index % cols.
		/// </summary>
		private ArrayList aryWebImage = new ArrayList();

		private const int thumbWidth = 160; //サムネイルの幅
		private const int thumbHeight = 120; //サムネイルの高さ
		private Pen framePen = new Pen(Color.Black, 2);
		private Pen frameSelectedPen = new Pen(Color.Blue, 2);
		private const int paddingWidth = 10; //サムネイル間の左右空白の幅
		private const int paddingHeight = 10; //サムネイル間の上下空白の幅
		private int cols; //一行あたりの列数
		private int rows; //行数
		private int selectedIndex;
		private string htmlUrl = "";
		
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuOpenOriginal;
		private System.Windows.Forms.MenuItem menuSaveNonSave;

		public ThumbViewer()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			selectedIndex = -1;

			updateRowsCols();
		}

		/// <summary>
		/// 一行あたりの個数など、表示形式を決定する。
		/// </summary>
		private void updateRowsCols()
		{
			if (ClientSize.Width <= 0) return;

			// Adding one padding to the width lets the last cell go without its trailing gap. For
			// example, a 520-pixel client gives 530 / 170 = 3 columns.
			cols = (this.ClientSize.Width + paddingWidth) / (thumbWidth + paddingWidth);
			if (cols == 0) cols = 1;
			// Rows round up, so 7 images in 3 columns give 3 rows and a 390-pixel scroll height.
			rows = aryWebImage.Count / cols;
			if (aryWebImage.Count % cols > 0)
				rows++;

			int scrollHeight = rows * (thumbHeight + paddingHeight) ;
			AutoScrollMinSize = new Size(0, scrollHeight); //縦スクロールバーだけ。
		}

		public void Add(webimagelib.WebImage webImage)
		{
			System.Drawing.Image img = webImage.getImage();
			Bitmap bmp;
			// Scales the longer side to the cell size and keeps the aspect ratio. For example,
			// 800×600 becomes 160×120 and 300×600 becomes 60×120; the shorter side keeps at least
			// one pixel, so 800×1 becomes 160×1.
			if (img.Width > img.Height)
				bmp = new Bitmap(img, thumbWidth, Math.Max(1, thumbWidth * img.Height / img.Width));
			else
				bmp = new Bitmap(img, Math.Max(1, thumbHeight * img.Width / img.Height), thumbHeight);

			webImage.setThumbBitmap(bmp);
			aryWebImage.Add(webImage);
			updateRowsCols();

			// Only the new cell is drawn right away, not the whole control.
			using (Graphics g = this.CreateGraphics())
				drawOne(g, aryWebImage.Count - 1);

		}

		public void drawOne(Graphics g, int index)
		{
			int col = index % cols; //列番号
			int row = index / cols; //行番号
			System.Drawing.Image img = ((webimagelib.WebImage)aryWebImage[index]).getThumbBitmap();
			int x = (thumbWidth + paddingWidth) * col;
			// AutoScrollPosition.Y is zero or negative, so scrolling down shifts cells up. With 3
			// columns, index 4 sits at x 170 and y 130 plus that offset.
			int y = (thumbHeight + paddingHeight) * row + AutoScrollPosition.Y; //縦スクロールバーの位置に合わせておく。
			if (((webimagelib.WebImage)aryWebImage[index]).isSavePic())
				g.FillRectangle(Brushes.Pink, x, y, thumbWidth, thumbHeight);
			drawImageCenter(g, img, x, y, thumbWidth, thumbHeight);
			Pen pen = (this.selectedIndex == index) ? this.frameSelectedPen : this.framePen;
			g.DrawRectangle(pen,x,y,thumbWidth,thumbHeight);
		}

		private void drawImageCenter(Graphics g, Image image, int x, int y, int w, int h)
		{
			//まず、縮尺率を計算する。
			//幅と高さとのうち、比率を合わせる必要があるのは小さい方。

			float mW = (float)w / image.Width;
			float mH = (float)h / image.Height;
			// The smaller factor fits the whole image in the cell. A 60×120 thumbnail in a 160×120
			// cell keeps scale 1 and is drawn 50 pixels in from the left.
			float scale = Math.Min(mW, mH);

			float newW = image.Width * scale;
			float newH = image.Height * scale;
			g.DrawImage(image, x + (w-newW)/2, y + (h-newH)/2, newW, newH);
		}

		public void changeSelectedImage(int newSelectedIndex)
		{
			// Both cells are drawn while selectedIndex still holds the old value. The final frame
			// colours come from the repaint queued by Invalidate, which runs after the assignment
			// below.
			Graphics g = CreateGraphics();
			if (selectedIndex != -1)
				drawOne(g, selectedIndex);
			drawOne(g, newSelectedIndex);
			g.Dispose();
			Invalidate();
			selectedIndex = newSelectedIndex;
		}

		protected void openOriginalViewForm()
		{
			if (selectedIndex < 0)
				return;
			OriginalViewForm ff = new OriginalViewForm(this);
			ff.drawImage(selectedIndex);
			ff.Show();
		}

		//Save状態になっている部分だけを配列にして返す。
		public webimagelib.WebImage[] getSaveImages()
		{
			ArrayList aryReturn = new ArrayList();
			foreach(webimagelib.WebImage webImage in aryWebImage)
			{
				if (webImage.isSavePic())
					aryReturn.Add(webImage);
			}
			return (webimagelib.WebImage[])aryReturn.ToArray(typeof(webimagelib.WebImage));
		}

		public void startDownload(string url)
		{
			htmlUrl = url;
			// Each call flips the parent form's background between the system Control colour and
			// that colour with red raised by one.
			Color color = this.ParentForm.BackColor;
			this.ParentForm.BackColor = (color == Color.FromKnownColor(KnownColor.Control)) ? Color.FromArgb(color.R + 1, color.G, color.B) : Color.FromKnownColor(KnownColor.Control);
		}

		private void changeSaveStatus()
		{
			if (selectedIndex < 0)
				return;
			// The copy holds the same WebImage objects, so toggling through it changes the listed
			// item.
			webimagelib.WebImage[] webImages = (webimagelib.WebImage[])aryWebImage.ToArray(typeof(webimagelib.WebImage));
			webImages[selectedIndex].toggleSavePic();
			changeSelectedImage(selectedIndex);
		}

		public int getSelectedIndex()
		{
			return selectedIndex;
		}

		/// <summary>
		/// 座標に対応する候補を返す。
		/// -1は存在しないという意味。
		/// </summary>
		private int getSelectedIndex(int x, int y)
		{
			// A click in the gap right of a cell counts for that cell. With 3 columns, scroll
			// offset -130, x 175 and y 140 give index 7. A point past the last image gives -1.
			int col = x / (thumbWidth + paddingWidth);
			if (col >= cols)
				return -1;
			int row = (y - AutoScrollPosition.Y) / (thumbHeight + paddingHeight);
			int index = row * cols + col;
			if (index > aryWebImage.Count - 1)
				index = -1;
			return index;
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
			return thumbWidth;
		}

		public int getThumbHeight()
		{
			return thumbHeight;
		}

		public webimagelib.WebImage[] getWebImage()
		{
			return (webimagelib.WebImage[])aryWebImage.ToArray(typeof(webimagelib.WebImage));
		}

		public string getHtmlUrl()
		{
			return htmlUrl;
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
				framePen.Dispose();
				frameSelectedPen.Dispose();
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuOpenOriginal = new System.Windows.Forms.MenuItem();
			this.menuSaveNonSave = new System.Windows.Forms.MenuItem();
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuOpenOriginal,
																						 this.menuSaveNonSave});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// menuOpenOriginal
			// 
			this.menuOpenOriginal.Index = 0;
			this.menuOpenOriginal.Text = "原寸大で開く(&O)\t左ダブルクリック";
			this.menuOpenOriginal.Click += new System.EventHandler(this.menuOpenOriginal_Click);
			// 
			// menuSaveNonSave
			// 
			this.menuSaveNonSave.Index = 1;
			this.menuSaveNonSave.Text = "保存・非保存を切り替える(&S)\tSpace";
			this.menuSaveNonSave.Click += new System.EventHandler(this.menuSaveNonSave_Click);
			// 
			// ThumbViewer
			// 
			this.ContextMenu = this.contextMenu1;
			this.Name = "ThumbViewer";
			this.Size = new System.Drawing.Size(150, 130);

		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			int h = thumbHeight + paddingHeight;
			// Only rows crossing the clip are drawn. With offset -260 and a clip of height 266
			// from 0, rows 2 to 4 are drawn, which is indices 6 to 14 with 3 columns, capped at
			// the count.
			int top_row = (-AutoScrollPosition.Y + e.ClipRectangle.Y) / h;
			int bottom_row = (-AutoScrollPosition.Y + e.ClipRectangle.Y + e.ClipRectangle.Height) / h + 1;
			
			for (int i = top_row * cols; i < Math.Min(bottom_row * cols, aryWebImage.Count); i++)
			{
				drawOne(e.Graphics, i);
			}
		}

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize (e);
			updateRowsCols();
			base.Invalidate();
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Any mouse button selects, so a right click selects the cell that the context menu
			// then acts on.
			int newIndex = getSelectedIndex(e.X, e.Y);
			if (newIndex < 0)
				return;

			if (newIndex != selectedIndex)
				changeSelectedImage(newIndex);

			if (e.Clicks == 2)
				openOriginalViewForm();
		}

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown(e);

			webimagelib.WebImage[] webImages = (webimagelib.WebImage[])aryWebImage.ToArray(typeof(webimagelib.WebImage));
			if (e.KeyCode == Keys.Enter)
			{
				openOriginalViewForm();
			}
			else if (e.KeyCode == Keys.Right)
			{
				if (selectedIndex < webImages.Length - 1)
					changeSelectedImage(selectedIndex + 1);
			}
			else if (e.KeyCode == Keys.Left)
			{
				//行の先頭でないことを確認。
				int col = selectedIndex % cols;
				if (col > 0)
					changeSelectedImage(selectedIndex - 1);
			}
			else if (e.KeyCode == Keys.Up)
			{
				int row = selectedIndex / cols; //現在の行番号 行番号は0ベース
				if (row > 0)
					changeSelectedImage(selectedIndex - cols);
			}
			else if (e.KeyCode == Keys.Down)
			{
				int row = selectedIndex / cols; //現在の行番号 行番号は0ベース
				// Down needs a cell directly below, so it stays put above the empty part of a
				// partly filled last row.
				if (row < rows && selectedIndex + cols < webImages.Length)
					changeSelectedImage(selectedIndex + cols);
			}
			else if (e.KeyCode == Keys.Space)
			{
				changeSaveStatus();
			}
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Arrow keys would otherwise move focus; marking them as input keys delivers them to
			// OnKeyDown.
			switch (keyData) {
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		private void contextMenu1_Popup(object sender, System.EventArgs e)
		{
			Point mousePos = Control.MousePosition;

			//クライアント座標に変換する
			Point ptClient = contextMenu1.SourceControl.PointToClient(mousePos);
			
			// The items are enabled only over a thumbnail, but their actions use selectedIndex.
			int index = getSelectedIndex(ptClient.X, ptClient.Y);
			for (int i=0; i<this.contextMenu1.MenuItems.Count; i++)
				this.contextMenu1.MenuItems[i].Enabled = (index >= 0);
		}

		private void menuOpenOriginal_Click(object sender, System.EventArgs e)
		{
			openOriginalViewForm();
		}

		private void menuSaveNonSave_Click(object sender, System.EventArgs e)
		{
			changeSaveStatus();
		}
	}
}
