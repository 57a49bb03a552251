/*
 * Shows the image save settings in a dialog and stores them as XML. A caller passes in an
 * ApplicationSetting through setSettingInstance. OnLoad then copies its rootPath and saveDirUnit
 * into the controls. The apply button copies them back and serializes the object to the settings
 * file, replacing it. loadSetting reads the same file back and returns null when it is absent.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using lanmetia.taldatec.settings;
using System.IO;
using System.Xml.Serialization;

namespace lanmetia.taldatec.forms
{
	/// <summary>
	/// OptionForm の概要の説明です。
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
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only setSettingInstance fills this field, so that call must come before the form loads,
		/// because OnLoad reads its fields.
		/// </summary>
		private ApplicationSetting appSettings = null;
		/// <summary>
		/// This is a relative name, so FileStream resolves it against the process's current
		/// directory.
		/// </summary>
		private const string SETTING_FILE = "TaldaTec.settings";

		public OptionForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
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
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabDisplay = new System.Windows.Forms.TabPage();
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
			this.tabSave.SuspendLayout();
			this.groupSavePath.SuspendLayout();
			this.groupSaveDirUnit.SuspendLayout();
			this.groupFileName.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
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
			this.tabDisplay.Location = new System.Drawing.Point(4, 21);
			this.tabDisplay.Name = "tabDisplay";
			this.tabDisplay.Size = new System.Drawing.Size(418, 215);
			this.tabDisplay.TabIndex = 1;
			this.tabDisplay.Text = "表示";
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
			this.textBoxSavePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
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
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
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
			this.tabSave.ResumeLayout(false);
			this.groupSavePath.ResumeLayout(false);
			this.groupSaveDirUnit.ResumeLayout(false);
			this.groupFileName.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 設定をダイアログに表示する
		/// </summary>
		private void setPropsToDialog()
		{
			this.textBoxSavePath.Text = appSettings.rootPath;
			// A saveDirUnit of 0 checks the day button; any other value, such as 1 or 5, checks
			// the month button.
			if( appSettings.saveDirUnit == 0 ) radioFolderDay.Checked = true;
			else radioFolderMonth.Checked = true;
		}
		/// <summary>
		/// ダイアログの設定をsetting クラスに入力する
		/// </summary>
		private void setPropsToSettingClass()
		{
			appSettings.rootPath = this.textBoxSavePath.Text;
			// Only 0 or 1 is written back; the "none" button is disabled, so an unchecked day
			// button always means 1.
			if( radioFolderDay.Checked ) appSettings.saveDirUnit = 0;
			else appSettings.saveDirUnit = 1;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			setPropsToDialog();
		}

		private void buttonOpenFolerBrowser_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog1.Description = "イメージの保存先";
			// On cancel the text box keeps its previous path.
			if( folderBrowserDialog1.ShowDialog() == DialogResult.OK )
				this.textBoxSavePath.Text = folderBrowserDialog1.SelectedPath;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// The controls are copied into appSettings before serializing, so the file matches the
			// dialog; the button's DialogResult then closes the form.
			setPropsToSettingClass();
			saveSetting();
		}

		public bool saveSetting() {
			XmlSerializer sz = new XmlSerializer(typeof(ApplicationSetting) );
			// FileMode.Create truncates an existing file; I/O or serializer exceptions propagate,
			// so true is returned only on success.
			using (FileStream fs = new FileStream(SETTING_FILE, FileMode.Create))
				sz.Serialize(fs , appSettings);
			return true;
		}

		public ApplicationSetting loadSetting() {
			XmlSerializer sz = new XmlSerializer(typeof(ApplicationSetting) );
			// A missing file yields null rather than defaults, so callers must handle that case.
			if (File.Exists(SETTING_FILE)) {
				using (FileStream fs = new FileStream(SETTING_FILE, FileMode.Open ))
					return (ApplicationSetting) sz.Deserialize(fs);
			} else return null;
		}

		public void setSettingInstance( ApplicationSetting settings) {
			appSettings = settings;
		}
	}
}
