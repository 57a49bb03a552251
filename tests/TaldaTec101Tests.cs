/*
 * Checks the older program by driving its forms against a board served from a temporary folder
 * through the process-wide proxy that FormTest's Board sets. Each test writes threads and pictures
 * with board.Thread and board.Picture, starts FormMain, starts downloads through
 * ThumbViewer.startDownload or the menus, and polls Working until the form's download threads end
 * before it asserts. Urls, Shown and Rows read the viewer's images, add a ready image without any
 * download, and flatten the thread list's table. ImageLinkTests checks that the link parsers of
 * both programs return the same list for one dat.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using lanmetia.taldatec.for2ch;
using lanmetia.taldatec.forms;
using lanmetia.taldatec.webimagelib;
using Xunit;

/// <summary>TaldaTec alpha ver0.101, the older program, through its FormMain as it joins it.</summary>
public class TaldaTec101Tests : FormTest
{
	/// <summary>
	/// Addresses come in the viewer's own order, so callers sort them when order is not under test.
	/// </summary>
	private static string[] Urls(ThumbViewer viewer)
	{
		return viewer.getWebImage().Select(image => image.getImageURL()).ToArray();
	}

	/// <summary>
	/// Adds a blank w by h bitmap as if it had been downloaded, so marking, saving and keys can be
	/// tested without the board.
	/// </summary>
	private static WebImage Shown(ThumbViewer viewer, string url, int w = 80, int h = 60)
	{
		WebImage image = new WebImage(url);
		image.setImage(new System.Drawing.Bitmap(w, h));
		viewer.Add(image);
		return image;
	}

	/// <summary>
	/// Each row is joined with "|", for example "0001|1165000001|title (2)": the number, the key,
	/// then the title with its post count.
	/// </summary>
	private static string[] Rows(ThreadList list)
	{
		DataTable table = ((DataSet)Find<DataGrid>(list, "dataGridThreadList").DataSource).Tables["ThreadList"];
		return table.Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray)).ToArray();
	}

	[Fact]
	public void ThreadListShowsTheBoardsThreadsWhoseKeyStartsWith1()
	{
		board.Thread("1165000002", "二番目のスレ", "b");
		board.Thread("1165000001", "一番目のスレ", "a", "a2");
		board.Thread("9240000000", "過去ログ", "c");
		// The board numbers dat files in name order, so 1165000001 is 0001 and its two lines show
		// as (2); 9240000000 is third in the board's list yet has no row, as its key does not
		// start with 1.
		Assert.Equal(new[] {"0001|1165000001|一番目のスレ (2)", "0002|1165000002|二番目のスレ (1)"},
			Rows(new ThreadList(new ThumbViewer())));

		// A double-click opens the thread of the row, after a header click has sorted the list.
		board.Thread("1165000003", "Aのスレ", "a");
		// There are now four dat files and 1165000003 is third by name, so its row is numbered
		// 0003.
		FormMain form = Start<FormMain>();
		DataGrid grid = Find<DataGrid>(Open<ThreadList>(), "dataGridThreadList");
		Rectangle title = grid.GetCellBounds(0, 2);
		// Five pixels above the first title cell is the column header, so this click sorts by
		// title and brings the row numbered 0003 to the top.
		Raise(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, title.X + 5, title.Y - 5, 0));
		Raise(grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, title.X + 5, title.Y - 5, 0));
		Assert.Equal("0003", grid[0, 0]);
		// OnDoubleClick gets no coordinates, so the cursor is put over the top row's title cell
		// before the event is raised.
		Cursor.Position = grid.PointToScreen(new Point(title.X + 5, title.Y + 5));
		Raise(grid, "OnDoubleClick", EventArgs.Empty);
		// The dat that opens is the one of the sorted top row, not the table's first row.
		Assert.Equal(Board.BoardUrl + "dat/1165000003.dat", form.getThumbViewerControlInstance().getHtmlUrl());
		WaitFor(() => !Working(form), "the download thread to end");

		// A new Board points the default proxy at its own empty board, so a fresh list gets no
		// rows.
		using(new Board())
			Assert.Empty(Rows(new ThreadList(new ThumbViewer())));
	}

	[Fact]
	public void OpeningAThreadShowsItsPicturesOnceAndTheDownloadEnds()
	{
		string p1 = board.Picture("http://images.example.com/p1.jpg");
		string p2 = board.Picture("http://images.example.com/p2.png");
		string p3 = board.Picture("http://uploader.example.net/p3.gif");
		// Four distinct links: p2 without its leading "h", p1 again after p3 in the third post,
		// and one address with no file behind it.
		string dat = board.Thread("1165000001", "スレ", p1, p2.Substring(1), p3 + " <br> " + p1, "http://uploader.example.net/missing.jpg");
		FormMain form = Start<FormMain>();
		ThumbViewer viewer = form.getThumbViewerControlInstance();

		viewer.startDownload(dat);
		WaitFor(() => !Working(form), "the download thread to end");
		// p1 appears twice in the thread but is shown once, and the missing link gives no image.
		Assert.Equal(new[] {p1, p2, p3}, Urls(viewer).OrderBy(url => url));
		// Four distinct links were tried and three of them loaded.
		Assert.Equal("Images : 3/4", Find<StatusBar>(form, "statusBar").Text);
		// The dat itself is fetched only once.
		Assert.Equal(1, board.Requests(dat));

		// One run tries a dozen pictures at the most; opening it while another downloads ends that one first.
		string[] many = Enumerable.Range(1, 15).Select(i => board.Picture("http://images.example.com/m" + i + ".jpg")).ToArray();
		// This run is cut off by the next call, so only the run for the fifteen-picture thread
		// finishes.
		viewer.startDownload(dat);
		viewer.startDownload(board.Thread("1165000002", "15枚", many));
		WaitFor(() => !Working(form), "the download thread to end");
		// Exactly eleven of the fifteen pictures were each requested once, matching the 11 in the
		// status line.
		Assert.Equal(11, many.Count(url => board.Requests(url) == 1));
		Assert.Equal("Images : 11/15", Find<StatusBar>(form, "statusBar").Text);

		// A very thin picture still gets a thumbnail.
		Shown(viewer, "http://images.example.com/spacer.gif", 400, 1);

		viewer.startDownload(dat);
		// Close returns only after the running download has ended, as the next line checks at
		// once.
		form.Close();
		Assert.False(Working(form)); // the download ends with the window
	}

	[Fact]
	public void SavingWritesTheMarkedPicturesAsJpegIntoADayOrMonthFolder()
	{
		string root = Path.Combine(workDir, "saved");
		// Unit 0 saves into a folder under root named by the day, yyyyMMdd.
		Settings(root, 0);
		FormMain form = Start<FormMain>();
		ThumbViewer viewer = form.getThumbViewerControlInstance();
		// a and c are marked and b is not, so only two files are written.
		Shown(viewer, "http://images.example.com/a.png").toggleSavePic();
		Shown(viewer, "http://images.example.com/b.png");
		Shown(viewer, "http://images.example.com/c.gif").toggleSavePic();

		form.saveImages();
		string day = Path.Combine(root, DateTime.Now.ToString("yyyyMMdd"));
		string[] files = Directory.GetFiles(day).OrderBy(f => f).ToArray();
		Assert.Equal(new[] {"a.png", "c.gif"}, files.Select(Path.GetFileName));
		// FF D8 is the JPEG start-of-image marker: every file is written as JPEG whatever
		// extension its name keeps.
		Assert.All(files, f => Assert.Equal(new byte[] {0xFF, 0xD8}, File.ReadAllBytes(f).Take(2)));
		Assert.Equal("Save 2 image(s) to " + day, Find<StatusBar>(form, "statusBar").Text);
		// The form is disposed so that the next start reads the rewritten settings.
		form.Dispose();

		// An empty root with unit 1 puts the picture in img under the working directory, in a
		// folder named yyyyMM.
		Settings("", 1);
		form = Start<FormMain>();
		Shown(form.getThumbViewerControlInstance(), "http://images.example.com/d.jpg").toggleSavePic();
		form.saveImages();
		Assert.True(File.Exists(Path.Combine(workDir, "img", DateTime.Now.ToString("yyyyMM"), "d.jpg")));
	}

	[Fact]
	public void KeysMoveAndMarkAndTheFullSizeViewerFollows()
	{
		FormMain form = Start<FormMain>();
		ThumbViewer viewer = form.getThumbViewerControlInstance();
		int cols = viewer.getCols();
		// JPEG pictures, each smaller than the one before, so the viewer shrinks over the picture it showed.
		KnownColor[] colours = {KnownColor.SteelBlue, KnownColor.Orange};
		string[] pictures = Enumerable.Range(0, cols + 2).Select(i => board.Picture(
			"http://images.example.com/" + i + ".jpg", 400 - 20 * i, 300 - 20 * i, colours[i % 2])).ToArray();
		// The thread lists the last post's picture first.
		viewer.startDownload(board.Thread("1165000001", "スレ", pictures.Reverse().ToArray()));
		WaitFor(() => !Working(form), "the download thread to end");
		WebImage[] images = viewer.getWebImage();
		Key(viewer, Keys.Right);
		Key(viewer, Keys.Left);
		Assert.Equal(0, viewer.getSelectedIndex()); // Left stops at the start of a row
		Key(viewer, Keys.Down);
		Assert.Equal(cols, viewer.getSelectedIndex());
		Key(viewer, Keys.Up);
		Key(viewer, Keys.Right);
		Key(viewer, Keys.Space);
		Assert.True(images[1].isSavePic());

		Key(viewer, Keys.Enter);
		OriginalViewForm view = Open<OriginalViewForm>();
		PictureBox picture = Find<PictureBox>(view, "pictureBox1");
		Assert.Equal("TaldaTec. - http://images.example.com/1.jpg (380×280)", view.Text);
		WaitFor(() => Shows(picture, colours[1]), "the picture to show");
		Key(view, Keys.Right);
		Assert.Equal(2, viewer.getSelectedIndex());
		Assert.Equal("TaldaTec. - http://images.example.com/2.jpg (360×260)", view.Text);
		WaitFor(() => Shows(picture, colours[0]), "the next picture to show");
		Key(view, Keys.Space);
		Assert.True(images[2].isSavePic());
		Key(view, Keys.Escape);
		Assert.True(view.IsDisposed);
	}

	[Fact]
	public void OptionsOkWritesTheSettingsThatTheNextStartReads()
	{
		string root = Path.Combine(workDir, "pictures");
		FormMain form = Start<FormMain>();
		// The options dialog is modal, so its actions are queued before the menu click that opens
		// it.
		WhenShown<OptionForm>(dialog =>
		{
			Find<TextBox>(dialog, "textBoxSavePath").Text = root;
			Find<RadioButton>(dialog, "radioFolderDay").Checked = true;
			Find<Button>(dialog, "buttonOK").PerformClick();
		});
		// The fourth top menu's first item opens the options dialog.
		form.Menu.MenuItems[3].MenuItems[0].PerformClick();
		form.Dispose();

		// A new window shows the stored path and the day choice, and its save uses them.
		form = Start<FormMain>();
		WhenShown<OptionForm>(dialog =>
		{
			Assert.Equal(root, Find<TextBox>(dialog, "textBoxSavePath").Text);
			Assert.True(Find<RadioButton>(dialog, "radioFolderDay").Checked);
			dialog.Close();
		});
		form.Menu.MenuItems[3].MenuItems[0].PerformClick();
		Shown(form.getThumbViewerControlInstance(), "http://images.example.com/a.png").toggleSavePic();
		form.saveImages();
		Assert.True(File.Exists(Path.Combine(root, DateTime.Now.ToString("yyyyMMdd"), "a.png")));
	}

	[Fact]
	public void ViewMenuReopensTheThreadListAndPutsItBackAndFileExitCloses()
	{
		FormMain form = Start<FormMain>();
		ReopenAndPutBack<ThreadList>(form);
		// The first menu's third item closes the main window and the thread list with it.
		form.Menu.MenuItems[0].MenuItems[2].PerformClick();
		Assert.Empty(Application.OpenForms);
	}
}

/// <summary>The image links both programs pick from a thread.</summary>
public class ImageLinkTests : FormTest
{
	[Fact]
	public void BothProgramsPickHttpAndTtpLinksOnceInReversePageOrder()
	{
		// Three posts holding a ttp link, a link repeated in the next post, a link with a query
		// string and a page that is no picture.
		string dat = board.Thread("1165000001", "スレ",
			"http://a.example.com/1.jpg <br> ttp://b.example.com/x/2.PNG",
			"http://a.example.com/1.jpg http://c.example.com/3.gif?size=big.bmp",
			"http://a.example.com/page.html http://d.example.com/4.jpeg");
		// Links come in reverse page order with each kept at its last place in the page: 4.jpeg
		// from the last post, then 3.gif and 1.jpg of the second post read right to left, then
		// 2.PNG of the first; ttp gains its h, the upper-case extension and the whole query string
		// stay, and page.html is dropped.
		string[] expected = {"http://d.example.com/4.jpeg", "http://c.example.com/3.gif?size=big.bmp",
			"http://a.example.com/1.jpg", "http://b.example.com/x/2.PNG"};
		Assert.Equal(expected, new LanmeTia.TaldaTec.For2ch.ImagesFrom2ch().getImageUrlList(dat));
		// Both namespaces hold a parser of the same name, and each returns the identical list.
		Assert.Equal(expected, new lanmetia.taldatec.for2ch.ImagesFrom2ch().getImageUrlList(dat));
	}
}
