// Stand-in for the image board's server and the picture hosts that its posts link to, which
// can't be reached here. The programs reach it as their HTTP proxy, so each request names the
// whole address (GET http://host/path), answered from <folder>/<host>/<path>, 404 where there
// is no such file. A board's subback.html is built from that board's dat/*.dat files.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanmeTia.Stubs
{
	public class BoardServer
	{
		private static readonly Encoding sjisEnc = Encoding.GetEncoding("Shift_JIS");
		private readonly string folder;
		private readonly TextWriter log;
		private readonly TcpListener listener;

		/// <summary>
		/// Serves folder on 127.0.0.1:port (0 takes a free port) and writes one line to log for
		/// each request it answers: the address and the status.
		/// </summary>
		public BoardServer(string folder, int port, TextWriter log)
		{
			this.folder = Path.GetFullPath(folder);
			this.log = log;
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Thread acceptThread = new Thread(acceptLoop);
			acceptThread.IsBackground = true;
			acceptThread.Start();
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public void Stop()
		{
			listener.Stop();
		}

		public static int Main(string[] args)
		{
			if(args.Length < 1)
			{
				Console.Error.WriteLine("usage: BoardServer.exe FOLDER [PORT]");
				return 2;
			}
			BoardServer server = new BoardServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0, TextWriter.Synchronized(Console.Out));
			Console.WriteLine("board stand-in on 127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		private void acceptLoop()
		{
			while(true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch(SocketException)
				{
					return; // stopped
				}
				ThreadPool.QueueUserWorkItem(delegate { answer(client); });
			}
		}

		private void answer(TcpClient client)
		{
			using(client)
			using(NetworkStream stream = client.GetStream())
			{
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string[] request = (reader.ReadLine() ?? "").Split(' ');
				while(!string.IsNullOrEmpty(reader.ReadLine()))
				{
				}
				string address = request.Length > 1 ? request[1] : "";
				byte[] body = find(address);
				string head = string.Format("HTTP/1.1 {0}\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
					body == null ? "404 Not Found" : "200 OK", body == null ? 0 : body.Length);
				stream.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
				if(body != null)
					stream.Write(body, 0, body.Length);
				log.WriteLine("{0} {1}", address, body == null ? 404 : 200);
			}
		}

		private byte[] find(string address)
		{
			Uri uri;
			if(!Uri.TryCreate(address, UriKind.Absolute, out uri))
				return null;
			string path = Path.Combine(folder, uri.Host + Uri.UnescapeDataString(uri.AbsolutePath));
			if(File.Exists(path))
				return File.ReadAllBytes(path);
			string datDir = Path.Combine(Path.GetDirectoryName(path), "dat");
			if(Path.GetFileName(path) == "subback.html" && Directory.Exists(datDir))
				return subback(datDir);
			return null;
		}

		/// <summary>
		/// One line a thread, numbered: KEY is the dat's name, TITLE the fifth field of its first
		/// line, POSTS its number of lines.
		/// </summary>
		private static byte[] subback(string datDir)
		{
			StringBuilder html = new StringBuilder("<html><body>\n");
			string[] dats = Directory.GetFiles(datDir, "*.dat");
			Array.Sort(dats);
			for(int i = 0; i < dats.Length; i++)
			{
				string[] lines = File.ReadAllLines(dats[i], sjisEnc);
				string[] fields = lines.Length > 0 ? lines[0].Split(new string[] {"<>"}, StringSplitOptions.None) : new string[0];
				html.AppendFormat("<a href=\"{0}/l50\">{1}: {2} ({3})</a>\n",
					Path.GetFileNameWithoutExtension(dats[i]), i + 1, fields.Length > 4 ? fields[4] : "", lines.Length);
			}
			html.Append("</body></html>\n");
			return sjisEnc.GetBytes(html.ToString());
		}
	}
}
