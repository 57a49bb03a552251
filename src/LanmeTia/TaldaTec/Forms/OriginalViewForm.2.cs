/*
 * Shows one of a ThumbViewer's images at full size in its own window and lets the keyboard step
 * through the viewer's images. Images are fetched from the viewer by index. Arrow keys call
 * drawImage and then changeSelectedImage, so the viewer's selection follows what this window
 * shows. Painting reads that selection back from the viewer to decide whether to draw a Save
 * banner over the picture.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace lanmetia.taldatec.forms
{
	public class OriginalViewForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Supplies the image list, selected index and grid size, which every handler below reads
		/// fresh from the viewer.
		/// </summary>
		private ThumbViewer parentViewer = null;

		/// <summary>
		/// インスタンスを初期化します
		/// </summary>
		public OriginalViewForm(ThumbViewer thumbViewer)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			parentViewer = thumbViewer;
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
		/// このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.pictureBox1.Enabled = false;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(296, 268);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// OriginalViewForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "OriginalViewForm";
			this.Text = "OriginalViewForm";
			this.ResumeLayout(false);

		}
		#endregion

		public void drawImage(int index)
		{
			webimagelib.WebImage[] webImages = parentViewer.getWebImage();
			if (index < 0 || index >= webImages.Length) return;
			System.Drawing.Image image = webImages[index].getImage();
			pictureBox1.Image = image;
			
			//表示位置・サイズの決定。
			int screenW = Screen.GetBounds(this).Width;
			int screenH = Screen.GetBounds(this).Height;
			// The picture box is anchored on all sides, so form size minus box size is the frame.
			// For example, a 300-wide form around a 296-wide box gives 4, and a 640-wide image
			// then makes the form 644 wide.
			int windowPaddingW = this.Width - pictureBox1.Width;
			int windowPaddingH = this.Height - pictureBox1.Height;

			this.Width = image.Width + windowPaddingW;
			// Only the height is capped at the screen height; the width follows the image.
			if (image.Height + windowPaddingH > screenH)
				this.Height = screenH;
			else
				this.Height = image.Height + windowPaddingH;

			// For example, a 640×480 picture shows "TaldaTec. - <url> (640×480)" in the caption.
			Text = string.Format("{0} - {1} ({2}×{3})", "TaldaTec.", webImages[index].getImageURL(), image.Width, image.Height);
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Clicks == 2)
			{
				this.Dispose();
				this.Close();
			}
			base.OnMouseDown(e);
		}

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown(e);

			webimagelib.WebImage[] webImages = parentViewer.getWebImage();
			int selectedIndex = parentViewer.getSelectedIndex();
			if (e.KeyCode == Keys.Right)
			{
				// Unlike the viewer, Left and Right here cross row ends. With 3 columns, Right
				// from index 2 shows index 3.
				if (selectedIndex >= 0 && selectedIndex < webImages.Length - 1)
				{
					drawImage(selectedIndex + 1);
					// The viewer's selection must change before Invalidate, because OnPaint reads
					// the selected index from the viewer to choose whether to draw the banner.
					parentViewer.changeSelectedImage(selectedIndex + 1);
					this.Invalidate();
				}
			}
			else if (e.KeyCode == Keys.Left)
			{
				if (selectedIndex > 0 && selectedIndex < webImages.Length)
				{
					drawImage(selectedIndex - 1);
					parentViewer.changeSelectedImage(selectedIndex - 1);
					this.Invalidate();
				}
			}
			else if (e.KeyCode == Keys.Up)
			{
				// Stepping by cols moves one grid row; with 3 columns, Up from index 4 shows index
				// 1.
				int cols = parentViewer.getCols();
				int row = selectedIndex / cols; //現在の行番号 行番号は0ベース
				if (row > 0)
				{
					drawImage(selectedIndex - cols);
					parentViewer.changeSelectedImage(selectedIndex - cols);
					this.Invalidate();
				}
			}
			else if (e.KeyCode == Keys.Down)
			{
				int cols = parentViewer.getCols();
				int rows = parentViewer.getRows();
				int row = selectedIndex / cols; //現在の行番号 行番号は0ベース
				if (row < rows && selectedIndex + cols < webImages.Length)
				{
					drawImage(selectedIndex + cols);
					parentViewer.changeSelectedImage(selectedIndex + cols);
					this.Invalidate();
				}
			}
			else if (e.KeyCode == Keys.Space)
			{
				// Re-selecting the same index makes the viewer repaint that cell's pink mark, and
				// Invalidate redraws this window's banner.
				webImages[selectedIndex].toggleSavePic();
				parentViewer.changeSelectedImage(selectedIndex);
				this.Invalidate();
			}
			else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				this.Dispose();
				this.Close();
			}
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);

			// The picture is repainted at once so that the banner drawn below is not painted over
			// afterwards.
			pictureBox1.Refresh();

			webimagelib.WebImage[] webImages = parentViewer.getWebImage();
			int selectedIndex = parentViewer.getSelectedIndex();
			if (webImages[selectedIndex].isSavePic())
			{
				//「保存」と描く。
				Graphics g = pictureBox1.CreateGraphics();

				int x = 0;
				int y = 0;
				int w = webImages[selectedIndex].getImage().Width;
				int h = 22;
				// The banner is a 22-pixel strip across the top, as wide as the image.
				g.FillRectangle(Brushes.Pink, x, y, w, h);
				Font font = new Font("Ariel", 14);
				g.DrawString("Save", font, Brushes.Blue, x, y);
				font.Dispose();
				g.Dispose();
			}
		}
	}
}
