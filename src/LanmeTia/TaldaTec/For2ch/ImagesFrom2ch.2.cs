/*
 * Downloads a page as Shift_JIS text and pulls image links out of it for the IWebImage interface.
 * getImageUrlList calls readPage, scans the whole text with one regex and returns each distinct
 * link, rebuilt with a full scheme.
 */
using System;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;
using System.Text;
using lanmetia.taldatec.webimagelib;

namespace lanmetia.taldatec.for2ch
{
	public class ImagesFrom2ch : IWebImage
	{
		public ImagesFrom2ch()
		{
		}
	
		private static Encoding sjisEnc = Encoding.GetEncoding("Shift_JIS");

		/// <summary>
		/// ページの中身をすべて読み込むメソッド。
		/// </summary>
		/// <param name="url">読み込むウェブページのURL</param>
		public static string readPage(string url)
		{
			// An exception from the download or the read is not caught; it propagates after the
			// finally block closes what was opened.
			string result = "";
			WebClient web = null;
			Stream st = null;
			StreamReader sr = null;

			try
			{
				web = new WebClient();
				st = web.OpenRead(url);
				sr = new StreamReader(st, sjisEnc);
				result = sr.ReadToEnd();
			}
			finally
			{
				if (sr != null) sr.Close();
				if (st != null) st.Close();
				if (web != null) web.Dispose();
			}

			return result;
		}

		/// <summary>
		/// 引数で指定したWebページから
		/// 画像のURLを配列で返すメソッド
		/// </summary>
		/// <param name="url">ウェブページのURL</param>
		/// <returns>画像のURLの配列</returns>
		public string[] getImageUrlList(string url)
		{
			ArrayList images = new ArrayList();
			string imagePattern = "h?ttp://([#-9A-~?=:@]+\\.(?:jpeg|jpg|bmp|gif|png))";
			Regex regex = new Regex(imagePattern, RegexOptions.IgnoreCase);
			MatchCollection match = regex.Matches(readPage(url));
			// Matches are walked from last to first, so the returned array lists the page's images
			// in reverse. A link seen again is skipped, and only its position nearest the end is
			// kept.
			for (int n = match.Count - 1; n >= 0; n--)
			{
				string image = "http://" + match[n].Groups[1].Value;
				if (!images.Contains(image))	images.Add(image);
			}

			return (string[])images.ToArray(typeof(string));
		}
	}
}
