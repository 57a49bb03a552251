/*
 * Static helpers that fetch a URL with WebClient, either as text or as an image. Text is decoded
 * with the given encoding, or Shift_JIS by default. A web failure yields an empty string, and any
 * image failure yields null. Opened resources are closed in finally blocks.
 */
using System;
using System.Drawing;
using System.Net;
using System.Text;
using System.IO;

namespace LanmeTia.Lib.Net
{
	public class WebDownload
	{
		public WebDownload()
		{
		}
		#region Downloaderˆ¤‹ø Žæ“¾

		public static string downloadHtml(string url)
		{
			Encoding encode = Encoding.GetEncoding("Shift_JIS");
			return readPage(url, encode);
		}
		public static string readPage(string url, Encoding encode)
		{
			// Returned unchanged if a WebException is caught; other exceptions still propagate
			// after cleanup.
			string SJisHTML = "";
			
			WebClient myWebClient = null;
			Stream myStream = null;
			StreamReader myStreamReader = null;
			try
			{
				myWebClient = new WebClient();
				myStream = myWebClient.OpenRead(url);
				myStreamReader = new StreamReader(myStream, encode);
				SJisHTML = myStreamReader.ReadToEnd();
			}
			catch(WebException e)
			{
				System.Console.WriteLine(e.StackTrace);
			}
			finally
			{
				// The reader is closed before its underlying stream, then the client is disposed.
				if(myStreamReader != null) myStreamReader.Close();
				if(myStream != null) myStream.Close();
				if(myWebClient != null) myWebClient.Dispose();
			}

			return SJisHTML;
		}
		#endregion

		#region Downloaderˆ¤‹ø imageŽæ“¾
		public static Image downloadImage(string imageUrl)
		{
			Image returnImage = null;
			WebClient myWebClient = null;
			Stream myStream = null;
			// The empty catch turns any failure, including unreadable image data, into a null
			// return.
			try
			{
				myWebClient = new WebClient();
				myStream = myWebClient.OpenRead(imageUrl);
				// A copy, as an Image read from a stream needs that stream open for its whole life.
				using(Image read = Image.FromStream(myStream)) returnImage = new Bitmap(read);
			}
			catch
			{
			}
			finally
			{
				if(myStream != null) myStream.Close();
				if(myWebClient != null) myWebClient.Dispose();
			}

			return returnImage;

		}
		#endregion
	}
}
