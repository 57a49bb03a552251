/*
 * Edits the application's settings in a two-tab dialog: thumbnail width and height, the image save
 * folder and whether subfolders are made per day or per month. The settings live in one
 * ApplicationSetting object that is written to and read from an XML file with XmlSerializer. The
 * expected order is setSettingFileName, then loadSetting or createSettingFile, then
 * setPropsToDialog before the dialog is shown. On apply, buttonOK_Click resizes the main form's
 * thumbnail viewer, copies the controls back through setPropsToSettingClass and saves the file.
 * The getters let FormMain read the stored values without opening the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LanmeTia.TaldaTec.Settings;
using System.Xml.Serialization;
using System.IO;

namespace LanmeTia.TaldaTec.Forms
{
	/// <summary>
	/// オプション画面
	/// </summary>
	public class OptionForm : System.Windows.Forms.Form
	{
        private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TextBox textBoxSavePath;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Button buttonOpenFolerBrowser;
		private System.Windows.Forms.TabPage tabSave;
		private System.Windows.Forms.GroupBox groupSavePath;
		private System.Windows.Forms.TabPage tabDisplay;
		private System.Windows.Forms.RadioButton radioFolderDay;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.RadioButton radioFolderMonth;
        private System.Windows.Forms.GroupBox groupSaveDirUnit;
        private System.Windows.Forms.Label labelSaveDirUnitDay;
        private System.Windows.Forms.Label labelSaveDirUnitMonth;
        private System.Windows.Forms.GroupBox groupFileName;
        private System.Windows.Forms.RadioButton radioFileNameSequence;
		private System.Windows.Forms.RadioButton radioFileNameOriginal;
		private System.Windows.Forms.RadioButton radioFolderNone;
        private System.Windows.Forms.Label label1;
		/// <summary>
		/// Its 50..500 range, set in InitializeComponent, is what setPropsToDialog clamps against;
		/// nudThumbH has the same range.
		/// </summary>
		private System.Windows.Forms.NumericUpDown nudThumbW;
		private System.Windows.Forms.Label labelThumbW;
		private System.Windows.Forms.NumericUpDown nudThumbH;
		private System.Windows.Forms.Label labelThumbH;
		private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelDispThumb;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		// 共通のプロパティ情報を保存しておくクラス
        private ApplicationSetting appSettings = null;
		// フォーム全体に関するプロパティ
		private FormMain formMain = null;

		/// <summary>
		/// Both saveSetting and loadSetting use this path, so one file is written and read back.
		/// </summary>
		private string settingFileName = "";

		/// <summary>
		/// Only buttonOK_Click uses the form reference, to reach the thumbnail viewer; appSettings
		/// stays null until loadSetting or createSettingFile runs.
		/// </summary>
		public OptionForm(FormMain form)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// 自分をコントロールしてるFormMainを知る
			this.formMain = form;	
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true when called through Dispose(), so the designer components are
			// released only then and not from the finalizer.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabDisplay = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelDispThumb = new System.Windows.Forms.Label();
            this.nudThumbW = new System.Windows.Forms.NumericUpDown();
            this.nudThumbH = new System.Windows.Forms.NumericUpDown();
            this.labelThumbW = new System.Windows.Forms.Label();
            this.labelThumbH = new System.Windows.Forms.Label();
            this.tabSave = new System.Windows.Forms.TabPage();
            this.groupSavePath = new System.Windows.Forms.GroupBox();
            this.textBoxSavePath = new System.Windows.Forms.TextBox();
            this.buttonOpenFolerBrowser = new System.Windows.Forms.Button();
            this.groupSaveDirUnit = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.radioFolderNone = new System.Windows.Forms.RadioButton();
            this.labelSaveDirUnitDay = new System.Windows.Forms.Label();
            this.labelSaveDirUnitMonth = new System.Windows.Forms.Label();
            this.radioFolderMonth = new System.Windows.Forms.RadioButton();
            this.radioFolderDay = new System.Windows.Forms.RadioButton();
            this.groupFileName = new System.Windows.Forms.GroupBox();
            this.radioFileNameOriginal = new System.Windows.Forms.RadioButton();
            this.radioFileNameSequence = new System.Windows.Forms.RadioButton();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.tabDisplay.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudThumbW)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudThumbH)).BeginInit();
            this.tabSave.SuspendLayout();
            this.groupSavePath.SuspendLayout();
            this.groupSaveDirUnit.SuspendLayout();
            this.groupFileName.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabDisplay);
            this.tabControl.Controls.Add(this.tabSave);
            this.tabControl.Location = new System.Drawing.Point(8, 5);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(426, 240);
            this.tabControl.TabIndex = 0;
            // 
            // tabDisplay
            // 
            this.tabDisplay.Controls.Add(this.groupBox1);
            this.tabDisplay.Location = new System.Drawing.Point(4, 21);
            this.tabDisplay.Name = "tabDisplay";
            this.tabDisplay.Size = new System.Drawing.Size(418, 215);
            this.tabDisplay.TabIndex = 1;
            this.tabDisplay.Text = "表示";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelDispThumb);
            this.groupBox1.Controls.Add(this.nudThumbW);
            this.groupBox1.Controls.Add(this.nudThumbH);
            this.groupBox1.Controls.Add(this.labelThumbW);
            this.groupBox1.Controls.Add(this.labelThumbH);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(400, 56);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "サムネイルサイズ";
            // 
            // labelDispThumb
            // 
            this.labelDispThumb.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelDispThumb.Location = new System.Drawing.Point(304, 27);
            this.labelDispThumb.Name = "labelDispThumb";
            this.labelDispThumb.Size = new System.Drawing.Size(72, 16);
            this.labelDispThumb.TabIndex = 4;
            this.labelDispThumb.Text = "（50～500px）";
            // 
            // nudThumbW
            // 
            this.nudThumbW.Location = new System.Drawing.Point(56, 24);
            this.nudThumbW.Maximum = new System.Decimal(new int[] {
            500, 
            0, 
            0, 
            0});
            this.nudThumbW.Minimum = new System.Decimal(new int[] {
            50, 
            0, 
            0, 
            0});
            this.nudThumbW.Name = "nudThumbW";
            this.nudThumbW.Size = new System.Drawing.Size(48, 19);
            this.nudThumbW.TabIndex = 0;
            this.nudThumbW.Value = new System.Decimal(new int[] {
            50, 
            0, 
            0, 
            0});
            // 
            // nudThumbH
            // 
            this.nudThumbH.Location = new System.Drawing.Point(200, 24);
            this.nudThumbH.Maximum = new System.Decimal(new int[] {
            500, 
            0, 
            0, 
            0});
            this.nudThumbH.Minimum = new System.Decimal(new int[] {
            50, 
            0, 
            0, 
            0});
            this.nudThumbH.Name = "nudThumbH";
            this.nudThumbH.Size = new System.Drawing.Size(48, 19);
            this.nudThumbH.TabIndex = 1;
            this.nudThumbH.Value = new System.Decimal(new int[] {
            50, 
            0, 
            0, 
            0});
            // 
            // labelThumbW
            // 
            this.labelThumbW.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelThumbW.Location = new System.Drawing.Point(16, 26);
            this.labelThumbW.Name = "labelThumbW";
            this.labelThumbW.Size = new System.Drawing.Size(32, 14);
            this.labelThumbW.TabIndex = 2;
            this.labelThumbW.Text = "横幅";
            // 
            // labelThumbH
            // 
            this.labelThumbH.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelThumbH.Location = new System.Drawing.Point(160, 26);
            this.labelThumbH.Name = "labelThumbH";
            this.labelThumbH.Size = new System.Drawing.Size(32, 14);
            this.labelThumbH.TabIndex = 3;
            this.labelThumbH.Text = "縦幅";
            // 
            // tabSave
            // 
            this.tabSave.Controls.Add(this.groupSavePath);
            this.tabSave.Controls.Add(this.groupSaveDirUnit);
            this.tabSave.Controls.Add(this.groupFileName);
            this.tabSave.Location = new System.Drawing.Point(4, 21);
            this.tabSave.Name = "tabSave";
            this.tabSave.Size = new System.Drawing.Size(418, 215);
            this.tabSave.TabIndex = 0;
            this.tabSave.Text = "保存";
            // 
            // groupSavePath
            // 
            this.groupSavePath.Controls.Add(this.textBoxSavePath);
            this.groupSavePath.Controls.Add(this.buttonOpenFolerBrowser);
            this.groupSavePath.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupSavePath.ForeColor = System.Drawing.SystemColors.Highlight;
            this.groupSavePath.Location = new System.Drawing.Point(8, 8);
            this.groupSavePath.Name = "groupSavePath";
            this.groupSavePath.Size = new System.Drawing.Size(400, 64);
            this.groupSavePath.TabIndex = 0;
            this.groupSavePath.TabStop = false;
            this.groupSavePath.Text = "画像の保存先(&S)";
            // 
            // textBoxSavePath
            // 
            this.textBoxSavePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSavePath.Location = new System.Drawing.Point(8, 24);
            this.textBoxSavePath.Name = "textBoxSavePath";
            this.textBoxSavePath.Size = new System.Drawing.Size(352, 19);
            this.textBoxSavePath.TabIndex = 2;
            this.textBoxSavePath.Text = "";
            // 
            // buttonOpenFolerBrowser
            // 
            this.buttonOpenFolerBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpenFolerBrowser.Location = new System.Drawing.Point(368, 24);
            this.buttonOpenFolerBrowser.Name = "buttonOpenFolerBrowser";
            this.buttonOpenFolerBrowser.Size = new System.Drawing.Size(24, 19);
            this.buttonOpenFolerBrowser.TabIndex = 3;
            this.buttonOpenFolerBrowser.Text = "...";
            this.buttonOpenFolerBrowser.Click += new System.EventHandler(this.buttonOpenFolerBrowser_Click);
            // 
            // groupSaveDirUnit
            // 
            this.groupSaveDirUnit.Controls.Add(this.label1);
            this.groupSaveDirUnit.Controls.Add(this.radioFolderNone);
            this.groupSaveDirUnit.Controls.Add(this.labelSaveDirUnitDay);
            this.groupSaveDirUnit.Controls.Add(this.labelSaveDirUnitMonth);
            this.groupSaveDirUnit.Controls.Add(this.radioFolderMonth);
            this.groupSaveDirUnit.Controls.Add(this.radioFolderDay);
            this.groupSaveDirUnit.ForeColor = System.Drawing.SystemColors.Highlight;
            this.groupSaveDirUnit.Location = new System.Drawing.Point(8, 80);
            this.groupSaveDirUnit.Name = "groupSaveDirUnit";
            this.groupSaveDirUnit.Size = new System.Drawing.Size(400, 64);
            this.groupSaveDirUnit.TabIndex = 1;
            this.groupSaveDirUnit.TabStop = false;
            this.groupSaveDirUnit.Text = "作成するフォルダの単位(&U)";
            // 
            // label1
            // 
            this.label1.Enabled = false;
            this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label1.Location = new System.Drawing.Point(296, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 16);
            this.label1.TabIndex = 5;
            this.label1.Text = "(上記パスに格納)";
            // 
            // radioFolderNone
            // 
            this.radioFolderNone.Enabled = false;
            this.radioFolderNone.ForeColor = System.Drawing.SystemColors.MenuText;
            this.radioFolderNone.Location = new System.Drawing.Point(280, 16);
            this.radioFolderNone.Name = "radioFolderNone";
            this.radioFolderNone.Size = new System.Drawing.Size(80, 24);
            this.radioFolderNone.TabIndex = 4;
            this.radioFolderNone.Text = "作成しない";
            // 
            // labelSaveDirUnitDay
            // 
            this.labelSaveDirUnitDay.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelSaveDirUnitDay.Location = new System.Drawing.Point(24, 38);
            this.labelSaveDirUnitDay.Name = "labelSaveDirUnitDay";
            this.labelSaveDirUnitDay.Size = new System.Drawing.Size(104, 16);
            this.labelSaveDirUnitDay.TabIndex = 2;
            this.labelSaveDirUnitDay.Text = "(YYYYMMDD形式)";
            // 
            // labelSaveDirUnitMonth
            // 
            this.labelSaveDirUnitMonth.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelSaveDirUnitMonth.Location = new System.Drawing.Point(160, 38);
            this.labelSaveDirUnitMonth.Name = "labelSaveDirUnitMonth";
            this.labelSaveDirUnitMonth.Size = new System.Drawing.Size(104, 16);
            this.labelSaveDirUnitMonth.TabIndex = 3;
            this.labelSaveDirUnitMonth.Text = "(YYYYMM形式)";
            // 
            // radioFolderMonth
            // 
            this.radioFolderMonth.ForeColor = System.Drawing.SystemColors.MenuText;
            this.radioFolderMonth.Location = new System.Drawing.Point(144, 16);
            this.radioFolderMonth.Name = "radioFolderMonth";
            this.radioFolderMonth.Size = new System.Drawing.Size(64, 24);
            this.radioFolderMonth.TabIndex = 1;
            this.radioFolderMonth.Text = "月単位";
            // 
            // radioFolderDay
            // 
            this.radioFolderDay.ForeColor = System.Drawing.SystemColors.MenuText;
            this.radioFolderDay.Location = new System.Drawing.Point(8, 16);
            this.radioFolderDay.Name = "radioFolderDay";
            this.radioFolderDay.Size = new System.Drawing.Size(64, 24);
            this.radioFolderDay.TabIndex = 0;
            this.radioFolderDay.Text = "日単位";
            // 
            // groupFileName
            // 
            this.groupFileName.Controls.Add(this.radioFileNameOriginal);
            this.groupFileName.Controls.Add(this.radioFileNameSequence);
            this.groupFileName.Enabled = false;
            this.groupFileName.ForeColor = System.Drawing.SystemColors.Highlight;
            this.groupFileName.Location = new System.Drawing.Point(8, 152);
            this.groupFileName.Name = "groupFileName";
            this.groupFileName.Size = new System.Drawing.Size(400, 56);
            this.groupFileName.TabIndex = 2;
            this.groupFileName.TabStop = false;
            this.groupFileName.Text = "ファイル名(&F)";
            // 
            // radioFileNameOriginal
            // 
            this.radioFileNameOriginal.ForeColor = System.Drawing.SystemColors.WindowText;
            this.radioFileNameOriginal.Location = new System.Drawing.Point(144, 21);
            this.radioFileNameOriginal.Name = "radioFileNameOriginal";
            this.radioFileNameOriginal.TabIndex = 1;
            this.radioFileNameOriginal.Text = "元のファイル名";
            // 
            // radioFileNameSequence
            // 
            this.radioFileNameSequence.ForeColor = System.Drawing.SystemColors.WindowText;
            this.radioFileNameSequence.Location = new System.Drawing.Point(8, 21);
            this.radioFileNameSequence.Name = "radioFileNameSequence";
            this.radioFileNameSequence.TabIndex = 0;
            this.radioFileNameSequence.Text = "連番";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(282, 256);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(72, 24);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "適用";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(362, 256);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(72, 24);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "キャンセル";
            // 
            // OptionForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(442, 288);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "OptionForm";
            this.Text = "オプション";
            this.tabControl.ResumeLayout(false);
            this.tabDisplay.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudThumbW)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudThumbH)).EndInit();
            this.tabSave.ResumeLayout(false);
            this.groupSavePath.ResumeLayout(false);
            this.groupSaveDirUnit.ResumeLayout(false);
            this.groupFileName.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion


		/// <summary>
		/// ダイアログに必要なデータを設定する
		/// </summary>
		public void setPropsToDialog()
		{
			// Image保存ディレクトリの表示
			textBoxSavePath.Text = appSettings.rootPath;

			// ルート下のフォルダの単位
			if ( appSettings.saveDirUnit == 0 )
			{
				// Only 0 selects the day radio. Any other stored value, including ones outside
				// 0/1, shows as month. radioFolderNone is never selected here.
				this.radioFolderDay.Checked = true;
			}
			else
			{
				this.radioFolderMonth.Checked = true;
			}
			// NumericUpDown.Value throws if it is set outside Minimum..Maximum, so a hand-edited
			// thumbW is clamped to 50..500 first. For example, 30 shows as 50 and 800 shows as
			// 500.
			if ( appSettings.thumbW < nudThumbW.Minimum )
			// サムネイルサイズがコントロールの値範囲外だったら
			{
				nudThumbW.Value = nudThumbW.Minimum;
			}
			else if ( appSettings.thumbW > nudThumbW.Maximum )
			{
				nudThumbW.Value = nudThumbW.Maximum;
			}
			else
			{
				nudThumbW.Value = appSettings.thumbW;
			}
			// Same clamp for the height. The clamped value is written back to the settings on the
			// next apply.
			if ( appSettings.thumbH < nudThumbH.Minimum )
			// サムネイルサイズがコントロールの値範囲外だったら
			{
				nudThumbH.Value = nudThumbH.Minimum;
			}
			else if ( appSettings.thumbH > nudThumbH.Maximum )
			{
				nudThumbH.Value = nudThumbH.Maximum;
			}
			else
			{
				nudThumbH.Value = appSettings.thumbH;
			}
			// ここまで
		}

		/// <summary>
		/// OptionFormから取得したパラメータをグローバルの設定をもつ
		/// ApplicationSetting内部に設定する
		/// </summary>
		public void setPropsToSettingClass()
		{
			// Image保存ディレクトリ
			appSettings.rootPath = textBoxSavePath.Text;
			
			// ルート下のフォルダの単位
			if ( radioFolderDay.Checked == true )
			{
				// 0 means day folders (YYYYMMDD) and 1 means month folders (YYYYMM). These values
				// must stay in line with setPropsToDialog.
				appSettings.saveDirUnit = 0;
			}
			else
			{
				// Any state without the day radio checked stores 1. For example, if the dialog is
				// shown without setPropsToDialog, no radio is checked and month is saved.
				appSettings.saveDirUnit = 1;
			}

			// サムネイルサイズ
			appSettings.thumbW = (int)nudThumbW.Value;
			// The cast drops any fraction. The controls keep whole values within 50..500, so the
			// result fits in an int.
			appSettings.thumbH = (int)nudThumbH.Value;
		}

		/// <summary>
		/// Loading does not fill the controls. Without an earlier setPropsToDialog they show the
		/// designer values: an empty path and 50x50.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
        }

        /// <summary>
        /// FolderBrowserを開くためのボタンをクリックし、その結果をset
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void buttonOpenFolerBrowser_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog1.Description = "イメージの保存先";
			
			// ShowDialog blocks until the folder dialog closes. Cancel leaves the text box as it
			// was.
			if ( folderBrowserDialog1.ShowDialog() == DialogResult.OK )
			{
				// The chosen folder only goes into the text box. It reaches appSettings when apply
				// runs setPropsToSettingClass.
				textBoxSavePath.Text = folderBrowserDialog1.SelectedPath;
			}
		}

        /// <summary>
        /// OptionFormの適用ボタンのタッチ時に各プロパティをFormMain側に適応する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// The grid is resized straight from the controls before the settings object is
			// updated. A failure in saving therefore leaves the new size on screen but not on
			// disk.
			ThumbViewer thumbViewerControl1 = this.formMain.getThumbViewerControlInstance();
			// These values come from the controls, so they are already within 50..500 and need no
			// clamp here.
			int thumbW = (int)nudThumbW.Value;
			int thumbH = (int)nudThumbH.Value;

			thumbViewerControl1.setThumbSize( thumbW, thumbH );
			// Rows and columns depend on the thumbnail size, so they are recalculated after
			// setThumbSize and before the repaint.
			thumbViewerControl1.updateRowsCols();
			thumbViewerControl1.Invalidate();

			// Settingに反映と保存
			setPropsToSettingClass();
			// The return value is not checked. A failure to write the file comes out of this
			// handler as an exception.
			saveSetting();
		}

        /// <summary>
        /// 現在の設定をフィールド変数settingFileの名前でファイルに保存
        /// </summary>
		public bool saveSetting() {
			// ファイル名を設定
			XmlSerializer serializer = new XmlSerializer( typeof (ApplicationSetting) );
			// FileMode.Create truncates an existing settings file and rewrites it whole.
			// setSettingFileName must be called before saving or loading.
			using ( FileStream fs = new FileStream( settingFileName, FileMode.Create ) )
				serializer.Serialize( fs, appSettings );

			// The result is true on every path that returns; failures show only as exceptions from
			// FileStream or Serialize.
			return true;
		}

        /// <summary>
        /// 現在の設定を一時記録したフィールドsettingsをファイルから取得
        /// </summary>
		public bool loadSetting()
		{
			// The serializer is built before the existence check, so it is made even when no file
			// is found.
			XmlSerializer serializer = new XmlSerializer( typeof (ApplicationSetting) );

			// A missing file returns false and leaves appSettings unchanged, so the caller can
			// fall back to createSettingFile.
			if ( System.IO.File.Exists( this.settingFileName ) )
			{
				// appSettings is replaced only after a full deserialize; a malformed file throws
				// first.
				using ( FileStream fs = new FileStream( this.settingFileName, FileMode.Open ) )
					this.appSettings = (ApplicationSetting) serializer.Deserialize( fs );
				return true;
			}
			return false;
		}

        /// <summary>
        /// 現在の設定を空の状態で初期化
        /// </summary>
		public bool createSettingFile()
		{
			// This only creates settings when none are loaded, so it never overwrites settings
			// read by loadSetting. It returns false if settings already exist.
			if ( this.appSettings == null )
			{
				this.appSettings = new ApplicationSetting();
				return true;
			}
			return false;
		}

		public bool defaultSetting()
		{
			return true;
		}

        /// <summary>
        /// 設定したファイルのファイル名を格納
        /// </summary>
		/// <param name="settingFile">設定ファイルのファイル名</param>
		public void setSettingFileName( string settingFile )
		{
			// Only the name is stored; the path is not checked until the file is opened.
			this.settingFileName = settingFile;
		}


		/// <summary>
		/// FormMainの初期化処理などで必要となったルートディレクトリのパスを取得
		/// </summary>
		public string getRootPath()
		{
			// appSettings must be set by loadSetting or createSettingFile first, or this throws
			// NullReferenceException. The same holds for the other getters and for
			// setPropsToDialog.
			return this.appSettings.rootPath;
		}
		
		/// <summary>
		/// FormMainの初期化処理などで必要となった
		/// ルートディレクトリ配下のフォルダ作成時にの単位を取得
		/// </summary>
		public int getSaveDirUnit()
		{
			// The value is returned as stored in the XML, with no mapping to 0 or 1.
			return this.appSettings.saveDirUnit;
		}

		/// <summary>
		/// FormMainの初期化で使用するThumbViewerのサムネイルサイズを取得
		/// </summary>
		public System.Drawing.Size getThumbSize()
		{
			// The values are returned as stored, without the 50..500 clamp applied in the dialog.
			return new System.Drawing.Size( this.appSettings.thumbW, this.appSettings.thumbH );
		}
	}
}
