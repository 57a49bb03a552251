/*
 * Holds four read/write settings: a root path, a save-folder unit, and a thumbnail width and
 * height.
 */
using System.Timers;
using System.Windows.Forms;



namespace LanmeTia.TaldaTec.Settings
{
	public class ApplicationSetting
	{
		private string _rootPath;
		private int _saveDirUnit;
		private int _thumbW;
		private int _thumbH;
	
		/// <summary>
		/// rootPath starts empty and saveDirUnit at 1, while thumbW and thumbH stay 0 until set.
		/// </summary>
		public ApplicationSetting()
		{
			_rootPath = "";
			_saveDirUnit = 1;
		}

		public string rootPath
		{
			set{
				_rootPath = value;
			}
			get{
				return _rootPath;
			}
		}


		public int saveDirUnit
		{
			set{
				_saveDirUnit = value;
			}
			get{
				return _saveDirUnit;
			}
		}

		public int thumbW
		{
			set{
				_thumbW = value;
			}
			get{
				return _thumbW;
			}
		}

		public int thumbH
		{
			set{
				_thumbH = value;
			}
			get{
				return _thumbH;
			}
		}
	}
}
