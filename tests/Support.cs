using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LanmeTia.Stubs;
using Xunit;

// The forms share one display and each test has its own working directory: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A board of the test's own, served by the stand-in board server on a free loopback port that
/// every WebClient of the process reaches as its proxy.
/// </summary>
public sealed class Board : IDisposable
{
	public const string BoardUrl = "http://yomi.bbspink.com/ascii2d/";
	private readonly string folder = Path.Combine(Path.GetTempPath(), "board-" + Guid.NewGuid().ToString("N"));
	private readonly StringWriter log = new StringWriter();
	private readonly TextWriter writer;
	private readonly BoardServer server;

	public Board()
	{
		Directory.CreateDirectory(local(BoardUrl + "dat/"));
		writer = TextWriter.Synchronized(log);
		server = new BoardServer(folder, 0, writer);
		WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", server.Port);
	}

	/// <summary>Writes a Shift_JIS dat, one post a body, the title in the first line; returns its address.</summary>
	public string Thread(string key, string title, params string[] bodies)
	{
		string dat = BoardUrl + "dat/" + key + ".dat";
		string[] lines = bodies.Select((body, i) => "名無し<>sage<>2026/12/01<> " + body + " <>" + (i == 0 ? title : "")).ToArray();
		File.WriteAllLines(local(dat), lines, Encoding.GetEncoding("Shift_JIS"));
		return dat;
	}

	/// <summary>Puts a w x h JPEG picture of one colour at address and returns the address.</summary>
	public string Picture(string address, int w = 80, int h = 60, KnownColor colour = KnownColor.SteelBlue)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(local(address)));
		using(Bitmap bitmap = new Bitmap(w, h))
		{
			using(Graphics g = Graphics.FromImage(bitmap))
				g.Clear(Color.FromKnownColor(colour));
			bitmap.Save(local(address), ImageFormat.Jpeg);
		}
		return address;
	}

	/// <summary>How many times the board answered for address.</summary>
	public int Requests(string address)
	{
		// The synchronized writer locks itself while it writes, so the log is read whole.
		lock(writer)
			return log.ToString().Split('\n').Count(line => line.StartsWith(address + " "));
	}

	public void Stop()
	{
		server.Stop();
	}

	public void Dispose()
	{
		server.Stop();
		Directory.Delete(folder, true);
	}

	private string local(string address)
	{
		Uri uri = new Uri(address);
		return Path.Combine(folder, uri.Host + uri.AbsolutePath);
	}
}

/// <summary>
/// A test that drives the forms: its own board and working directory, the forms it opened
/// closed at the end, and helpers that reach the forms as the programs do.
/// </summary>
public abstract class FormTest : IDisposable
{
	protected readonly Board board = new Board();
	protected readonly string workDir = Path.Combine(Path.GetTempPath(), "work-" + Guid.NewGuid().ToString("N"));
	private readonly string previousDir = Environment.CurrentDirectory;

	protected FormTest()
	{
		Directory.CreateDirectory(workDir);
		Environment.CurrentDirectory = workDir;
	}

	public void Dispose()
	{
		foreach(Form form in Application.OpenForms.Cast<Form>().ToArray())
		{
			WaitFor(() => !Working(form), "downloads to end");
			form.Dispose();
		}
		Application.DoEvents();
		Environment.CurrentDirectory = previousDir;
		board.Dispose();
		Directory.Delete(workDir, true);
	}

	/// <summary>A main window shown as the program's Main shows it.</summary>
	public static T Start<T>() where T : Form, new()
	{
		T form = new T();
		form.Show();
		Application.DoEvents();
		return form;
	}

	/// <summary>Pumps the window messages until done holds, for ten seconds at most.</summary>
	public static void WaitFor(Func<bool> done, string what)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while(!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 10000, "timed out waiting for " + what);
			Application.DoEvents();
			System.Threading.Thread.Sleep(10);
		}
		Application.DoEvents();
	}

	/// <summary>Whether any download thread of the form is still running.</summary>
	public static bool Working(Form form)
	{
		return form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
			.Where(field => field.FieldType == typeof(System.Threading.Thread))
			.Select(field => (System.Threading.Thread)field.GetValue(form))
			.Any(thread => thread != null && thread.IsAlive);
	}

	/// <summary>Writes TaldaTec.settings into the working directory, as the options dialog does.</summary>
	public static void Settings(string rootPath, int saveDirUnit, int thumbW = 160, int thumbH = 120)
	{
		File.WriteAllText("TaldaTec.settings", string.Format(
			"<?xml version=\"1.0\"?><ApplicationSetting><rootPath>{0}</rootPath><saveDirUnit>{1}</saveDirUnit>" +
			"<thumbW>{2}</thumbW><thumbH>{3}</thumbH></ApplicationSetting>", rootPath, saveDirUnit, thumbW, thumbH));
	}

	/// <summary>Calls target's protected event handler (OnKeyDown, OnMouseDown...) as the window does.</summary>
	public static void Raise(object target, string handler, EventArgs e)
	{
		target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] {e});
	}

	/// <summary>A key pressed in control, through the key handler that the window calls.</summary>
	public static void Key(Control control, Keys key)
	{
		Raise(control, "OnKeyDown", new KeyEventArgs(key));
		Application.DoEvents();
	}

	/// <summary>A menu opened, as the menu bar does before it shows the items.</summary>
	public static void Popup(MenuItem menu)
	{
		Raise(menu, "OnPopup", EventArgs.Empty);
	}

	/// <summary>
	/// Runs act on the dialog of type T once it shows: call it before the action that opens the
	/// dialog, which then returns when act has closed it.
	/// </summary>
	public static void WhenShown<T>(Action<T> act) where T : Form
	{
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 50;
		timer.Tick += delegate
		{
			T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(form => form.Visible);
			if(dialog != null)
			{
				timer.Dispose();
				act(dialog);
			}
		};
		timer.Start();
	}

	/// <summary>
	/// View > thread list reopens the closed list (a form of type T) and View > default layout
	/// puts it back in the 300-pixel strip right of the main window; both programs lay out so.
	/// </summary>
	public static void ReopenAndPutBack<T>(Form form) where T : Form
	{
		MenuItem view = form.Menu.MenuItems[2];
		Open<T>().Close();
		Popup(view);
		Assert.True(view.MenuItems[0].Enabled);
		view.MenuItems[0].PerformClick();
		T list = Open<T>();
		list.Left = 10;

		view.MenuItems[1].PerformClick();
		Assert.Equal(Screen.PrimaryScreen.WorkingArea.Width - 300, form.Width);
		Assert.Equal(new Rectangle(form.Width, 0, 300, Screen.PrimaryScreen.WorkingArea.Height), list.Bounds);
	}

	/// <summary>
	/// Whether the screen shows about colour (JPEG shifts it a little) in the middle of the part
	/// of control that its parent shows, or as far down as fromTop.
	/// </summary>
	public static bool Shows(Control control, KnownColor colour, int fromTop = -1)
	{
		Rectangle shown = Rectangle.Intersect(control.RectangleToScreen(control.ClientRectangle),
			control.Parent.RectangleToScreen(control.Parent.ClientRectangle));
		using(Bitmap pixel = new Bitmap(1, 1))
		{
			using(Graphics g = Graphics.FromImage(pixel))
				g.CopyFromScreen(shown.X + shown.Width / 2, shown.Y + (fromTop < 0 ? shown.Height / 2 : fromTop), 0, 0, pixel.Size);
			Color expected = Color.FromKnownColor(colour), seen = pixel.GetPixel(0, 0);
			return Math.Abs(seen.R - expected.R) + Math.Abs(seen.G - expected.G) + Math.Abs(seen.B - expected.B) < 24;
		}
	}

	/// <summary>The pixels that the screen shows in area of control.</summary>
	public static byte[] Pixels(Control control, Rectangle area)
	{
		using(Bitmap bitmap = new Bitmap(area.Width, area.Height))
		using(MemoryStream bytes = new MemoryStream())
		{
			using(Graphics g = Graphics.FromImage(bitmap))
				g.CopyFromScreen(control.PointToScreen(area.Location), Point.Empty, area.Size);
			bitmap.Save(bytes, ImageFormat.Bmp);
			return bytes.ToArray();
		}
	}

	public static T Find<T>(Control parent, string name) where T : Control
	{
		return (T)parent.Controls.Find(name, true).Single();
	}

	public static T Open<T>() where T : Form
	{
		return Application.OpenForms.OfType<T>().Single();
	}
}
