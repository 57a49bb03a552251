namespace LanmeTia.TaldaTec.For2ch
{
	/// <summary>
	/// スレッドの情報を格納するクラス
	/// </summary>
	public class ThreadData
	{
		private string _id;
		private string _title;
		private bool _bDownloaded;

		/// <summary>
		/// スレッド番号
		/// </summary>
		public string id
		{
			get
			{
				return _id;
			}
		}

		/// <summary>
		/// スレッド名
		/// </summary>
		public string title
		{
			get
			{
				return _title;
			}
		}

		/// <summary>
		/// ダウンロードの判定用のフラグ
		/// </summary>
		public bool bDownloaded
		{
			get
			{
				return _bDownloaded;
			}
			set
			{
				_bDownloaded = value;
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="id"></param>
		/// <param name="title"></param>
		public ThreadData(string id, string title)
		{
			_id = id;
			_title = title;
			// A new thread always starts as not downloaded. Only the grid's double-click handler
			// sets this to true.
			_bDownloaded = false;
		}
	}
}
