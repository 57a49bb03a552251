/*
 * Checks the newer program, whose downloads run on more than one thread, by driving its forms
 * against the test's board. TaldaTec104Tests covers the thread list, opening threads, the batch
 * with its Next button, Esc and saving, each test starting its own FormMain.
 * TaldaTec104WindowTests writes settings for month folders and 200 by 100 thumbnails in its
 * constructor, and since xUnit builds a new instance for each test, every test there gets a fresh
 * main window. The status panels belong to the viewer itself: the first holds messages, the last a
 * count such as 4/4.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LanmeTia.TaldaTec.For2ch;
using LanmeTia.TaldaTec.Forms;
using LanmeTia.TaldaTec.Images;
using Xunit;

/// <summary>TaldaTec alpha ver0.104, through its FormMain as the program joins it.</summary>
public class TaldaTec104Tests : FormTest
{
	/// <summary>
	/// Addresses in the viewer's order, read from the imageUrl field.
	/// </summary>
	private static string[] Urls(ThumbViewer viewer)
	{
		return viewer.getWebImage().Select(image => image.imageUrl).ToArray();
	}

	/// <summary>
	/// Here the status bar belongs to the viewer, not to the main window.
	/// </summary>
	private static StatusBar.StatusBarPanelCollection Status(ThumbViewer viewer)
	{
		return Find<StatusBar>(viewer, "statusBar").Panels;
	}

	/// <summary>
	/// Internal so that the window tests reuse it; the 80 by 60 bitmap is the size the hover test
	/// expects to see.
	/// </summary>
	internal static WebImage Shown(ThumbViewer viewer, string url)
	{
		WebImage image = new WebImage(url);
		image.image = new Bitmap(80, 60);
		viewer.Add(image);
		return image;
	}

	[Fact]
	public void ThreadListShowsTheBoardsThreadsWhoseKeyStartsWith1()
	{
		board.Thread("1165000002", "二番目のスレ", "b");
		board.Thread("1165000001", "一番目のスレ", "a", "a2");
		board.Thread("9240000000", "過去ログ", "c");
		ThreadList list = new ThreadList(new ThumbViewer());

		DataTable table = ((DataSet)Find<DataGrid>(list, "dataGridThreadList").DataSource).Tables["ThreadList"];
		// The same rows as in the older program: numbering in name order, only keys starting with
		// 1, post counts in brackets.
		Assert.Equal(new[] {"0001|1165000001|一番目のスレ (2)", "0002|1165000002|二番目のスレ (1)"},
			table.Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray)));

		// The second board's dat folder is empty, so its list has no threads.
		using(new Board())
			Assert.Empty(list.getThreadList(Board.BoardUrl + "subback.html"));
		board.Stop();
		// Board.Dispose leaves the default proxy on the second board's stopped port, so this call
		// reaches no server at all and still returns an empty list instead of throwing.
		Assert.Empty(list.getThreadList(Board.BoardUrl + "subback.html"));
		list.Dispose();
	}

	[Fact]
	public void OpeningAThreadShowsEachPictureOnceAndSkipsBrokenLinks()
	{
		string p1 = board.Picture("http://images.example.com/p1.jpg");
		string p2 = board.Picture("http://images.example.com/p2.png");
		string p3 = board.Picture("http://uploader.example.net/p3.gif");
		string missing = "http://uploader.example.net/missing.jpg";
		// The same four links as in the older program's test: a ttp form, a repeat of p1 and one
		// address with no file.
		string dat = board.Thread("1165000001", "スレ", p1, p2.Substring(1), p3 + " <br> " + p1, missing);
		FormMain form = Start<FormMain>();
		ThumbViewer viewer = form.getThumbViewerControlInstance();

		viewer.startDownload(dat, "スレ");
		WaitFor(() => !Working(form), "the downloads");

		Assert.Equal(new[] {p1, p2, p3}, Urls(viewer).OrderBy(url => url));
		// Each distinct link, the missing one included, is fetched exactly once even with several
		// threads downloading.
		Assert.All(new[] {p1, p2, p3, missing}, url => Assert.Equal(1, board.Requests(url)));
		// The count covers all four links, the failed one too.
		Assert.Equal("4/4", Status(viewer)[Status(viewer).Count - 1].Text);
		Assert.Equal(dat, viewer.getHtmlUrl());

		// Opening another thread while one downloads ends that download first.
		string other = board.Picture("http://images.example.com/other.jpg");
		// The second call ends this download first, so the viewer ends with only the other
		// thread's picture, fetched once.
		viewer.startDownload(dat, "スレ");
		viewer.startDownload(board.Thread("1165000002", "他", other), "他");
		WaitFor(() => !Working(form), "the other thread");
		Assert.Equal(new[] {other}, Urls(viewer));
		Assert.Equal(1, board.Requests(other));
	}

	[Fact]
	public void NextShowsTheRestOfALongThreadWithoutRepeats()
	{
		// Two-digit names make string order match number order, so the sorted union can be
		// compared with the list as written.
		string[] pictures = Enumerable.Range(1, 35).Select(i => board.Picture(string.Format("http://images.example.com/b{0:00}.jpg", i), 20, 20)).ToArray();
		string dat = board.Thread("1165000002", "35枚", pictures);
		FormMain form = Start<FormMain>();
		ThumbViewer viewer = form.getThumbViewerControlInstance();
		Button next = Find<Button>(form, "buttonShowNext");

		viewer.startDownload(dat, "35枚");
		WaitFor(() => !Working(form), "the first batch");
		string[] first = Urls(viewer);
		// A batch of 30 ends when a thread finds it full; the other thread's picture may be in flight.
		Assert.InRange(first.Length, 29, 30);
		Assert.True(next.Visible);
		// A repaint of the third row alone numbers its thumbnails as a whole repaint does.
		Rectangle label = new Rectangle(10, 50 + 2 * 145 + 3, 27, 11);
		viewer.Refresh();
		byte[] whole = Pixels(viewer, label);
		// Only the third row is invalidated and Update paints it at once; the label's pixels must
		// equal those of the full repaint.
		viewer.Invalidate(new Rectangle(0, 50 + 2 * 145, viewer.ClientSize.Width, 145));
		viewer.Update();
		Assert.Equal(whole, Pixels(viewer, label));

		// Next fetches the rest of the thread, and with all 35 shown the button hides itself.
		next.PerformClick();
		WaitFor(() => !Working(form), "the next batch");
		Assert.False(next.Visible);
		// The first batch plus the second covers every picture with no repeat, and each was
		// fetched once.
		Assert.Equal(pictures, first.Concat(Urls(viewer)).OrderBy(url => url));
		Assert.All(pictures, url => Assert.Equal(1, board.Requests(url)));
		Assert.Equal("35/35", Status(viewer)[Status(viewer).Count - 1].Text);
	}

	[Fact]
	public void EscapeStopsTheDownload()
	{
		string[] pictures = Enumerable.Range(1, 35).Select(i => board.Picture("http://images.example.com/b" + i + ".jpg")).ToArray();
		FormMain form = Start<FormMain>();
		ThumbViewer viewer = form.getThumbViewerControlInstance();

		viewer.startDownload(board.Thread("1165000002", "35枚", pictures), "35枚");
		// Esc once a picture is in hand: the threads wait to hand it over, as no message is pumped.
		Assert.True(System.Threading.SpinWait.SpinUntil(() => pictures.Sum(url => board.Requests(url)) > 0, 10000));
		Key(viewer, Keys.Escape);
		WaitFor(() => !Working(form), "the download threads to stop");
		// Each thread ends with the picture it had in hand.
		Assert.InRange(pictures.Sum(url => board.Requests(url)), 1, 2);
		// The viewer holds just the one or two pictures that were fetched.
		Assert.InRange(Urls(viewer).Length, 1, 2);
	}

	[Fact]
	public void SavingWritesTheMarkedPicturesAsJpegIntoADayOrMonthFolder()
	{
		string root = Path.Combine(workDir, "saved");
		Settings(root, 0);
		FormMain form = Start<FormMain>();
		ThumbViewer viewer = form.getThumbViewerControlInstance();
		WebImage a = Shown(viewer, "http://images.example.com/a.png");
		Shown(viewer, "http://images.example.com/b.png");
		// The query string tests how the file name is made from the address.
		WebImage c = Shown(viewer, "http://images.example.com/c.gif?x=1");
		a.toggleSavePic();
		c.toggleSavePic();

		form.saveImages();
		string day = Path.Combine(root, DateTime.Now.ToString("yyyyMMdd"));
		string[] files = Directory.GetFiles(day).OrderBy(f => f).ToArray();
		// The "?" is dropped and the rest kept, so c.gif?x=1 is saved as c.gifx=1.
		Assert.Equal(new[] {"a.png", "c.gifx=1"}, files.Select(Path.GetFileName));
		Assert.All(files, f => Assert.Equal(new byte[] {0xFF, 0xD8}, File.ReadAllBytes(f).Take(2)));
		// Saved images are flagged complete and are no longer listed as candidates.
		Assert.True(a.bSaveComp && c.bSaveComp);
		Assert.Empty(viewer.getSaveImages());
		// The save message goes to the first panel.
		Assert.Equal("Save 2 image(s) to " + day, Status(viewer)[0].Text);
		form.Dispose();

		Settings("", 1);
		form = Start<FormMain>();
		viewer = form.getThumbViewerControlInstance();
		Shown(viewer, "http://images.example.com/d.jpg").toggleSavePic();
		form.saveImages();
		// The same fallback as in the older program: img in the working directory with a month
		// folder.
		Assert.True(File.Exists(Path.Combine(workDir, "img", DateTime.Now.ToString("yyyyMM"), "d.jpg")));
	}
}

/// <summary>TaldaTec alpha ver0.104: the jobs around the thumbnails, viewers, options and windows.</summary>
public class TaldaTec104WindowTests : FormTest
{
	private readonly FormMain form;
	private readonly ThumbViewer viewer;

	public TaldaTec104WindowTests()
	{
		// Empty root, unit 1 (month folders) and 200 by 100 thumbnails for every test of this
		// class.
		Settings("", 1, 200, 100);
		form = Start<FormMain>();
		viewer = form.getThumbViewerControlInstance();
	}

	private WebImage[] Shown(int count)
	{
		// Addresses 0.png, 1.png and so on, each with an 80 by 60 bitmap.
		return Enumerable.Range(0, count).Select(i => TaldaTec104Tests.Shown(viewer, "http://images.example.com/" + i + ".png")).ToArray();
	}

	private MenuItem View
	{
		// The third top menu.
		get { return form.Menu.MenuItems[2]; }
	}

	private string Info
	{
		// First panel of the viewer's status bar, where hover and clipboard messages go.
		get { return Find<StatusBar>(viewer, "statusBar").Panels[0].Text; }
	}

	[Fact]
	public void StartReadsTheThumbnailSizeAndPutsTheThreadListOnTheRight()
	{
		// The thumbnail size is read from the settings written in the constructor.
		Assert.Equal(200, viewer.getThumbWidth());
		Assert.Equal(100, viewer.getThumbHeight());
		ThreadList list = Open<ThreadList>();
		// At start the main window leaves a 300-pixel strip at the right of the working area, full
		// height, for the thread list.
		Assert.Equal(Screen.PrimaryScreen.WorkingArea.Width - 300, form.Width);
		Assert.Equal(new Rectangle(form.Width, 0, 300, Screen.PrimaryScreen.WorkingArea.Height), list.Bounds);
	}

	[Fact]
	public void ClicksAndArrowKeysMoveTheSelectionAndHoverShowsTheAddress()
	{
		int cols = viewer.getCols();
		Shown(2 * cols + 1);
		// The thumbnail of index 1: past the title, the number strip and one column of 200 + 10.
		Point second = new Point(10 + 210 + 20, 50 + 15 + 20);
		Raise(viewer, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, second.X, second.Y, 0));
		// A click selects the thumbnail under it.
		Assert.Equal(1, viewer.getSelectedIndex());

		// From index 1, cols − 1 presses reach index cols, the first of the second row.
		for(int i = 1; i < cols; i++)
			Key(viewer, Keys.Right);
		Assert.Equal(cols, viewer.getSelectedIndex()); // Right goes on to the next row
		Key(viewer, Keys.Right);
		// From cols + 1, Down would land on 2·cols + 1, past the last index 2·cols, so the
		// selection stays.
		Key(viewer, Keys.Down);
		Assert.Equal(cols + 1, viewer.getSelectedIndex()); // no picture below on the short last row
		Key(viewer, Keys.Left);
		// From cols, Down reaches 2·cols, the only picture of the third row.
		Key(viewer, Keys.Down);
		Assert.Equal(2 * cols, viewer.getSelectedIndex());
		Key(viewer, Keys.Up);
		Assert.Equal(cols, viewer.getSelectedIndex());

		Cursor.Position = viewer.PointToScreen(second);
		// Hover puts that picture's address in the first panel and its 80×60 size in the second.
		Raise(viewer, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, second.X, second.Y, 0));
		Assert.Equal("http://images.example.com/1.png", Info);
		Assert.Equal("80×60", Find<StatusBar>(viewer, "statusBar").Panels[1].Text);
	}

	[Fact]
	public void SpaceAndTheContextMenuMarkACandidate()
	{
		WebImage[] images = Shown(2);
		// With nothing selected, Right selects index 0.
		Key(viewer, Keys.Right);
		Key(viewer, Keys.Space);
		Assert.True(images[0].bSavePic);
		// Context menu item 1 toggles the mark: here it clears it, and the next click sets it
		// again.
		viewer.ContextMenu.MenuItems[1].PerformClick();
		Assert.False(images[0].bSavePic);
		viewer.ContextMenu.MenuItems[1].PerformClick();
		// Only marked images are listed as candidates.
		Assert.Equal(new[] {images[0]}, viewer.getSaveImages());
	}

	[Fact]
	public void TheFullSizeViewerMovesWithTheGridMarksScrollsAndCloses()
	{
		// JPEG pictures of two widths: one of the moves shrinks the viewer over the picture it showed.
		KnownColor[] colours = {KnownColor.SteelBlue, KnownColor.Orange};
		// Named after their colours: 300 by 3000 SteelBlue and 400 by 3000 Orange, the width being
		// 300 + 100 × i.
		string[] pictures = colours.Select((colour, i) => board.Picture("http://images.example.com/" + colour + ".jpg", 300 + 100 * i, 3000, colour)).ToArray();
		viewer.startDownload(board.Thread("1165000001", "スレ", pictures), "スレ");
		WaitFor(() => !Working(form), "the downloads");
		WebImage[] images = viewer.getWebImage();
		// Enter with no selection opens nothing.
		Key(viewer, Keys.Enter);
		Assert.Empty(Application.OpenForms.OfType<OriginalViewForm>()); // nothing selected yet
		Key(viewer, Keys.Right);
		// Context menu item 0 opens the full-size viewer for the selection, as Enter does.
		viewer.ContextMenu.MenuItems[0].PerformClick();
		OriginalViewForm view = Open<OriginalViewForm>();
		PictureBox picture = Find<PictureBox>(view, "pictureBox1");
		Menu.MenuItemCollection menu = picture.ContextMenu.MenuItems;
		// The title carries the address and the picture's size.
		Assert.Equal("TaldaTec - " + images[0].imageUrl + " (" + images[0].image.Width + "×3000)", view.Text);
		// Checks that grid and viewer agree on index and address and that the screen shows that
		// picture's colour; the colour is looked up by the picture's place in pictures, since the
		// viewer may list them in another order.
		Action<int> showing = index =>
		{
			Assert.Equal(index, viewer.getSelectedIndex());
			Assert.Equal(images[index].imageUrl, view.getImageUrl());
			WaitFor(() => Shows(picture, colours[Array.IndexOf(pictures, images[index].imageUrl)]), "picture " + index + " to show");
		};

		showing(0);
		// The viewer's menu item 0 moves to the next picture, item 1 back to the previous one.
		menu[0].PerformClick();
		showing(1);
		menu[1].PerformClick();
		showing(0);
		Key(view, Keys.Space);
		Assert.True(images[0].bSavePic);
		// Marking draws a pink banner, looked for 20 pixels from the top of the picture.
		WaitFor(() => Shows(picture, KnownColor.Pink, 20), "the Candidate banner");
		// Item 2 toggles the mark off and the banner goes.
		menu[2].PerformClick();
		Assert.False(images[0].bSavePic);
		WaitFor(() => Shows(picture, colours[Array.IndexOf(pictures, images[0].imageUrl)], 20), "the banner to go");

		Panel panel = Find<Panel>(view, "panel1");
		// One wheel notch down, delta −120, scrolls the panel down by 120, which
		// AutoScrollPosition reports as −120.
		Raise(view, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120));
		Assert.Equal(-120, panel.AutoScrollPosition.Y);

		// Item 5 closes the viewer; with no viewer open the list of viewer addresses is null.
		menu[5].PerformClick();
		Assert.True(view.IsDisposed);
		Assert.Null(viewer.getOriginalViewerUrls());
	}

	[Fact]
	public void ViewOriginalViewersListsThemAndFocusesTheOneChosen()
	{
		Shown(2);
		Key(viewer, Keys.Right);
		// Each Enter opens another viewer, one for 0.png and one for 1.png.
		Key(viewer, Keys.Enter);
		Key(viewer, Keys.Right);
		Key(viewer, Keys.Enter);
		OriginalViewForm[] views = Application.OpenForms.OfType<OriginalViewForm>().ToArray();

		// The View menu fills its third item with one entry per open viewer, titled by address,
		// when it pops up.
		Popup(View);
		Menu.MenuItemCollection viewers = View.MenuItems[2].MenuItems;
		Assert.Equal(new[] {"http://images.example.com/0.png", "http://images.example.com/1.png"},
			viewers.Cast<MenuItem>().Select(item => item.Text));
		// Choosing an entry gives that viewer the focus.
		viewers[0].PerformClick();
		WaitFor(() => views[0].Focused, "the first viewer to get the focus");
	}

	[Fact]
	public void CopyAddressPutsItOnTheClipboard()
	{
		Shown(2);
		Key(viewer, Keys.Right);
		Key(viewer, Keys.Right);
		// Context item 2 copies the selected address and reports it in the first panel.
		viewer.ContextMenu.MenuItems[2].PerformClick();
		Assert.Equal("http://images.example.com/1.png", Clipboard.GetText());
		Assert.Equal("Send URI to Clipboard : http://images.example.com/1.png", Info);
	}

	[Fact]
	public void OptionsResizeTheThumbnailsAndAreReadAtTheNextStart()
	{
		string root = Path.Combine(workDir, "pictures");
		WhenShown<OptionForm>(dialog =>
		{
			Find<NumericUpDown>(dialog, "nudThumbW").Value = 120;
			Find<NumericUpDown>(dialog, "nudThumbH").Value = 90;
			Find<TextBox>(dialog, "textBoxSavePath").Text = root;
			Find<RadioButton>(dialog, "radioFolderDay").Checked = true;
			Find<Button>(dialog, "buttonOK").PerformClick();
		});
		// The options take effect at once in the running viewer.
		form.Menu.MenuItems[3].MenuItems[0].PerformClick();
		Assert.Equal(new Size(120, 90), new Size(viewer.getThumbWidth(), viewer.getThumbHeight()));

		// A new FormMain that is never shown already reads the stored width of 120.
		FormMain next = new FormMain();
		Assert.Equal(120, next.getThumbViewerControlInstance().getThumbWidth());
		WhenShown<OptionForm>(dialog =>
		{
			Assert.Equal(90, Find<NumericUpDown>(dialog, "nudThumbH").Value);
			Assert.Equal(root, Find<TextBox>(dialog, "textBoxSavePath").Text);
			Assert.True(Find<RadioButton>(dialog, "radioFolderDay").Checked);
			dialog.Close();
		});
		next.Menu.MenuItems[3].MenuItems[0].PerformClick();
		next.Dispose();
	}

	[Fact]
	public void ViewMenuReopensTheThreadListAndPutsItBack()
	{
		ReopenAndPutBack<ThreadList>(form);
	}

	[Fact]
	public void FileExitClosesTheWindows()
	{
		// File > Exit disposes the main window and leaves no form open.
		form.Menu.MenuItems[0].MenuItems[2].PerformClick();
		Assert.True(form.IsDisposed);
		Assert.Empty(Application.OpenForms);
	}

	[Fact]
	public void ClosingTheWindowSavesTheCandidates()
	{
		string[] pictures = Enumerable.Range(1, 10).Select(i => board.Picture("http://images.example.com/b" + i + ".jpg")).ToArray();
		// Ten pictures are still downloading when the window closes.
		viewer.startDownload(board.Thread("1165000001", "スレ", pictures), "スレ");
		// The second added picture, 1.png, is the only candidate.
		Shown(2)[1].toggleSavePic();
		form.Close();
		Assert.False(Working(form)); // the downloads end with the window
		// The relative path resolves against the working directory that FormTest set, and unit 1
		// from the constructor gives the month folder.
		Assert.True(File.Exists(Path.Combine("img", DateTime.Now.ToString("yyyyMM"), "1.png")));
	}
}
