namespace lanmetia.taldatec.settings
{
	/// <summary>
	/// コンフィグレーションクラス
	/// </summary>
	public class ApplicationSetting
	{
		private string _rootPath;
		private int _saveDirUnit;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ApplicationSetting()
		{
			// An empty root path makes saveImages fall back to a relative "img" folder.
			_rootPath = "";
			// The default is 1, so new settings group saved images by month.
			_saveDirUnit = 1;
		}

		/// <summary>
		/// 保存ディレクトリ
		/// </summary>
		public string rootPath
		{
			get
			{
				return _rootPath;
			}
			set
			{
				_rootPath = value;
			}
		}

		/// <summary>
		/// 保存ディレクトリの区切り単位
		/// 0 : 日単位
		/// 1 : 月単位
		/// </summary>
		public int saveDirUnit
		{
			get
			{
				return _saveDirUnit;
			}
			set
			{
				_saveDirUnit = value;
			}
		}
	}
}
