using System;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;
using LanmeTia.TaldaTec.Images;
using LanmeTia.Lib.Forms;


namespace LanmeTia.TaldaTec.For2ch
{
	public class ImagesFrom2ch : LanmeTia.TaldaTec.Images.IWebImage
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImagesFrom2ch()
		{
		}

		/// <summary>
		/// 指定されたURLのHTMLから画像のURL一覧を取得
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public string[] getImageUrlList(string url)
		{
			ArrayList aryImageUrl = new ArrayList();
			string ptLink = @"h?ttp://([#-9A-~?=:@]+\.(?:jpeg|jpg|bmp|gif|png))";
			Regex reLink = new Regex(ptLink, RegexOptions.IgnoreCase);
			MatchCollection mcLink = reLink.Matches(Lib.Net.WebDownload.downloadHtml(url));
			// Matches are walked from last to first, so the result lists URLs in reverse page
			// order, and a repeated link sits where its last occurrence falls.
			for(int m=mcLink.Count-1;m>=0;m--)
			{
				string strImageUrl = ("http://" + mcLink[m].Groups[1].Value);
				if(aryImageUrl.IndexOf(strImageUrl) == -1)
				{
					aryImageUrl.Add(strImageUrl);
				}
			}
			return (string[])aryImageUrl.ToArray(typeof(string));
		}

		/// <summary>
		/// Shift_JISのエンコーダを取得
		/// </summary>
		private static Encoding sjisEnc =
			Encoding.GetEncoding("Shift_JIS");


	}
}
